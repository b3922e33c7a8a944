using Downloader.Commons;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System.Diagnostics.CodeAnalysis;

namespace Downloader.StockDataOrg;

/// <summary>
/// One downloader serves one entity type and keeps a single-symbol cache plus the time zone of that
/// symbol, so alternating symbols refetches both.
/// </summary>
internal class StockDataDownloader : IDataDownloader
{
    /// <summary>
    /// Maps an exchange name from the service to the time zone its timestamps are read in.
    /// </summary>
    private class Exchange
    {
        public string Name { get; set; } = string.Empty;
        public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Local;
    }

    /// <summary>
    /// Key paths handed to SelectToken and Value, so a dotted path like "data.open" reaches into a
    /// nested object.
    /// </summary>
    protected class JsonKeyNames
    {
        public string Date = string.Empty;              // "date"
        public string Open = string.Empty;              // "open"
        public string Close = string.Empty;             // "close"
    }

    // https://www.stockdata.org/documentation

    private static readonly HttpClient s_httpClient;
    private static readonly string s_urlBase;
    private static readonly string s_urlIntraDay;
    private static readonly string s_urlEndOfDay;
    private static readonly string s_urlExchange;
    private static readonly string s_urlSearch;
    /// <summary>
    /// Loaded once per process on first time-zone lookup and shared by all downloaders; never
    /// refreshed afterwards.
    /// </summary>
    private static List<Exchange>? s_exchanges = null;
    private readonly IPlugin _plugin;

    private readonly StockDataConfig _globalConfig;
    private readonly EntityType _entityType;

    /// <summary>
    /// Holds only the last symbol used; a request for another symbol replaces it.
    /// </summary>
    private DataCache? _lastCache = null;
    /// <summary>
    /// Belongs to the symbol in _lastCache and is recomputed whenever that symbol changes.
    /// </summary>
    private TimeZoneInfo? _lastTimeZone = null;

    private static readonly JsonKeyNames s_intraDayKeyNames;
    private static readonly JsonKeyNames s_endOfDayKeyNames;

    static StockDataDownloader()
    {
        s_urlBase = Environment.GetEnvironmentVariable("STOCKDATA_API_URL") ?? @"https://api.stockdata.org/v1/";
        s_urlIntraDay = s_urlBase + @"data/intraday";
        s_urlEndOfDay = s_urlBase + @"data/eod";
        s_urlExchange = s_urlBase + @"entity/exchange/list";
        s_urlSearch = s_urlBase + @"entity/search";

        // Intraday rows nest prices under a "data" object, while end-of-day rows keep them at the
        // top level.
        s_intraDayKeyNames = new JsonKeyNames
        {
            Date = "date",
            Open = "data.open",
            Close = "data.close",
        };

        s_endOfDayKeyNames = new JsonKeyNames
        {
            Date = "date",
            Open = "open",
            Close = "close",
        };

        s_httpClient = new HttpClient();
        // Thirty seconds, shared by every request this class sends.
        s_httpClient.Timeout = new TimeSpan(0, 0, 30);
    }

    public StockDataDownloader(IPlugin plugin, IConfig globalConfig, EntityType type)
    {
        _plugin = plugin;
        _globalConfig = CommonUtils.ParseConfig<StockDataConfig>(plugin, globalConfig);
        _entityType = type;
    }

    #region IDataDownloader Members

    public decimal DownloadValue(DateTime dateTime, DownloadType downloadType, IConfig taskConfig)
    {
        var downloadTaskConfig = CommonUtils.ParseConfig<StockDataTaskConfig>(_plugin, taskConfig);

        // Open, close and adjusted close go through the end-of-day path; the cache lookup tells
        // them apart by download type.
        return downloadType switch
        {
            DownloadType.TIME => DownloadValueIntraDay(dateTime, downloadTaskConfig),
            DownloadType.OPEN or DownloadType.CLOSE or DownloadType.CLOSE_SCALED_BY_CASH => DownloadValueEndOfDay(dateTime, downloadType, downloadTaskConfig),
            _ => throw new InvalidOperationException("Unsupported download type"),
        };
    }

