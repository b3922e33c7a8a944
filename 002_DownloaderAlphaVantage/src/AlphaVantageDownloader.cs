/*
 * Shared base for the downloaders. It fetches JSON time series over one static HTTP client, parses
 * them into a single-symbol DataCache and answers value lookups from it. Subclasses call
 * GetDataCache, then the Check helpers, then download, then CheckApiLimitError and ParseData.
 * ParseData also records the source time zone in _lastTimeZone, and later lookups use it to
 * convert the requested time. Only the most recently used symbol is kept: asking for another
 * symbol replaces the cache.
 */
using System.Diagnostics.CodeAnalysis;
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Downloader.AlphaVantage;

abstract class AlphaVantageDownloader(IPlugin plugin, IConfig globalConfig) : IDataDownloader
{
	/// <summary>
	/// Shared by every instance and every subclass, so the 30-second timeout set in the static
	/// constructor applies to all requests, including the static search and currency-list calls.
	/// </summary>
	protected static readonly HttpClient s_httpClient = new();
	/// <summary>
	/// An environment variable can point all requests at another host; every request URL in the
	/// subclasses is built from this root.
	/// </summary>
	protected static readonly string s_urlRoot = Environment.GetEnvironmentVariable("ALPHAVANTAGE_API_URL") ?? "https://www.alphavantage.co";
	protected static readonly string s_urlBase = s_urlRoot + "/query";

	protected readonly IPlugin _plugin = plugin;
	protected readonly AlphaVantageConfig _globalConfig = CommonUtils.ParseConfig<AlphaVantageConfig>(plugin, globalConfig);

	private DataCache? _lastCache = null;
	protected TimeZoneInfo? _lastTimeZone = null;

	static AlphaVantageDownloader()
	{
		s_httpClient.Timeout = TimeSpan.FromSeconds(30);
	}

	[MemberNotNullWhen(true, nameof(_lastCache))]
	protected bool HasCacheForSymbol(string symbol) => _lastCache != null && _lastCache.Symbol == symbol;

	/// <summary>
	/// Returns the cache for this symbol. A cache held for another symbol is replaced with a new
	/// empty one. Data already gathered for the same symbol is kept, and later downloads add to it.
	/// </summary>
	protected DataCache GetDataCache(string symbol)
	{
		if (!HasCacheForSymbol(symbol))
		{
			_lastCache = new DataCache(symbol);
		}

		return _lastCache;
	}

	/// <summary>
	/// Returns false only when the cache is empty. A non-empty cache without the requested entry
	/// throws ValueNotAvailableException, which is told whether the newest cached time is later
	/// than the request. So callers reach a fresh download only from an empty cache.
	/// </summary>
	protected static bool TryGetValueFromDataCache(DataCache cache, DateTime dateTime, DownloadType downloadType, out decimal cacheValue)
	{
		if (cache is null) throw new ArgumentNullException(nameof(cache));

		cacheValue = 0m;
		if (cache.Count == 0)
			return false;

		if (cache.TryGetValue(dateTime, downloadType, out cacheValue))
			return true;

		throw new ValueNotAvailableException($"Value for date {dateTime} and symbol {cache.Symbol} is not available.", cache.MostRecentDateTime > dateTime);
	}

	/// <summary>
	/// Requires both the series container and the metadata container. Each series key is read as a
	/// DateTime, and for every type other than TIME it is cut to its date, so a 14:30 entry is
	/// stored under that day's midnight and date-only lookups find it.
	/// </summary>
	[MemberNotNull(nameof(_lastTimeZone))]
	protected void ParseData(JObject jsonData, DataCache cache, JsonKeyNames jsonKeyNames, DownloadType downloadType)
	{
		if (jsonData is null) throw new ArgumentNullException(nameof(jsonData));
		if (cache is null) throw new ArgumentNullException(nameof(cache));
		if (jsonKeyNames is null) throw new ArgumentNullException(nameof(jsonKeyNames));

		//Validate if json contains all necessary containers
		if (!jsonData.ContainsKey(jsonKeyNames.Root) || !jsonData.ContainsKey(jsonKeyNames.Metadata))
			throw new ValueNotAvailableException("Could not retrieve value for symbol " + cache.Symbol + ". Parsed JSON doesn't contains necessary values.", false);

		//Fill data cache with received data
		var dataNodes = jsonData[jsonKeyNames.Root]!.ToObject<Dictionary<DateTime, JToken>>()!;
		// The zone id comes from the metadata and is resolved with FindSystemTimeZoneById, which
		// throws if the id is not known on this system.
		_lastTimeZone = TimeZoneInfo.FindSystemTimeZoneById(jsonData[jsonKeyNames.Metadata]!.Value<string>(jsonKeyNames.Timezone)!);

		foreach (var node in dataNodes)
		{
			var openValue = node.Value.Value<decimal>(jsonKeyNames.Open);
			var closeValue = node.Value.Value<decimal>(jsonKeyNames.Close);
			var key = node.Key;

			//For non-intraday, we need to convert time to date only to force data cache to return value just by date
			if (downloadType != DownloadType.TIME)
				key = key.Date;

			cache.AddToCache(key, openValue, closeValue);
		}
	}

	protected static void CheckApiKey(AlphaVantageConfig config)
	{
		if (string.IsNullOrWhiteSpace(config.ApiKey))
			throw new InvalidOperationException("API key is not specified in global settings or can not be retrieved.");
	}

	protected static void CheckReferenceCurrency(AlphaVantageConfig config)
	{
		if (string.IsNullOrWhiteSpace(config.ReferenceCurrencySymbol))
			throw new InvalidOperationException("Reference currency is not specified in global settings.");
	}

	/// <summary>
	/// A response with a Note key is raised as ValueSourceNotAvailableException carrying the note
	/// text. Callers run this before ParseData, which would otherwise report the missing containers
	/// as a value that is not available.
	/// </summary>
	protected static void CheckApiLimitError(JObject json)
	{
		if (json.ContainsKey("Note"))
			throw new ValueSourceNotAvailableException(json.Value<string>("Note")!); ;
	}

	public abstract decimal DownloadValue(DateTime dateTime, DownloadType downloadType, IConfig taskConfig);

	/// <summary>
	/// JSON property names for one response shape; each subclass fills static instances for its
	/// intraday and daily series.
	/// </summary>
	protected class JsonKeyNames
	{
		public string Root = string.Empty;
		public string Metadata = string.Empty;
		public string Timezone = string.Empty;
		public string Open = string.Empty;
		public string Close = string.Empty;
	}
}
