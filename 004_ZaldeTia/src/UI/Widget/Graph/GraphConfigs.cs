/*
 * Plain configuration holders for graph widgets: a parameter bundle for building one series,
 * per-graph settings for price, earnings and performance graphs, and line-series styling. The
 * styling classes can produce a default for a series number by cycling through fixed colour
 * tables, so consecutive series get distinct colours. The marker variant reuses the line defaults
 * and adds a darker marker colour taken from the same table position.
 */
using OxyPlot;
using ZaldeTia.API.Entity;
using System;

namespace ZaldeTia.UI.Widget.Graph
{
    /// <summary>
    /// Carries the inputs for building one series; the constructor copies each argument into the
    /// matching public field without any checks, so null sources are accepted as given.
    /// </summary>
    public class SeriesProviderParamaters
    {
        public IGraphValueSource ValueSource;
        public GraphDataSource<TransactionEntity> TransactionSource;
        public GraphSeriesEntity SeriesEntity;
        public GraphInterval Interval;
        public GraphRange Range;
        public string Name;
        public bool OverrideIntervalInTracker;

        public SeriesProviderParamaters(
            IGraphValueSource valueSource,
             GraphDataSource<TransactionEntity> transactionSource,
            GraphSeriesEntity seriesEntity,
            GraphInterval interval,
            GraphRange range,
            string name,
            bool overrideIntervalInTracker)
        {
            ValueSource = valueSource;
            TransactionSource = transactionSource;
            SeriesEntity = seriesEntity;
            Interval = interval;
            Range = range;
            Name = name;
            OverrideIntervalInTracker = overrideIntervalInTracker;
        }
    }

    class PriceGraphConfig
    {
        /// <summary>
        /// Starts at Entity.NEW_ENTITY_ID rather than a real currency id until one is assigned.
        /// </summary>
        public long CurrencyId { get; set; } = Entity.NEW_ENTITY_ID;
    }

    class EarningsGraphConfig
    {
        public long CurrencyId { get; set; } = Entity.NEW_ENTITY_ID;
        public bool IntervalDiff { get; set; } = false;
    }

    class PerformanceGraphConfig
    {
        public bool IntervalDiff { get; set; } = false;
    }

    class LineSeriesConfig
    {
        public byte ColorR { get; set; } = 255;
        public byte ColorG { get; set; } = 0;
        public byte ColorB { get; set; } = 0;
        public double Thickness { get; set; } = 2;
        /// <summary>
        /// StringEnumConverter makes Json.NET write LineStyle as its enum name instead of its
        /// number, and read it back from that name.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public LineStyle LineStyle { get; set; } = LineStyle.Solid;

        /// <summary>
        /// Nine colours; series numbers past the end wrap around through the modulo in
        /// GenerateDefaultConfig.
        /// </summary>
        static readonly System.Drawing.Color[] defaultColors = new System.Drawing.Color[]
        {
            System.Drawing.Color.IndianRed,
            System.Drawing.Color.LightGreen,
            System.Drawing.Color.DodgerBlue,
            System.Drawing.Color.LightSalmon,
            System.Drawing.Color.Orchid,
            System.Drawing.Color.Cyan,
            System.Drawing.Color.Gold,
            System.Drawing.Color.Pink,
            System.Drawing.Color.Gray
        };

        /// <summary>
        /// Only the line colour comes from the table; thickness and style keep their property
        /// defaults of 2 and Solid.
        /// </summary>
        public static LineSeriesConfig GenerateDefaultConfig(int number)
        {
            var config = new LineSeriesConfig();

            GenerateDefaultConfig(config, number);

            return config;
        }

        protected static void GenerateDefaultConfig(LineSeriesConfig config, int number)
        {
            // Example: number 11 gives 11 % 9 = 2, DodgerBlue. number must not be negative,
            // because C# keeps the dividend's sign and a negative remainder would index outside
            // the array.
            var color = defaultColors[number % defaultColors.Length];
            config.ColorR = color.R;
            config.ColorG = color.G;
            config.ColorB = color.B;
        }
    }

    class LineWithMarkersSeriesConfig : LineSeriesConfig
    {
        public byte MarkerColorR { get; set; } = 0;
        public byte MarkerColorG { get; set; } = 255;
        public byte MarkerColorB { get; set; } = 0;

        /// <summary>
        /// Same length as defaultColors and paired with it by position.
        /// </summary>
        static readonly System.Drawing.Color[] defaultMarkerColors = new System.Drawing.Color[]
        {
            System.Drawing.Color.DarkRed,
            System.Drawing.Color.DarkGreen,
            System.Drawing.Color.DarkBlue,
            System.Drawing.Color.DarkOrange,
            System.Drawing.Color.DarkOrchid,
            System.Drawing.Color.DarkCyan,
            System.Drawing.Color.Goldenrod,
            System.Drawing.Color.MediumVioletRed,
            System.Drawing.Color.Black
        };

        public static LineWithMarkersSeriesConfig GenerateDefaultConfig(int number)
        {
            var config = new LineWithMarkersSeriesConfig();

            // Line colour comes first through the base helper, then the marker colour uses the
            // same index, so series 0 gets an IndianRed line with DarkRed markers.
            LineSeriesConfig.GenerateDefaultConfig(config, number);

            var markerColor = defaultMarkerColors[number % defaultMarkerColors.Length];
            config.MarkerColorR = markerColor.R;
            config.MarkerColorG = markerColor.G;
            config.MarkerColorB = markerColor.B;

            return config;
        }
    }
}
