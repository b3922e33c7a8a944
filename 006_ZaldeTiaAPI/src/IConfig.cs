/*
 * Reads and saves a plugin's configuration as a JSON object.
 */
using Newtonsoft.Json.Linq;

namespace ZaldeTia.API
{
    public interface IConfig
    {
        JObject GetPluginConfig(IPlugin plugin);
        void SavePluginConfig(IPlugin plugin, JObject config);
    }
}
