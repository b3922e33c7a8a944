namespace ZaldeTia.API.Entity
{
/// <summary>
/// Position entity domain class
/// </summary>
public class PositionEntity : Entity<PositionEntity, PositionEntity.Data>
{
    #region PUBLIC INTERFACE

    #region Filters

    /// <summary>
    /// Position entity filters
    /// </summary>
    public sealed class Filters : Entity.Filters
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Portfolio identifier
        /// </summary>
        public EntityId? PortfolioId { get; set; } = null;

        /// <summary>
        /// Instrument identifier
        /// </summary>
        public EntityId? InstrumentId { get; set; } = null;

        /// <summary>
        /// Instrument currency identifier
        /// </summary>
        public EntityId? InstrumentCurrencyId { get; set; } = null;

        #endregion
    }

    #endregion

    #region Data

    /// <summary>
    /// Position entity immutable data
    /// </summary>
    public struct Data
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Explicit so that field initializers run for new Data(); default(Data) zeroes everything,
        /// and the lazy references still fill on first read.
        /// </summary>
        public Data()
        {
        }

        /// <summary>
        /// Portfolio
        /// </summary>
        public PortfolioEntity Portfolio { get => _portfolio ?? (_portfolio = PortfolioEntity.CreateNew()); set => _portfolio = value; }

        /// <summary>
        /// Null until first read; the getter then stores a fresh unsaved PortfolioEntity in this
        /// struct copy only.
        /// </summary>
        private PortfolioEntity _portfolio = null;

        /// <summary>
        /// Instrument
        /// </summary>
        public InstrumentEntity Instrument { get => _instrument ?? (_instrument = InstrumentEntity.CreateNew()); set => _instrument = value; }

        /// <summary>
        /// Filled lazily like _portfolio, with a fresh unsaved InstrumentEntity.
        /// </summary>
        private InstrumentEntity _instrument = null;

        /// <summary>
        /// Buy price in instrament currency
        /// </summary>
        public decimal Price { get; set; } = 0.0M;

        /// <summary>
        /// Buy price in portfolio currency
        /// </summary>
        public decimal PricePortfolio { get; set; } = 0.0M;

        /// <summary>
        /// Amount held in the position, defaulting to zero.
        /// </summary>
        public decimal Amount { get; set; } = 0.0M;

        /// <summary>
        /// Break even price in instrument currency
        /// </summary>
        public decimal NullEarning { get; set; } = 0.0M;

        #endregion
    }

    #endregion

    #region Properties

    /// <summary>
    /// Portfolio
    /// </summary>
    public PortfolioEntity Portfolio => _data.Portfolio;

    /// <summary>
    /// Instrument
    /// </summary>
    public InstrumentEntity Instrument => _data.Instrument;

    /// <summary>
    /// Buy price in instrament currency
    /// </summary>
    public decimal Price => _data.Price;

    /// <summary>
    /// Buy price in portfolio currency
    /// </summary>
    public decimal PricePortfolio => _data.PricePortfolio;

    public decimal Amount => _data.Amount;

    /// <summary>
    /// Break even price in instrument currency
    /// </summary>
    public decimal NullEarning => _data.NullEarning;

    #endregion

    #region OrderBy

    /// <summary>
    /// Position ordering methods
    /// </summary>
    public enum OrderBy
    {
        /// <summary>
        /// Ordering by the name of the related instrument, not by a field of the position itself.
        /// </summary>
        INSTRUMENT_NAME
    }

    #endregion

    #endregion

    #region PRIVATE INTERFACE

    #region Entity framework

    protected override EntitySaveMethod<PositionEntity, Data> SaveDelegate => (IEditableDataManager dm, PositionEntity e, Data d) => dm.SavePosition(e, d);

    protected override EntityDeleteMethod<PositionEntity> DeleteDelegate => (IEditableDataManager dm, PositionEntity e) => dm.DeletePosition(e);

    /// <summary>
    /// Protected so that instances come from Create or CreateNew.
    /// </summary>
    protected PositionEntity(EntityId id)
    : base(id)
    {
    }

    protected PositionEntity(PositionEntity entity)
    : base(entity)
    {
    }

    public static PositionEntity Create(EntityId id)
    {
        // Returns the shared instance for a stored id. NEW_ENTITY_ID always produces a new
        // uncached position.
        return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new PositionEntity(id));
    }

    public static PositionEntity CreateNew()
    {
        return new PositionEntity(NEW_ENTITY_ID);
    }

    #endregion
    #endregion
}
}
