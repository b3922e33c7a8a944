/*
 * Fetches stock prices for one ticker symbol, either from the 5-minute intraday series or from the
 * daily adjusted series. It also searches symbols by keyword. Value requests go through the base
 * cache, then the API key check, the request, the limit check and ParseData, and end with a lookup
 * in the source time zone. Unlike the currency downloader, no reference currency is needed.
 */
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Downloader.AlphaVantage;

class InstrumentDataDownloader(IPlugin plugin, IConfig globalConfig) : AlphaVantageDownloader(plugin, globalConfig)
{
	private static readonly string s_urlTimeSeriesIntraday = $"{s_urlBase}?function=TIME_SERIES_INTRADAY";
	private static readonly string s_urlTimeSeriesDaily = $"{s_urlBase}?function=TIME_SERIES_DAILY_ADJUSTED";
	private static readonly string s_urlSymbolSearch = $"{s_urlBase}?function=SYMBOL_SEARCH";

	private static readonly JsonKeyNames s_timeKeyNames = new()
	{
		Root = "Time Series (5min)",
		Metadata = "Meta Data",
		Timezone = "6. Time Zone",
		Open = "1. open",
		Close = "4. close",
	};

	/// <summary>
	/// Daily adjusted responses number their fields differently, so the close and time zone keys
	/// differ from the intraday ones.
	/// </summary>
	private static readonly JsonKeyNames s_dailyKeyNames = new()
	{
		Root = "Time Series (Daily)",
		Metadata = "Meta Data",
		Timezone = "5. Time Zone",
		Open = "1. open",
		Close = "5. close",
	};

	/// <summary>
	/// Intraday requests take the time path. Both daily types share one request and differ only in
	/// the type passed to the cache lookup.
	/// </summary>
	public override decimal DownloadValue(DateTime dateTime, DownloadType downloadType, IConfig taskConfig)
	{
		var config = CommonUtils.ParseConfig<AlphaVantageTaskConfig>(_plugin, taskConfig);
		return downloadType switch
		{
			DownloadType.TimeIntraday => DownloadInstrumentTimeValue(dateTime, config),
			DownloadType.Day or DownloadType.EndOfDay => DownloadInstrumentDayValue(dateTime, downloadType, config),
			_ => throw new InvalidOperationException("Unsupported download type"),
		};
	}

	private decimal DownloadInstrumentTimeValue(DateTime dateTime, AlphaVantageTaskConfig taskConfig)
	{
		//Use cache if possible
		if (HasCacheForSymbol(taskConfig.Symbol) && _lastTimeZone != null)
		{
			var cache = GetDataCache(taskConfig.Symbol);
			if (TryGetValueFromDataCache(cache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone), DownloadType.TimeIntraday, out var cacheValue))
				return cacheValue;
		}

		//Otherwise fetch new data
		var dataCache = GetDataCache(taskConfig.Symbol);

		CheckApiKey(_globalConfig);

		// Uses the same threshold as for currencies: 75 or more 5-minute intervals back (6 h 15
		// min) request the full series.
		string size = (DateTime.Now - dateTime).TotalMinutes / 5d >= 75d ? "full" : "compact";
		var intraday = CommonUtils.DownloadJson(s_httpClient, $"{s_urlTimeSeriesIntraday}&symbol={Uri.EscapeDataString(taskConfig.Symbol)}&interval=5min&outputsize={size}&apikey={Uri.EscapeDataString(_globalConfig.ApiKey)}");

		CheckApiLimitError(intraday);

		ParseData(intraday, dataCache, s_timeKeyNames, DownloadType.TimeIntraday);
		if (_lastTimeZone == null)
			throw new ValueSourceNotAvailableException("Could not retrieve timezone information from the source.");

		// Without this check, an empty cache would make the lookup return false and the method
		// return 0.
		if (dataCache.Count == 0)
			throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");

		// Looks up the time converted to the source zone; if the value is missing this throws.
		TryGetValueFromDataCache(dataCache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone), DownloadType.TimeIntraday, out var value);
		return value;
	}

	private decimal DownloadInstrumentDayValue(DateTime dateTime, DownloadType downloadType, AlphaVantageTaskConfig taskConfig)
	{
		//Use cache if possible
		if (HasCacheForSymbol(taskConfig.Symbol) && _lastTimeZone != null)
		{
			var cache = GetDataCache(taskConfig.Symbol);
			if (TryGetValueFromDataCache(cache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone).Date, downloadType, out var cacheValue))
				return cacheValue;
		}

		//Otherwise fetch new data
		var dataCache = GetDataCache(taskConfig.Symbol);

		CheckApiKey(_globalConfig);

		// 95 or more whole days back request the full daily series; fewer request the compact one.
		string size = (DateTime.Now - dateTime).Days >= 95 ? "full" : "compact";
		var daily = CommonUtils.DownloadJson(s_httpClient, $"{s_urlTimeSeriesDaily}&symbol={Uri.EscapeDataString(taskConfig.Symbol)}&outputsize={size}&apikey={Uri.EscapeDataString(_globalConfig.ApiKey)}");

		CheckApiLimitError(daily);

		ParseData(daily, dataCache, s_dailyKeyNames, downloadType);
		if (dataCache.Count == 0)
			throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");

		// Only the date in the source zone is used, matching the date-only keys stored for daily
		// data. The flag is ignored because a non-empty cache either yields the value or throws.
		TryGetValueFromDataCache(dataCache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone!).Date, downloadType, out var value);
		return value;
	}

	//https://www.alphavantage.co/query?function=SYMBOL_SEARCH&keyword=BA&apikey=X
	public static async Task<SymbolResult[]> FindSymbolAsync(string keyword, IPlugin plugin, IConfig globalConfig)
	{
		// A blank keyword returns no results without a request, and a blank API key throws before
		// any request is made.
		if (string.IsNullOrWhiteSpace(keyword))
			return [];

		var config = CommonUtils.ParseConfig<AlphaVantageConfig>(plugin, globalConfig);

		if (string.IsNullOrWhiteSpace(config.ApiKey))
			throw new InvalidOperationException("API key for access to Alpha Vantage is not set in application settings");

		var searchResult = CommonUtils.DownloadJson(s_httpClient, $"{s_urlSymbolSearch}&keyword={Uri.EscapeDataString(keyword)}&apikey={Uri.EscapeDataString(config.ApiKey)}");
		CheckApiLimitError(searchResult);

		// A response without bestMatches yields an empty array, and each field missing from a
		// match becomes an empty string.
		if (!searchResult.ContainsKey("bestMatches"))
			return [];

		return searchResult["bestMatches"]!.Select(match => new SymbolResult(
			match.Value<string>("1. symbol") ?? "",
			match.Value<string>("2. name") ?? "",
			match.Value<string>("3. type") ?? "",
			match.Value<string>("4. region") ?? "",
			match.Value<string>("8. currency") ?? "")).ToArray();
	}

	/// <summary>
	/// One search match; Currency is the field the instrument importer filters on.
	/// </summary>
	public record struct SymbolResult(string Symbol, string Name, string Type, string Region, string Currency);
}
