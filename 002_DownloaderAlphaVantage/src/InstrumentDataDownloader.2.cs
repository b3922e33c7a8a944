/*
 * Returns one decimal price for the symbol in a task's config, either a 5-minute intraday value or
 * a daily open or close. DownloadValue chooses the path. Each path first tries the symbol's data
 * cache from the base class. On a miss it checks the API key, builds the query and downloads JSON.
 * It then checks for the rate-limit error, parses the series into that same cache and reads the
 * value back. The cache is consulted only once _lastTimeZone holds a value. FindSymbolAsync is a
 * static keyword search used by the task settings control.
 */
using Downloader.Commons;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System;
using System.Threading.Tasks;

namespace Downloader.AlphaVantage
{
    internal class InstrumentDataDownloader : AlphaVantageDownloader
    {
        static readonly string s_urlSearch = s_urlBase + $"?function=SYMBOL_SEARCH";
        static readonly string s_urlInstrumentIntraday = s_urlBase + $"?function=TIME_SERIES_INTRADAY";
        static readonly string s_urlInstrumentDay = s_urlBase + $"?function=TIME_SERIES_DAILY_ADJUSTED";

        /// <summary>
        /// Key names that ParseData uses to find the series, metadata and price fields; the
        /// intraday metadata lists the time zone under "6." while the daily set below uses "5.".
        /// </summary>
        static readonly JsonKeyNames s_timeKeyNames = new JsonKeyNames()
        {
            Root = "Time Series (5min)",
            Metadata = "Meta Data",
            Timezone = "6. Time Zone",
            Open = "1. open",
            Close = "4. close",
        };
        static readonly JsonKeyNames s_dailyKeyNames = new JsonKeyNames()
        {
            Root = "Time Series (Daily)",
            Metadata = "Meta Data",
            Timezone = "5. Time Zone",
            Open = "1. open",
            Close = "4. close",
        };

        public InstrumentDataDownloader(IPlugin plugin, IConfig globalConfig) :
            base(plugin, globalConfig)
        {
        }

        /// <summary>
        /// OPEN and CLOSE share the daily series and differ only in which field is read; TIME uses
        /// the intraday series; any other type throws.
        /// </summary>
        public override decimal DownloadValue(DateTime dateTime, DownloadType downloadType, IConfig taskConfig)
        {
            var typedConfig = CommonUtils.ParseConfig<AlphaVantageTaskConfig>(_plugin!, taskConfig);

            return downloadType switch
            {
                DownloadType.OPEN or DownloadType.CLOSE =>
                        DownloadInstrumentDayValue(dateTime, downloadType, typedConfig),
                DownloadType.TIME => DownloadInstrumentTimeValue(dateTime, typedConfig),
                _ => throw new InvalidOperationException("Unsupported download type"),
            };
        }

        private decimal DownloadInstrumentTimeValue(DateTime dateTime, AlphaVantageTaskConfig taskConfig)
        {
            // The cache is checked only once a time zone is known, because the requested local
            // time must first be converted into the series' time zone before it can match a cached
            // key.
            if (HasCacheForSymbol(taskConfig.Symbol) && _lastTimeZone is not null)
            {
                var localConvertedTime = CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone);
                var cache = GetDataCache(taskConfig.Symbol);
                if (TryGetValueFromDataCache(cache, localConvertedTime, DownloadType.TIME, out var cachedVal))
                {
                    return cachedVal;
                }
            }

            var dataCache = GetDataCache(taskConfig.Symbol);

            CheckApiKey(_globalConfig);
            // Sizes the request by how far back the time lies. Seven hours ago gives 420 / 5 = 84
            // intervals, at least 75, so "full"; two hours ago gives 24 intervals and "compact".
            var fiveMinuteIntervals = (DateTime.Now - dateTime).TotalMinutes / 5;
            string outputsize = (fiveMinuteIntervals >= 75) ? "full" : "compact";
            var parsedJson = CommonUtils.DownloadJson(s_httpClient,
                $"{s_urlInstrumentIntraday}" +
                $"&symbol={Uri.EscapeDataString(taskConfig.Symbol)}&interval=5min&outputsize={outputsize}" +
                $"&apikey={Uri.EscapeDataString(_globalConfig.ApiKey)}");
            CheckApiLimitError(parsedJson);
            // ParseData fills the cache instance obtained above, so the lookup below reads what
            // was just downloaded.
            ParseData(parsedJson, dataCache, s_timeKeyNames, DownloadType.TIME);
            // An empty cache after parsing means the response carried no usable series.
            if (dataCache.Count == 0)
                throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");

