/*
 * Holds a trading market's settings in a mutable Data struct and exposes them read-only through
 * the entity's _data. Saving and deleting are routed to the data manager's market methods through
 * delegates handed to the base Entity. Create shares one cached instance per stored identifier,
 * while the new-entity identifier always yields a fresh, unsaved object.
 */
using System;

namespace ZaldeTia.API.Entity
{
/// <summary>
/// Market entity domain class
/// </summary>
public class MarketEntity : Entity<MarketEntity, MarketEntity.Data>
{
    #region PUBLIC INTERFACE

    #region Filters

    /// <summary>
    /// Market entity filters
    /// </summary>
    public sealed class Filters : Entity.Filters
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Holiday group identifier
        /// </summary>
        public EntityId? HolidayGroupId { get; set; } = null;

        #endregion
    }

    #endregion

    #region Data

    /// <summary>
    /// Market entity immutable data
    /// </summary>
    public struct Data
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// The explicit constructor makes the field initializers run for new Data(); default(Data)
        /// skips them and leaves the references null.
        /// </summary>
        public Data()
        {
        }

        /// <summary>
        /// Unlike the relational properties in the other entities, this one has no lazy fallback
        /// and stays null until assigned.
        /// </summary>
        public HolidayGroupEntity HolidayGroup { get; set; } = null;

        public String Name { get; set; } = String.Empty;

        public DaysSelector WorkingDays { get; set; } = new DaysSelector(DaysSelector.WEEK_DAYS);

        /// <summary>
        /// Default opening is 08:00, with the close at 16:00 on the same day.
        /// </summary>
        public DateTime OpenTime { get; set; } = new DateTime(2021, 1, 1, 8, 0, 0);

        public DateTime CloseTime { get; set; } = new DateTime(2021, 1, 1, 16, 0, 0);

        /// <summary>
        /// Taken from the host machine, so this default can differ between machines.
        /// </summary>
        public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Local;

        #endregion
    }

    #endregion

    #region Properties

    public string Name => _data.Name;

    public DaysSelector WorkingDays => _data.WorkingDays;

    public DateTime OpenTime => _data.OpenTime;

    public DateTime CloseTime => _data.CloseTime;

    public HolidayGroupEntity HolidayGroup => _data.HolidayGroup;

    public TimeZoneInfo TimeZone => _data.TimeZone;

    #endregion

    #region OrderBy

    /// <summary>
    /// Market ordering methods
    /// </summary>
    public enum OrderBy
    {
        NAME
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Market name as string
    /// </summary>
    /// <returns>Market name</returns>
    public override string ToString() => Name;

    #endregion

    #endregion

    #region PRIVATE INTERFACE

    #region Entity framework

    protected override EntitySaveMethod<MarketEntity, Data> SaveDelegate => (IEditableDataManager dm, MarketEntity e, Data d) => dm.SaveMarket(e, d);

    protected override EntityDeleteMethod<MarketEntity> DeleteDelegate => (IEditableDataManager dm, MarketEntity e) => dm.DeleteMarket(e);

    protected MarketEntity(EntityId id)
    : base(id)
    {
    }

    protected MarketEntity(MarketEntity entity)
    : base(entity)
    {
    }

    public static MarketEntity Create(EntityId id)
    {
        // Two calls with the same stored identifier return one shared instance from s_entities;
        // the new-entity identifier bypasses that cache.
        return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new MarketEntity(id));
    }

    public static MarketEntity CreateNew()
    {
        return new MarketEntity(NEW_ENTITY_ID);
    }

    #endregion
    #endregion
}
}
