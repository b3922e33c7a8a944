/*
 * Extension methods that map entity and graph enums to the short codes or display names shown to
 * users, plus a conversion of graph intervals to minutes. Each switch throws
 * NotImplementedException for any value it does not list, so a new enum member without a matching
 * case fails at its first display or conversion.
 */
using ZaldeTia.API.Entity;
using System;

namespace ZaldeTia
{
    public static class EnumUtils
    {
        public static string GetDisplayName(this HistorySource source)
        {
            return source switch
            {
                HistorySource.MANUAL => "M",
                HistorySource.TRANSACTION => "T",
                HistorySource.DOWNLOAD => "D",
                _ => throw new NotImplementedException("Unknown enum value"),
            };
        }

        public static string GetDisplayName(this DownloadResolution resolution)
        {
            return resolution switch
            {
                DownloadResolution.EXACT_TIME => "Intraday",
                DownloadResolution.DAILY => "End-of-day",
                _ => throw new NotImplementedException("Unknown enum value"),
            };
        }

        public static string GetDisplayName(this GraphType type)
        {
            return type switch
            {
                GraphType.PRICE => "Value",
                GraphType.EARNINGS => "Earnings",
                GraphType.PERFORMANCE => "Performance",
                _ => throw new NotImplementedException("Unknown enum value"),
            };
        }

        public static string GetDisplayName(this GraphInterval interval)
        {
            return interval switch
            {
                GraphInterval.MINUTE => "Minute",
                GraphInterval.HOUR => "Hour",
                GraphInterval.DAY => "Day",
                GraphInterval.WEEK => "Week",
                GraphInterval.MONTH => "Month",
                GraphInterval.YEAR => "Year",
                _ => throw new NotImplementedException("Unknown enum value"),
            };
        }

        /// <summary>
        /// Gives fixed approximate lengths: a month counts as four weeks, 4*7*24*60 = 40320
        /// minutes, and a year as 365 days, 525600 minutes, with no allowance for month lengths or
        /// leap years.
        /// </summary>
        public static int GetInMinutes(this GraphInterval interval)
        {
            return interval switch
            {
                GraphInterval.MINUTE => 1,
                GraphInterval.HOUR => 60,
                GraphInterval.DAY => 24 * 60,
                GraphInterval.WEEK => 7 * 24 * 60,
                GraphInterval.MONTH => 4 * 7 * 24 * 60,
                GraphInterval.YEAR => 365 * 24 * 60,
                _ => throw new NotImplementedException("Unknown enum value"),
            };
        }

        public static string GetDisplayName(this GraphSeriesType type) {
            return type switch
            {
                GraphSeriesType.LINE => "Line",
                GraphSeriesType.LINE_MARKERS => "Line with markers",
                _ => throw new NotImplementedException("Unknown enum value"),
            };
        }

        /// <summary>
        /// POSITION gets the longer label "Position in portfolio"; the other entity types show
        /// their plain name.
        /// </summary>
        public static string GetDisplayName(this EntityType type)
        {
            return type switch
            {
                EntityType.INSTRUMENT => "Instrument",
                EntityType.CURRENCY => "Currency",
                EntityType.PORTFOLIO => "Portfolio",
                EntityType.POSITION => "Position in portfolio",
                _ => throw new NotImplementedException("Unknown enum value"),
            };
        }
    }
}