    #endregion

    /// <summary>
    /// Downloads intraday value at the specified time and stores it in the download cache.
    /// </summary>
    /// <param name="dateTime">Specified date and time.</param>
    /// <param name="taskConfig">Download task settings.</param>
    /// <returns>Value for the instrument at the specified time.</returns>
    /// <exception cref="ValueSourceNotAvailableException">
    /// Thrown when API response did not contain any valid values.
    /// </exception>
    private decimal DownloadValueIntraDay(DateTime dateTime, StockDataTaskConfig taskConfig)
    {
        // Currencies are only resolved through end-of-day pairs with the reference currency.
        if (_entityType == EntityType.CURRENCY)
        {
            throw new ValueSourceNotAvailableException("Intraday data are not available for currencies.");
        }

        // The time zone lookup costs two web requests, so it runs only when the symbol changes or
        // none is known yet.
        if (!HasCacheForSymbol(taskConfig.Symbol) || _lastTimeZone == null)
        {
            _lastTimeZone = GetInstrumentTimeZone(_globalConfig, taskConfig.Symbol);
        }

        // Update date and time to instrument time zone
        dateTime = CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone);

        // Get data cache for given symbol
        var dataCache = GetDataCache(taskConfig.Symbol);

        // Try to get value from cache
        if (TryGetValueFromDataCache(dataCache, dateTime, DownloadType.TIME, out decimal value))
        {
            return value;
        }

        // Make sure we have API key
        CheckApiKey(_globalConfig);

        // Not found in cache, download again
        JObject parsedJson = CommonUtils.DownloadJson(s_httpClient, $"{s_urlIntraDay}?symbols={Uri.EscapeDataString(taskConfig.Symbol)}&api_token={Uri.EscapeDataString(_globalConfig.ApiKey)}");
        CheckErrors(parsedJson);
        // Rows are added to the same cache, so earlier values for this symbol are kept.
        ParseData(parsedJson, dataCache, s_intraDayKeyNames, false);

        // Check whether we have some values
        if (dataCache.Count == 0)
        {
            throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");
        }

