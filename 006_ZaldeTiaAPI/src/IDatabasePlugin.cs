/*
 * Plugin that builds a data manager and a settings control from its configuration.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.API
{
    public interface IDatabasePlugin : IPlugin
    {
        IDataManager GetDataManager(IConfig config);
        IPluginSettingsControl GetPluginSettingsControl(IConfig config);
    }
}
