using System;

namespace ZaldeTia.API.Entity
{
/// <summary>
/// Instrument entity domain class
/// </summary>
public class InstrumentEntity : Entity<InstrumentEntity, InstrumentEntity.Data>
{
    #region PUBLIC INTERFACE

    #region Filters

    /// <summary>
    /// Instrument entity filters
    /// </summary>
    public sealed class Filters : Entity.Filters
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Currency identifier
        /// </summary>
        public EntityId? CurrencyId { get; set; } = null;

        /// <summary>
        /// Market identifier
        /// </summary>
        public EntityId? MarketId { get; set; } = null;

        #endregion
    }

    #endregion

    #region Data

    /// <summary>
    /// Instrument entity immutable data
    /// </summary>
    public struct Data
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Explicit so that new Data() runs the field initializers below; default(Data) skips them
        /// and leaves Name and ShortName null.
        /// </summary>
        public Data()
        {
        }

        /// <summary>
        /// Currency in which instrument is listed
        /// </summary>
        public CurrencyEntity Currency { get => _currency ?? (_currency = CurrencyEntity.CreateNew()); set => _currency = value; }

        /// <summary>
        /// Null until first read; the Currency getter then stores a fresh unsaved CurrencyEntity in
        /// this struct, so a copy of Data made before that read gets its own placeholder.
        /// </summary>
        private CurrencyEntity _currency = null;

        /// <summary>
        /// Market on which instrument is traded
        /// </summary>
        public MarketEntity Market { get => _market ?? (_market = MarketEntity.CreateNew()); set => _market = value; }

        /// <summary>
        /// Filled lazily like _currency, with a fresh unsaved MarketEntity.
        /// </summary>
        private MarketEntity _market = null;

        /// <summary>
        /// Instrument name
        /// </summary>
        public string Name { get; set; } = String.Empty;

        /// <summary>
        /// Instrument short name (ticker)
        /// </summary>
        public string ShortName { get; set; } = String.Empty;

        /// <summary>
        /// Instrument latest price
        /// </summary>
        public decimal Price { get; set; } = 0.0M;

        #endregion
    }

    #endregion

    #region Properties

    /// <summary>
    /// Currency in which instrument is listed
    /// </summary>
    public CurrencyEntity Currency => _data.Currency;

    /// <summary>
    /// Market on which instrument is traded
    /// </summary>
    public MarketEntity Market => _data.Market;

    /// <summary>
    /// Instrument name
    /// </summary>
    public string Name => _data.Name;

    /// <summary>
    /// Instrument short name (ticker)
    /// </summary>
    public string ShortName => _data.ShortName;

    /// <summary>
    /// Instrument latest price
    /// </summary>
    public decimal Price => _data.Price;

    #endregion

    #region OrderBy

    /// <summary>
    /// Instrument ordering methods
    /// </summary>
    public enum OrderBy
    {
        /// <summary>
        /// Sorts by Name; SHORT_NAME sorts by the ticker.
        /// </summary>
        NAME,
        SHORT_NAME
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Instrument short name and name as string
    /// </summary>
    /// <returns>Instrument short name and name</returns>
    public override string ToString() => ShortName + " - " + Name;

    #endregion

    #endregion

    #region PRIVATE INTERFACE

    #region Entity framework

    /// <summary>
    /// Saving goes through the data manager's SaveInstrument with the entity and the new data.
    /// </summary>
    protected override EntitySaveMethod<InstrumentEntity, Data> SaveDelegate => (IEditableDataManager dm, InstrumentEntity e, Data d) => dm.SaveInstrument(e, d);

    protected override EntityDeleteMethod<InstrumentEntity> DeleteDelegate => (IEditableDataManager dm, InstrumentEntity e) => dm.DeleteInstrument(e);

    /// <summary>
    /// Protected so that instances come from Create or CreateNew.
    /// </summary>
    protected InstrumentEntity(EntityId id)
    : base(id)
    {
    }

    protected InstrumentEntity(InstrumentEntity entity)
    : base(entity)
    {
    }

    public static InstrumentEntity Create(EntityId id)
    {
        // Stored ids share one instance per id, so two Create calls with the same id return the
        // same object. NEW_ENTITY_ID is never cached.
        return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new InstrumentEntity(id));
    }

    public static InstrumentEntity CreateNew()
    {
        // Every call returns a distinct unsaved instance, even though they all carry the same
        // NEW_ENTITY_ID.
        return new InstrumentEntity(NEW_ENTITY_ID);
    }

    #endregion
    #endregion
}
}
