/*
 * Lets the host search instruments by text and turn a chosen one into stored task settings. It
 * uses the instrument downloader's symbol search and keeps only matches whose currency equals the
 * requested one.
 */
using Downloader.Commons;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Downloader.AlphaVantage;

class AlphaVantageInstrumentImporter(IPlugin plugin, IConfig globalConfig) : IInstrumentImporter
{
	readonly IPlugin _plugin = plugin;
	readonly IConfig _globalConfig = globalConfig;

	public string GetInstrumentTaskSettings(ImportableInstrument instrument)
	{
		// The instrument's short name becomes the symbol, serialised as single-line JSON in the
		// shape the downloaders parse task settings from.
		var config = new AlphaVantageTaskConfig() { Symbol = instrument.ShortName };
		return JObject.FromObject(config).ToString(Formatting.None);
	}

	public async Task<IList<ImportableInstrument>> SearchImportableInstrumentsAsync(string searchQuery, MarketEntity market, CurrencyEntity currency)
	{
		List<ImportableInstrument> result = [];
		// A blank query returns an empty list without calling the API.
		if (string.IsNullOrWhiteSpace(searchQuery))
		{
			return result;
		}

		var searchResults = await InstrumentDataDownloader.FindSymbolAsync(searchQuery, _plugin, _globalConfig);
		var currencyShortName = currency.ShortName.ToUpper();

		foreach (var searchResult in searchResults)
		{
			// Both sides are upper-cased, so a match listed in usd still passes a USD filter.
			if (searchResult.Currency.ToUpper() == currencyShortName)
			{
				result.Add(new ImportableInstrument(searchResult.Symbol, searchResult.Name, $"Type: {searchResult.Type}, Region: {searchResult.Region}"));
			}
		}

		return result;
	}
}
