using System;

namespace ZaldeTia.API.Entity
{
/// <summary>
/// Setting entitiy domain class
/// </summary>
public class SettingEntity : Entity<SettingEntity, SettingEntity.Data>
{
    #region CONSTANTS


    #region Application settings

    /// <summary>
    /// Identifier for currency reference
    /// </summary>
    public static readonly string CURRENCY_REFERENCE_ID = "currency_reference";

    /// <summary>
    /// Default start of trading time [timestamp]
    /// </summary>
    public static readonly string CURRENCY_DEFAULT_OPEN = "currency_default_open";

    /// <summary>
    /// Default end of trading time [timestamp]
    /// </summary>
    public static readonly string CURRENCY_DEFAULT_CLOSE = "currency_default_close";

    /// <summary>
    /// Default holiday group
    /// </summary>
    public static readonly string CURRENCY_DEFAULT_HOLIDAYS = "currency_default_holidays";

    /// <summary>
    /// Default working days
    /// </summary>
    public static readonly string CURRENCY_DEFAULT_WORKING_DAYS = "currency_default_working_days";

    /// <summary>
    /// Download plugin prefix
    /// </summary>
    public static readonly string PLUGIN_DOWNLOADER = "plugin_downloader_";

    /// <summary>
    /// Download begin date [timestamp]
    /// </summary>
    public static readonly string DOWNLOAD_BEGIN_DATE = "download_begin_date";

    /// <summary>
    /// Default download intraday interval in seconds
    /// </summary>
    public static readonly string DOWNLOAD_TASK_DEFAULT_INTRADAY_INTERVAL = "download_task_di_intraday";

    /// <summary>
    /// Default download daily interval in seconds
    /// </summary>
    public static readonly string DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL = "download_task_di_daily";


    #endregion

    #endregion

    #region PUBLIC INTERFACE

    #region Data

    /// <summary>
    /// Setting entity immutable data
    /// </summary>
    public struct Data
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Explicit so that new Data() sets Key and Value to empty strings; default(Data) leaves
        /// both null.
        /// </summary>
        public Data()
        {
        }

        /// <summary>
        /// Setting key
        /// </summary>
        public string Key { get; set; } = String.Empty;

        /// <summary>
        /// Setting value
        /// </summary>
        public string Value { get; set; } = String.Empty;

        #endregion
    }

    #endregion

    #region Properties

    /// <summary>
    /// Setting key
    /// </summary>
    public string Key => _data.Key;

    /// <summary>
    /// Setting value
    /// </summary>
    public string Value => _data.Value;

    #endregion

    #endregion

    #region PRIVATE INTERFACE

    #region Entity framework

    /// <summary>
    /// Saving goes through the data manager's SaveSetting with the entity and the new data.
    /// </summary>
    protected override EntitySaveMethod<SettingEntity, Data> SaveDelegate => (IEditableDataManager dm, SettingEntity e, Data d) => dm.SaveSetting(e, d);

    /// <summary>
    /// Settings cannot be deleted through the entity; any delete attempt throws
    /// NotSupportedException.
    /// </summary>
    protected override EntityDeleteMethod<SettingEntity> DeleteDelegate => (IEditableDataManager dm, SettingEntity e) => throw new NotSupportedException();

    /// <summary>
    /// Protected so that instances come from Create or CreateNew.
    /// </summary>
    protected SettingEntity(EntityId id)
    : base(id)
    {
    }

    protected SettingEntity(SettingEntity entity)
    : base(entity)
    {
    }

    public static SettingEntity Create(EntityId id)
    {
        // Returns the shared instance for a stored id. NEW_ENTITY_ID gives a fresh uncached
        // setting on each call.
        return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new SettingEntity(id));
    }

    public static SettingEntity CreateNew()
    {
        return new SettingEntity(NEW_ENTITY_ID);
    }

    #endregion
    #endregion
}
}