        // Value may not be available if the user requested it too soon before the refresh
        TryGetValueFromDataCache(dataCache, dateTime, DownloadType.TIME, out value);
        return value;
    }

    /// <summary>
    /// Downloads end-of-day value at the specified date and stores it in the download cache.
    /// </summary>
    /// <param name="dateTime">Specified date and time.</param>
    /// <param name="downloadType">Download type - open, close or adjusted close.</param>
    /// <param name="taskConfig">Download task settings.</param>
    /// <returns>Value for the instrument at the specified date.</returns>
    /// <exception cref="ValueSourceNotAvailableException">
    /// Thrown when API response did not contain any valid values.
    /// </exception>
    private decimal DownloadValueEndOfDay(DateTime dateTime, DownloadType downloadType, StockDataTaskConfig taskConfig)
    {
        string symbol = taskConfig.Symbol;
        if (_entityType == EntityType.CURRENCY)
        {
            CheckReferenceCurrency(_globalConfig);
            // Currency pairs are read in local time, with no exchange lookup.
            _lastTimeZone = TimeZoneInfo.Local;
            // The pair symbol is the configured symbol followed by the reference currency, e.g.
            // "EUR" + "USD" gives "EURUSD".
            symbol += _globalConfig.ReferenceCurrencySymbol;
        }
        else
        {
            if (!HasCacheForSymbol(symbol) || _lastTimeZone == null)
            {
                _lastTimeZone = GetInstrumentTimeZone(_globalConfig, symbol);
            }
        }

        // Update date and time to instrument time zone and set its time to midnight
        dateTime = CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone).Date;

        // Get data cache for given symbol
        var dataCache = GetDataCache(symbol);


        // Try to get value from cache
        if (TryGetValueFromDataCache(dataCache, dateTime, downloadType, out decimal value))
        {
            return value;
        }

        // Make sure we have API key
        CheckApiKey(_globalConfig);

        // Not found in cache, download again
        string date = dateTime.ToString("yyyy-MM-dd");
        // Only date_from is sent, so the response can hold every day from that date on, which
        // fills the cache for later requests.
        JObject parsedJson = CommonUtils.DownloadJson(s_httpClient, $"{s_urlEndOfDay}?symbols={Uri.EscapeDataString(symbol)}&date_from={date}&api_token={Uri.EscapeDataString(_globalConfig.ApiKey)}");
        CheckErrors(parsedJson);
        ParseData(parsedJson, dataCache, s_endOfDayKeyNames, true);

        // Check whether we have some values
        if (dataCache.Count == 0)
        {
            throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");
        }

        // Value may not be available if the user requested it too soon before the refresh
        TryGetValueFromDataCache(dataCache, dateTime, downloadType, out value);
        return value;
    }

    /// <summary>
    /// Throws if a row lacks an open or close value, since the null token cannot be cast to
    /// decimal.
    /// </summary>
    private static void ParseData(JObject parsedJson, DataCache cache, JsonKeyNames jsonKeyNames, bool daily)
    {
        // Parse the results and update local download cache
        foreach (JToken result in parsedJson["data"]!)
        {
            decimal open = (decimal)result.SelectToken(jsonKeyNames.Open)!;
            decimal close = (decimal)result.SelectToken(jsonKeyNames.Close)!;
            DateTime time = result.Value<DateTime>(jsonKeyNames.Date);
            if (daily)
            {
                // Set time to midnight
                time = time.Date;
            }
            cache.AddToCache(time, open, close);
        }
    }

    /// <summary>
    /// Lets callers use _lastCache without a null check after a true result.
    /// </summary>
    [MemberNotNullWhen(true, nameof(_lastCache))]
    private bool HasCacheForSymbol(string symbol)
    {
        return _lastCache != null && _lastCache.Symbol == symbol;
    }

    /// <summary>
    /// Gets internal data for the provided symbol.
    /// </summary>
    /// <param name="symbol">Stock market symbol, for example "SAP.DE".</param>
    /// <returns>Internal data for the provided symbol.</returns>
    private DataCache GetDataCache(string symbol)
    {
        // A different symbol drops the previous cache entirely.
        if (!HasCacheForSymbol(symbol))
        {
            _lastCache = new DataCache(symbol);
        }
        return _lastCache;
    }

    /// <summary>
    /// Attempts to get value from the provided <see cref="DataCache"/>.
    /// </summary>
    /// <param name="cache">Data cache for specified instrument.</param>
    /// <param name="dateTime">Specified date and time.</param>
    /// <param name="downloadType">Download type.</param>
    /// <param name="cacheValue">Retrieved value, if any.</param>
    /// <returns><see langword="true"/> if value has been retrieved from data cache (and therefore <paramref name="cacheValue"/> contains valid value), <see langword="false"/> otherwise.</returns>
    /// <exception cref="ValueNotAvailableException">
    /// Thrown when value is not available in the data cache.
    /// This may occur if the user requests it too soon before the next refresh.
    /// </exception>
    private static bool TryGetValueFromDataCache(DataCache cache, DateTime dateTime, DownloadType downloadType, out decimal cacheValue)
    {
        if (cache is null) throw new ArgumentNullException(nameof(cache));

        cacheValue = default;
        if (cache.Count == 0)
        {
            // Value not in cache
            return false;
        }

        if (cache.TryGetValue(dateTime, downloadType, out cacheValue))
        {
            // Value found in cache
            return true;
        }

        // Value not found - might be too early
        // If MostRecentDateTime is greater, set shouldContinue to true to prevent infinite recursion in ZaldeTia
        throw new ValueNotAvailableException($"Value for date {dateTime} and symbol {cache.Symbol} is not available.", (cache.MostRecentDateTime > dateTime));
    }


    private static void CheckApiKey(StockDataConfig config)
    {
        if (config.ApiKey == "")
        {
            throw new InvalidOperationException("API key is not specified in global settings or can not be retrieved.");
        }
    }

    private static void CheckReferenceCurrency(StockDataConfig config)
    {
        if (config.ReferenceCurrencySymbol == "")
        {
            throw new InvalidOperationException("Reference currency is not specified in global settings.");
        }
    }

    private static void CheckErrors(JObject json)
    {
        if (json.ContainsKey("error"))
        {
            // The message is taken from error.message; a missing message yields a null message.
            throw new ValueSourceNotAvailableException(json["error"]!.Value<string>("message"));
        }
    }

    [MemberNotNull(nameof(s_exchanges))]
    private static void DownloadExchangeInfos(StockDataConfig globalConfig)
    {
        CheckApiKey(globalConfig);

        string url = s_urlExchange + "?api_token=" + Uri.EscapeDataString(globalConfig.ApiKey);
        var response = CommonUtils.DownloadJson(s_httpClient, url);
        CheckErrors(response);

        // Replaces the list as a whole once every entry is read; entries whose time zone cannot be
        // resolved on this system are skipped.
        var exchanges = new List<Exchange>();
        foreach (JToken data in response["data"]!)
        {
            TimeZoneInfo timeZone;
            try
            {
                timeZone = TimeZoneInfo.FindSystemTimeZoneById(data.Value<string>("timezone_name")!);
            }
            catch (Exception e) when (e is TimeZoneNotFoundException or InvalidTimeZoneException)
            {
                continue;
            }
            exchanges.Add(new Exchange
            {
                Name = data.Value<string>("exchange")!,
                TimeZone = timeZone,
            });
        }
        s_exchanges = exchanges;
    }

    /// <summary>
    /// Finds corresponding TimeZone for symbol.
    /// </summary>
    /// <param name="globalConfig">The global config.</param>
    /// <param name="symbol">The symbol.</param>
    /// <returns>TimeZone corresponding to the provided symbol.</returns>
    private static TimeZoneInfo GetInstrumentTimeZone(StockDataConfig globalConfig, string symbol)
    {
        if (s_exchanges == null)
        {
            // Ensures s_exchanges is non-null for the lookup below.
            DownloadExchangeInfos(globalConfig);
        }

        CheckApiKey(globalConfig);

        // Eg. https://api.stockdata.org/v1/entity/search?symbols=SAP.DE&api_token=123
        string url = $"{s_urlSearch}?symbols={Uri.EscapeDataString(symbol)}&api_token={Uri.EscapeDataString(globalConfig.ApiKey)}";
        var response = CommonUtils.DownloadJson(s_httpClient, url);
        CheckErrors(response);

        if (!response["data"]!.Any())
        {
            throw new ValueSourceNotAvailableException($"Symbol {symbol} not found.");
        }

        // Only the first match is used when the search returns several listings.
        string exchangeName = response["data"]![0]!.Value<string>("exchange")!;
        // Names must match exactly, including case.
        TimeZoneInfo? timeZone = s_exchanges.FirstOrDefault(e => e.Name == exchangeName)?.TimeZone;
        if (timeZone == null)
        {
            throw new ValueSourceNotAvailableException("Symbol's exchange not found");
        }

        return timeZone;
    }

    public class SearchResult
    {
        [JsonProperty("symbol")]
        public string Symbol { get; set; } = string.Empty;

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;

        [JsonProperty("exchange")]
        public string Exchange { get; set; } = string.Empty;

        [JsonProperty("country")]
        public string Country { get; set; } = string.Empty;
    }

    /// <summary>
    /// Returns every match regardless of exchange; callers filter.
    /// </summary>
    internal static async Task<IList<SearchResult>> SearchAsync(string symbol, StockDataConfig globalConfig)
    {
        if (string.IsNullOrWhiteSpace(symbol))
        {
            throw new ArgumentException("Empty symbol", nameof(symbol));
        }

        CheckApiKey(globalConfig);
        JObject response = await CommonUtils.DownloadJsonAsync(s_httpClient, $"{s_urlSearch}?search={Uri.EscapeDataString(symbol)}&api_token={Uri.EscapeDataString(globalConfig.ApiKey)}");
        CheckErrors(response);

        // Throws if "data" is missing or not an array.
        var searchResultData = (JArray)response["data"]!;
        return searchResultData.ToObject<SearchResult[]>()!;
    }
}
