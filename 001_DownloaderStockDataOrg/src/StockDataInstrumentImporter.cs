/*
 * Searches for instruments to import into one market and turns a chosen instrument into download
 * task settings. The search parses the stored global settings into StockDataConfig, calls the
 * downloader's symbol search, and keeps only results whose exchange matches the market name
 * ignoring case. Task settings are JSON of a StockDataTaskConfig whose symbol is the instrument's
 * short name.
 */
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Downloader.StockDataOrg;

internal class StockDataInstrumentImporter : IInstrumentImporter
{
    private readonly IPlugin _plugin;
    private readonly IConfig _globalConfig;

    public StockDataInstrumentImporter(IPlugin plugin, IConfig config)
    {
        _plugin = plugin;
        _globalConfig = config;
    }

    #region IInstrumentImporter Methods

    public string GetInstrumentTaskSettings(ImportableInstrument instrument)
    {
        StockDataTaskConfig config = new()
        {
            Symbol = instrument.ShortName
        };

        return JObject.FromObject(config).ToString();
    }

    public async Task<IList<ImportableInstrument>> SearchImportableInstrumentsAsync(string searchQuery, MarketEntity market, CurrencyEntity currency)
    {
        // ignore currency
        var results = new List<ImportableInstrument>();
        // A blank query returns an empty list without any request, which also avoids the
        // ArgumentException that SearchAsync throws for a blank symbol.
        if (string.IsNullOrWhiteSpace(searchQuery))
        {
            return results;
        }

        StockDataConfig pluginConfig = CommonUtils.ParseConfig<StockDataConfig>(_plugin, _globalConfig);
        IList<StockDataDownloader.SearchResult> searchResults = await StockDataDownloader.SearchAsync(searchQuery, pluginConfig);

        // Both sides are upper-cased before comparing, so a market named "nyse" matches a result
        // with exchange "NYSE".
        string exchangeShortName = market.Name.ToUpper();
        foreach (var searchResult in searchResults)
        {
            if (searchResult.Exchange.ToUpper() == exchangeShortName)
            {
                results.Add(new ImportableInstrument(searchResult.Symbol, searchResult.Name, $"Type: {searchResult.Type}, Market: {searchResult.Exchange}, Region: {searchResult.Country.ToUpper()}"));
            }
        }

        return results;
    }

    #endregion
}
