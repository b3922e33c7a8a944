/*
 * Loads, holds and saves the application's JSON configuration: selected database, credential
 * options, window layout, custom colors, per-table settings and per-plugin settings grouped by
 * plugin type. Load must run before any accessor, since Data throws until a configuration exists;
 * a missing file is created with defaults. Both save methods write the whole configuration back to
 * disk at once.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZaldeTia
{
    public class LocalConfig : IConfig
    {
        private ApplicationConfigNode? _data;

        private string? _path;

        internal ApplicationConfigNode Data => _data ?? throw new InvalidOperationException("Configuration is not loaded.");

        private static string DEFAULT_PATH { get; } = Path.Combine(AppContext.BaseDirectory, "config.json");

        public JObject? GetPluginConfig(IPlugin plugin)
        {
            // Plugin settings sit under the plugin type's ConfigNode name and then the plugin's
            // Id; a plugin with no stored entry gets null.
            PluginType? pluginType = PluginType.GetByInterface(plugin.GetType()) ?? throw new ArgumentException("Plugin is of an unknown type.");

            if (!Data.Plugins.TryGetValue(pluginType.ConfigNode, out Dictionary<string, JObject>? config))
            {
                return null;
            }

            return config.TryGetValue(plugin.Id, out JObject? pluginConfig) ? pluginConfig : null;
        }

        public void SavePluginConfig(IPlugin plugin, JObject config)
        {
            PluginType pluginType = PluginType.GetByInterface(plugin.GetType()) ?? throw new ArgumentException("Plugin is of an unknown type.");

            if (!Data.Plugins.TryGetValue(pluginType.ConfigNode, out Dictionary<string, JObject>? pluginTypeConfig))
            {
                pluginTypeConfig = new Dictionary<string, JObject>();
                Data.Plugins[pluginType.ConfigNode] = pluginTypeConfig;
            }

            pluginTypeConfig[plugin.Id] = config;
            SaveConfig();
        }

        public TableConfig GetTableConfig(string id)
        {
            // An unknown id yields a fresh default TableConfig that is not stored until
            // SaveTableConfig is called.
            return Data.Tables.GetValueOrDefault(id, new TableConfig());
        }

        public void SaveTableConfig(string id, TableConfig tableConfig)
        {
            Data.Tables[id] = tableConfig;
            SaveConfig();
        }

        private void CreateConfig()
        {
            _data = new ApplicationConfigNode();
            SaveConfig();
        }

        internal void Load(string? path = null)
        {
            path ??= DEFAULT_PATH;
            _path = path;

            if (!File.Exists(path))
            {
                CreateConfig();
                return;
            }

            // Content that deserializes to null throws here; malformed JSON throws from the
            // deserializer itself.
            _data = JsonConvert.DeserializeObject<ApplicationConfigNode>(File.ReadAllText(path)) ?? throw new ArgumentException("Configuration was not properly loaded.");
        }

        internal void SaveConfig()
        {
            // Falls back to the default path if Load never ran, though Data throws in that case
            // because nothing is loaded.
            File.WriteAllText(_path ?? DEFAULT_PATH, JsonConvert.SerializeObject(Data));
        }
    }

    public class ApplicationConfigNode
    {
        /// <summary>
        /// These defaults apply to a newly created file and also to fields absent from an existing
        /// one, since Json.NET keeps initializer values for missing members.
        /// </summary>
        public string? SelectedDatabase = "sqlite";

        public bool RememberCredentials = true;

        public string? SavedCredentials = null;

        public Dictionary<string, Dictionary<string, JObject>> Plugins = new();

        public Dictionary<string, TableConfig> Tables = new();

        public Rectangle WindowBounds = Rectangle.Empty;

        public bool WindowMaximized = false;

        public int[] CustomColors = Array.Empty<int>();
    }
}
