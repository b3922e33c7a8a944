/*
 * Plugin that downloads values for the entity types it lists. For each entity type it offers a
 * global settings control, a per-task settings control that also receives the global config, and a
 * downloader built from the global config.
 */
using ZaldeTia.API.Entity;
using System.Collections.ObjectModel;

namespace ZaldeTia.API
{
    public interface IDownloaderPlugin : IPlugin
    {
        ReadOnlyCollection<EntityType> SupportedEntityTypes { get; }

        IPluginSettingsControl GetPluginGlobalSettingsControl(IConfig config);
        IPluginSettingsControl GetDownloadTaskSettingsControl(IConfig config, IConfig globalConfig, EntityType entityType);
        IDataDownloader GetDataDownloader(IConfig globalConfig, EntityType entityType);
    }
}
