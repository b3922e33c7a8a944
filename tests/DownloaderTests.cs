/*
 * Runs the StockData and AlphaVantage plugins through their downloaders and importers: each plugin
 * is given a plugin-level config with the API key and the reference currency, and every download
 * call gets a task-level config that holds just the symbol. The assertions check only signs and
 * differences of the returned values, so they do not depend on the exact prices served. A refused
 * key is expected to surface differently per plugin: StockData throws
 * ValueSourceNotAvailableException carrying the service's message, and AlphaVantage throws
 * ValueNotAvailableException whose Continue is false.
 */
using Downloader.AlphaVantage;
using Downloader.StockDataOrg;
using Newtonsoft.Json.Linq;
using Xunit;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Tests
{
    /// <summary>
    /// The downloader plug-ins as 004 joins them, against the local stand-in service that tests/run
    /// starts (STOCKDATA_API_URL, ALPHAVANTAGE_API_URL).
    /// </summary>
    public class DownloaderTests
    {
        /// <summary>
        /// Every GetPluginConfig call parses the same JSON afresh, whichever plugin asks, and
        /// SavePluginConfig drops what it is given, so nothing a plugin saves is seen by a later
        /// call.
        /// </summary>
        private sealed class Config(string json) : IConfig
        {
            public JObject GetPluginConfig(IPlugin plugin) => JObject.Parse(json);
            public void SavePluginConfig(IPlugin plugin, JObject config) { }
        }

        private static readonly IConfig s_keys = new Config("{\"ApiKey\":\"demo\",\"ReferenceCurrencySymbol\":\"USD\"}");
        /// <summary>
        /// Midnight three days before the class is first used; the tests add 9.5 and 16 hours to it
        /// for the open and close times.
        /// </summary>
        private static readonly DateTime s_day = DateTime.Today.AddDays(-3);

        /// <summary>
        /// The doubled braces are literal braces in the interpolated string, so Task("AAPL") gives
        /// {"Symbol":"AAPL"}.
        /// </summary>
        private static IConfig Task(string symbol) => new Config($"{{\"Symbol\":\"{symbol}\"}}");

        [Fact]
        public void StockDataDailyTaskGetsOpenThenCloseAndIntradayTaskGetsTime()
        {
            var plugin = new StockDataPlugin();
            IDataDownloader daily = plugin.GetDataDownloader(s_keys, EntityType.INSTRUMENT);
            decimal open = daily.DownloadValue(s_day.AddHours(9.5), DownloadType.OPEN, Task("AAPL"));
            decimal close = daily.DownloadValue(s_day.AddHours(16), DownloadType.CLOSE, Task("AAPL"));
            // open != close shows that OPEN and CLOSE read two different values of the same day
            // rather than one value twice.
            Assert.True(open > 0 && close > 0 && open != close);

            // Subtracting the remainder of the ticks modulo five minutes floors the clock to a
            // five-minute boundary, and one hour is then taken off: at 14:37:12 the time asked for
            // is 13:35:00.
            DateTime now = DateTime.Now, time = new DateTime(now.Ticks - now.Ticks % (5 * TimeSpan.TicksPerMinute)).AddHours(-1);
            Assert.True(plugin.GetDataDownloader(s_keys, EntityType.INSTRUMENT).DownloadValue(time, DownloadType.TIME, Task("AAPL")) > 0);
        }

        [Fact]
        public void AlphaVantageDailyTasksGetInstrumentPricesAndExchangeRates()
        {
            var plugin = new AlphaVantagePlugin();
            IDataDownloader instrument = plugin.GetDataDownloader(s_keys, EntityType.INSTRUMENT);
            decimal open = instrument.DownloadValue(s_day.AddHours(9.5), DownloadType.OPEN, Task("IBM"));
            decimal close = instrument.DownloadValue(s_day.AddHours(16), DownloadType.CLOSE, Task("IBM"));
            decimal rate = plugin.GetDataDownloader(s_keys, EntityType.CURRENCY).DownloadValue(s_day.AddHours(16), DownloadType.CLOSE, Task("EUR"));
            // rate != close keeps a currency request from passing by returning the instrument's
            // close.
            Assert.True(open > 0 && close > 0 && open != close && rate > 0 && rate != close);
        }

        [Fact]
        public void RefusedKeyGivesEachPluginsError()
        {
            IConfig badKey = new Config("{\"ApiKey\":\"wrong\",\"ReferenceCurrencySymbol\":\"USD\"}");
            Action stockDataCall = () => new StockDataPlugin().GetDataDownloader(badKey, EntityType.INSTRUMENT).DownloadValue(s_day, DownloadType.CLOSE, Task("AAPL"));
            // The message is compared in full, so StockData has to pass the service's text through
            // unchanged.
            Assert.Equal("Invalid API token.", Assert.Throws<ValueSourceNotAvailableException>(stockDataCall).Message);
            Action alphaVantageCall = () => new AlphaVantagePlugin().GetDataDownloader(badKey, EntityType.CURRENCY).DownloadValue(s_day, DownloadType.CLOSE, Task("EUR"));
            // For AlphaVantage only Continue is checked, not the message.
            Assert.False(Assert.Throws<ValueNotAvailableException>(alphaVantageCall).Continue);
        }

        [Fact]
        public void ImportersKeepMatchesOfTheMarketOrCurrencyAndGiveTheTaskSymbol()
        {
            var market = MarketEntity.CreateNew();
            market.EntityData = new MarketEntity.Data { Name = "nasdaq" };
            var currency = CurrencyEntity.CreateNew();
            currency.EntityData = new CurrencyEntity.Data { ShortName = "EUR" };

            IInstrumentImporter stockData = new StockDataPlugin().GetInstrumentImporter(s_keys);
            // Assert.Single needs exactly one result for the query "e" with the nasdaq market and
            // the EUR currency; .Result blocks until the async search ends.
            ImportableInstrument found = Assert.Single(stockData.SearchImportableInstrumentsAsync("e", market, currency).Result);
            // The task settings come back as JSON text, and its Symbol is the same kind of entry
            // that Task builds for the download tests.
            Assert.Equal("AAPL", (string)JObject.Parse(stockData.GetInstrumentTaskSettings(found))["Symbol"]!);
            // AlphaVantage, given the same query, market and currency, is expected to keep only
            // the SAP.DE match.
            Assert.Equal("SAP.DE", Assert.Single(new AlphaVantagePlugin().GetInstrumentImporter(s_keys).SearchImportableInstrumentsAsync("e", market, currency).Result).ShortName);
        }
    }
}
