namespace ZaldeTia.UI.Widget.Graph;

using Newtonsoft.Json.Linq;
using ZaldeTia.API.Entity;
using System.Drawing;

// Class of helper methods for parsing series configurations.
internal static class SeriesParameterParsers {

    // Parses series paramater string.
    public static string ParseSeriesParamaters(GraphSeriesEntity seriesEntity) {
        // Series types other than the two line kinds throw.
        return seriesEntity.Type switch {
            GraphSeriesType.LINE => ParseLineSeriesParameters(seriesEntity),
            GraphSeriesType.LINE_MARKERS => ParseLineWithMarkersSeriesParameters(seriesEntity),
            _ => throw new NotImplementedException()
        };
    }

    // Parses series parameters for a line series.
    private static string ParseLineSeriesParameters(GraphSeriesEntity lineSeries) {
        // JObject.Parse throws on malformed JSON. The null check only covers ToObject returning
        // null.
        LineSeriesConfig? config = JObject.Parse(lineSeries.ConfigJson).ToObject<LineSeriesConfig>();

        if (config == null)
            return "Could not parse data.";

        return $"Color: {GetColorString(config.ColorR, config.ColorG, config.ColorB)}, " +
                $"Style: {config.LineStyle}, " +
                $"Thickness: {config.Thickness}";
    }

    // Parses series parameters for a line with marker series.
    private static string ParseLineWithMarkersSeriesParameters(GraphSeriesEntity lineSeries) {
        LineWithMarkersSeriesConfig? config = JObject.Parse(lineSeries.ConfigJson).ToObject<LineWithMarkersSeriesConfig>();

        if (config == null)
            return "Could not parse data.";
        
        // The line part re-parses the same JSON as a line config, so the marker config must carry
        // the line fields under the same names.
        return ParseLineSeriesParameters(lineSeries) + ", Marker's color: " + GetColorString(config.MarkerColorR, config.MarkerColorG, config.MarkerColorB);
    }

    // Gets String representation of a color.
    private static string GetColorString(byte r, byte g, byte b) {
        // FromArgb with three components fixes alpha at 255, so only opaque known colors can
        // match.
        int color = Color.FromArgb(r, g, b).ToArgb();
        // The first non-system known color with equal ARGB wins. Otherwise a hex string is returned, e.g.
        // r=18, g=52, b=86 gives "#123456".
        foreach (KnownColor knownColor in (KnownColor[])Enum.GetValues(typeof(KnownColor))) {
            Color c = Color.FromKnownColor(knownColor);
            if (!c.IsSystemColor && c.ToArgb() == color) return c.Name;
        }
        return $"#{r:X2}{g:X2}{b:X2}";
    }
}