            TryGetValueFromDataCache(dataCache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone), DownloadType.TIME, out var returnedValue);
            return returnedValue;
        }

        private decimal DownloadInstrumentDayValue(DateTime dateTime, DownloadType downloadType, AlphaVantageTaskConfig taskConfig)
        {
            if (HasCacheForSymbol(taskConfig.Symbol) && _lastTimeZone is not null)
            {
                // Daily entries are looked up by date only, so the converted time is cut to
                // midnight.
                var localConvertedTime = CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone).Date;
                var cache = GetDataCache(taskConfig.Symbol);
                if (TryGetValueFromDataCache(cache, localConvertedTime, downloadType, out var cachedVal))
                {
                    return cachedVal;
                }
            }

            var dataCache = GetDataCache(taskConfig.Symbol);

            CheckApiKey(_globalConfig);
            var days = (DateTime.Now - dateTime).Days;
            // Switches to "full" at 95 days back, five below 100: a date 30 days ago requests
            // "compact", one 120 days ago requests "full".
            var outputsize = (days >= 100 - 5) ? "full" : "compact";
            var parsedJson = CommonUtils.DownloadJson(s_httpClient,
                $"{s_urlInstrumentDay}" +
                $"&symbol={Uri.EscapeDataString(taskConfig.Symbol)}&outputsize={outputsize}" +
                $"&apikey={Uri.EscapeDataString(_globalConfig.ApiKey)}");
            CheckApiLimitError(parsedJson);
            ParseData(parsedJson, dataCache, s_dailyKeyNames, downloadType);
            if (dataCache.Count == 0)
                throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");

            TryGetValueFromDataCache(dataCache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone).Date, downloadType, out var returnedValue);
            return returnedValue;
        }

        /// <summary>
        /// Rejects blank input before any request is made, then reads the "bestMatches" array of
        /// the response into SymbolResult entries.
        /// </summary>
        public static async Task<SymbolResult[]> FindSymbolAsync(string symbol, IPlugin plugin, IConfig config)
        {
            if (string.IsNullOrWhiteSpace(symbol))
                throw new ArgumentException("Empty symbol", nameof(symbol));

            var globalConfig = CommonUtils.ParseConfig<AlphaVantageConfig>(plugin, config);
            CheckApiKey(globalConfig);
            var parsedJson = await CommonUtils.DownloadJsonAsync(s_httpClient,
                $"{s_urlSearch}&keywords={Uri.EscapeDataString(symbol)}" +
                $"&apikey={Uri.EscapeDataString(globalConfig.ApiKey)}");
            CheckApiLimitError(parsedJson);
            var result = (JArray)parsedJson["bestMatches"]!;
            return result.ToObject<SymbolResult[]>()!;
        }

        /// <summary>
        /// Maps the numbered field names of one search match; MatchScore is a float so the caller
        /// can compare it against 1.
        /// </summary>
        internal class SymbolResult
        {
            [JsonProperty("1. symbol")]
            public string Symbol { get; set; } = string.Empty;

            [JsonProperty("2. name")]
            public string Name { get; set; } = string.Empty;

            [JsonProperty("3. type")]
            public string Type { get; set; } = string.Empty;

            [JsonProperty("4. region")]
            public string Region { get; set; } = string.Empty;

            [JsonProperty("5. marketOpen")]
            public string MarketOpen { get; set; } = string.Empty;

            [JsonProperty("6. marketClose")]
            public string MarketClose { get; set; } = string.Empty;

            [JsonProperty("7. timezone")]
            public string Timezone { get; set; } = string.Empty;

            [JsonProperty("8. currency")]
            public string Currency { get; set; } = string.Empty;

            [JsonProperty("9. matchScore")]
            public float MatchScore { get; set; }
        }
    }
}
