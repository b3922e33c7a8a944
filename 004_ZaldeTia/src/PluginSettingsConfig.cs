/*
 * Two IConfig implementations that keep plugin settings outside the local config file. Downloader
 * plugin settings are stored in the database as setting entities keyed by a prefix plus the plugin
 * Id, while a downloader task's settings are read from the task entity and handed to a callback on
 * save. Missing stored settings read as an empty JSON object.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.EditableEntity;
using System;

namespace ZaldeTia
{
    internal class DownloaderPluginSettingsConfig : IConfig
    {
        public static readonly DownloaderPluginSettingsConfig Instance = new();

        public JObject? GetPluginConfig(IPlugin plugin)
        {
            _ = plugin ?? throw new ArgumentNullException(nameof(plugin));

            SettingEntity? settingEntity = null;

            // Reads run under LockType.READ and saves under LockType.WRITE through
            // Utils.ExecuteInLock; DataManager throws unless InitializeDataManager has run.
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                settingEntity = IZaldeTiaApp.Instance.DataManager.GetSetting(SettingEntity.PLUGIN_DOWNLOADER + plugin.Id);
            });

            return JObject.Parse(settingEntity?.Value ?? "{}");
        }

        public void SavePluginConfig(IPlugin plugin, JObject config)
        {
            _ = plugin ?? throw new ArgumentNullException(nameof(plugin));
            _ = config ?? throw new ArgumentNullException(nameof(config));

            Utils.ExecuteInLock(LockType.WRITE, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                SettingEntity? settingEntity = dm.GetSetting(SettingEntity.PLUGIN_DOWNLOADER + plugin.Id);

                EditableSettingEntity editableEntity;

                // An existing setting is edited; otherwise a new one is created with the prefixed
                // key before the value is set and saved.
                if (settingEntity != null)
                {
                    editableEntity = settingEntity.AsEditable();
                }
                else
                {
                    editableEntity = SettingEntity.CreateNew().AsEditable().SetKey(SettingEntity.PLUGIN_DOWNLOADER + plugin.Id);
                }

                editableEntity.SetValue(config.ToString()).Save(dm);
            });
        }
    }

    internal class DownloaderTaskConfig : IConfig
    {
        private readonly DownloaderTaskEntity taskEntity;

        private readonly Action<string> taskSaveCallback;

        public DownloaderTaskConfig(DownloaderTaskEntity entity)
        {
            taskEntity = entity;
            // With no callback, saves are discarded, giving a read-only view of the task's
            // settings.
            taskSaveCallback = _ => { };
        }

        public DownloaderTaskConfig(DownloaderTaskEntity entity, Action<string> saveCallback)
        {
            taskEntity = entity;
            taskSaveCallback = saveCallback;
        }

        public JObject? GetPluginConfig(IPlugin plugin)
        {
            _ = plugin ?? throw new ArgumentNullException(nameof(plugin));

            return JObject.Parse(taskEntity.PluginConfig ?? "{}");
        }

        public void SavePluginConfig(IPlugin plugin, JObject config)
        {
            // The task entity itself is left unchanged; the callback decides where the serialized
            // JSON goes.
            taskSaveCallback(config.ToString());
        }
    }
}
