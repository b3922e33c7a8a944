/*
 * Fetches exchange rates of one currency against the configured reference currency, either at a
 * 5-minute intraday time or per day, reusing the base cache when it holds data for the symbol.
 * Both rate paths follow the same order: cache lookup, settings checks, request, limit check,
 * parse, lookup. It also resolves currency codes to full names from a physical currency list that
 * is downloaded once and kept in a static dictionary.
 */
using System.Diagnostics.CodeAnalysis;
using Downloader.Commons;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Downloader.AlphaVantage;

class CurrencyDataDownloader(IPlugin plugin, IConfig globalConfig) : AlphaVantageDownloader(plugin, globalConfig)
{
	private static readonly string s_urlCurrencyIntraday = $"{s_urlBase}?function=FX_INTRADAY";
	private static readonly string s_urlCurrencyDay = $"{s_urlBase}?function=FX_DAILY";
	private static readonly string s_urlCurrencyList = s_urlRoot + "/physical_currency_list/";

	/// <summary>
	/// Key names for the 5-minute FX series; the time zone sits under a different numbered key here
	/// than in the daily response.
	/// </summary>
	private static readonly JsonKeyNames s_timeKeyNames = new()
	{
		Root = "Time Series FX (5min)",
		Metadata = "Meta Data",
		Timezone = "7. Time Zone",
		Open = "1. open",
		Close = "4. close"
	};

	private static readonly JsonKeyNames s_dailyKeyNames = new()
	{
		Root = "Time Series FX (Daily)",
		Metadata = "Meta Data",
		Timezone = "6. Time Zone",
		Open = "1. open",
		Close = "4. close"
	};

	/// <summary>
	/// OPEN and CLOSE share one request and differ only in the type passed to the cache lookup.
	/// </summary>
	public override decimal DownloadValue(DateTime dateTime, DownloadType downloadType, IConfig taskConfig)
	{
		var config = CommonUtils.ParseConfig<AlphaVantageTaskConfig>(_plugin, taskConfig);
		return downloadType switch
		{
			DownloadType.TIME => DownloadCurrencyTimeValue(dateTime, config),
			DownloadType.OPEN or DownloadType.CLOSE => DownloadCurrencyDayValue(dateTime, downloadType, config),
			_ => throw new InvalidOperationException("Unsupported download type"),
		};
	}

	/// <summary>
	/// The requested time is converted into the source zone, for the cache lookup and after a
	/// fresh download alike.
	/// </summary>
	private decimal DownloadCurrencyTimeValue(DateTime dateTime, AlphaVantageTaskConfig taskConfig)
	{
		//Use cache if possible
		if (HasCacheForSymbol(taskConfig.Symbol) && _lastTimeZone != null)
		{
			var cache = GetDataCache(taskConfig.Symbol);
			if (TryGetValueFromDataCache(cache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone), DownloadType.TIME, out var cacheValue))
				return cacheValue;
		}

		//Otherwise fetch new data
		var dataCache = GetDataCache(taskConfig.Symbol);

		CheckApiKey(_globalConfig);
		CheckReferenceCurrency(_globalConfig);

		// Counts the 5-minute intervals between now and the requested time. For example, 6 hours
		// back gives 360/5 = 72, so compact; 7 hours gives 84, so the full series is requested.
		string size = (DateTime.Now - dateTime).TotalMinutes / 5d >= 75d ? "full" : "compact";
		var intraday = CommonUtils.DownloadJson(s_httpClient, $"{s_urlCurrencyIntraday}&from_symbol={Uri.EscapeDataString(taskConfig.Symbol)}&to_symbol={Uri.EscapeDataString(_globalConfig.ReferenceCurrencySymbol)}&interval=5min&outputsize={size}&apikey={Uri.EscapeDataString(_globalConfig.ApiKey)}");

		CheckApiLimitError(intraday);

		ParseData(intraday, dataCache, s_timeKeyNames, DownloadType.TIME);
		// Without this check, the lookup below would return false on an empty cache and the method
		// would return 0.
		if (dataCache.Count == 0)
			throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");

		// The result flag is ignored because with a non-empty cache the call either finds the
		// value or throws.
		TryGetValueFromDataCache(dataCache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone), DownloadType.TIME, out var value);
		return value;
	}

	private decimal DownloadCurrencyDayValue(DateTime dateTime, DownloadType downloadType, AlphaVantageTaskConfig taskConfig)
	{
		//Use cache if possible
		if (HasCacheForSymbol(taskConfig.Symbol) && _lastTimeZone != null)
		{
			var cache = GetDataCache(taskConfig.Symbol);
			// Looks up the date in the source zone, matching the date-only keys ParseData stores
			// for daily data.
			if (TryGetValueFromDataCache(cache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone).Date, downloadType, out var cacheValue))
				return cacheValue;
		}

		//Otherwise fetch new data
		var dataCache = GetDataCache(taskConfig.Symbol);

		CheckApiKey(_globalConfig);
		CheckReferenceCurrency(_globalConfig);

		// Whole days between now and the request decide the size: 94 days back stays compact,
		// while 95 or more asks for the full series.
		string size = (DateTime.Now - dateTime).Days >= 95 ? "full" : "compact";
		var daily = CommonUtils.DownloadJson(s_httpClient, $"{s_urlCurrencyDay}&from_symbol={Uri.EscapeDataString(taskConfig.Symbol)}&to_symbol={Uri.EscapeDataString(_globalConfig.ReferenceCurrencySymbol)}&outputsize={size}&apikey={Uri.EscapeDataString(_globalConfig.ApiKey)}");

		CheckApiLimitError(daily);

		ParseData(daily, dataCache, s_dailyKeyNames, downloadType);
		if (dataCache.Count == 0)
			throw new ValueSourceNotAvailableException("Could not retrieve any values from the API.");

		TryGetValueFromDataCache(dataCache, CommonUtils.ConvertToTimeZone(dateTime, _lastTimeZone).Date, downloadType, out var value);
		return value;
	}

	/// <summary>
	/// Returns null for an empty name or an unknown code; the first call waits for the currency
	/// list to download.
	/// </summary>
	public static async Task<CurrencyInfo?> FindCurrencyAsync(string shortName)
	{
		if (string.IsNullOrEmpty(shortName))
			return null;

		if (_currencies == null)
		{
			await DownloadCurrenciesInformationAsync();
		}

		// The key is trimmed and upper-cased, so a code matches only if the list stores it in
		// upper case.
		shortName = shortName.Trim().ToUpper();
		if (_currencies!.TryGetValue(shortName, out var fullName))
		{
			return new CurrencyInfo() { ShortName = shortName, FullName = fullName };
		}

		return null;
	}

	private static Dictionary<string, string>? _currencies;

	[MemberNotNull(nameof(_currencies))]
	private static async Task DownloadCurrenciesInformationAsync()
	{
		_currencies = [];
		string csv = await s_httpClient.GetStringAsync(s_urlCurrencyList);

		using var csvReader = new StringReader(csv);
		// Skips the CSV header line.
		csvReader.ReadLine();

		while (csvReader.ReadLine() is string line)
		{
			// Splitting at the first comma only keeps commas inside the full name. Lines without a
			// comma are skipped, and a repeated code keeps the name from its last line.
			string[] lineParts = line!.Split(',', 2);
			if (lineParts.Length != 2)
				continue;

			_currencies[lineParts[0]] = lineParts[1];
		}
	}
}
