using OxyPlot.Axes;

namespace ZaldeTia.UI.Widget.Graph
{
    /// <summary>
    /// Date axis whose labels keep the date when zoomed in below one day, where the plain
    /// DateTimeAxis shows only the time (e.g. "03/01/2024" over "08:00" instead of "08:00").
    /// </summary>
    class EnhancedDateTimeAxis : DateTimeAxis
    {
        protected override string FormatValueOverride(double x)
        {
            var text = base.FormatValueOverride(x);
            return ActualMajorStep < 1 ? ConvertToDateTime(x).ToString("d") + "\n" + text : text;
        }
    }
}
