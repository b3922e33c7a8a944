/*
 * Gives the plugin's identity and the entity types it serves, instruments and currencies, and
 * creates a new downloader, importer or settings control on each call, passing itself and the
 * given settings along.
 */
using Downloader.Commons;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System.Collections.ObjectModel;

namespace Downloader.StockDataOrg;

/// <summary>
/// StockData downloader plugin.
/// </summary>
public class StockDataPlugin : IDownloaderPlugin, IPlugin, IInstrumentImporterProvider
{
    public string Id => @"stockdata";
    public string Name => @"StockData";

    public ReadOnlyCollection<EntityType> SupportedEntityTypes { get; } = new List<EntityType>()
    {
        EntityType.INSTRUMENT,
        EntityType.CURRENCY
    }.AsReadOnly();

    #region IDownloaderPlugin Members

    /// <summary>
    /// A fresh downloader per call means its per-instance cache of the last symbol and time zone is
    /// not shared, while the downloader's static exchange list is.
    /// </summary>
    public IDataDownloader GetDataDownloader(IConfig globalConfig, EntityType entityType)
    {
        return new StockDataDownloader(this, globalConfig, entityType);
    }

    public IPluginSettingsControl GetDownloadTaskSettingsControl(IConfig config, IConfig globalConfig, EntityType entityType)
    {
        return new DownloadTaskSettings(this, config, globalConfig, entityType);
    }

    public IInstrumentImporter GetInstrumentImporter(IConfig globalConfig)
    {
        return new StockDataInstrumentImporter(this, globalConfig);
    }

    public IPluginSettingsControl GetPluginGlobalSettingsControl(IConfig config)
    {
        return new GlobalSettingsControl(this, config);
    }

    #endregion
}
