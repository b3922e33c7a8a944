using System;

namespace ZaldeTia.API.Entity
{
/// <summary>
/// Transaction entity domain class
/// </summary>
public class TransactionEntity : Entity<TransactionEntity, TransactionEntity.Data>
{
    #region PUBLIC INTERFACE

    #region Filters

    /// <summary>
    /// Transaction entity filters
    /// </summary>
    public sealed class Filters : Entity.Filters
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Position identifier
        /// </summary>
        public EntityId? PositionId { get; set; } = null;

        /// <summary>
        /// Transaction date less than or equal to
        /// </summary>
        public DateTime? DateLowerThanOrEqualTo { get; set; } = null;

        /// <summary>
        /// Transaction date is greater than or equal to
        /// </summary>
        public DateTime? DateGreaterThanOrEqualTo { get; set; } = null;

        #endregion
    }

    #endregion

    #region Data

    /// <summary>
    /// Transaction entity immutable data
    /// </summary>
    public struct Data
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Explicit so that new Data() applies the defaults; default(Data) leaves Note null.
        /// </summary>
        public Data()
        {
        }

        /// <summary>
        /// Position
        /// </summary>
        public PositionEntity Position { get => _position ?? (_position = PositionEntity.CreateNew()); set => _position = value; }

        /// <summary>
        /// Null until first read; the getter then stores a fresh unsaved PositionEntity in this
        /// struct copy.
        /// </summary>
        private PositionEntity _position = null;

        /// <summary>
        /// Buy price in position instrament currency
        /// </summary>
        public decimal Price { get; set; } = 0.0M;

        /// <summary>
        /// Buy price in position portfolio currency
        /// </summary>
        public decimal PricePortfolio { get; set; } = 0.0M;

        /// <summary>
        /// Amount traded in this transaction, defaulting to zero.
        /// </summary>
        public decimal Amount { get; set; } = 0.0M;

        /// <summary>
        /// Defaults to DateTime.MinValue, so a transaction without a set date sorts before every
        /// real date under OrderBy.DATE.
        /// </summary>
        public DateTime Date { get; set; } = default;

        /// <summary>
        /// Free-text note, empty by default.
        /// </summary>
        public string Note { get; set; } = String.Empty;

        #endregion
    }

    #endregion

    #region Properties

    /// <summary>
    /// Position
    /// </summary>
    public PositionEntity Position => _data.Position;

    /// <summary>
    /// Buy price in position instrament currency
    /// </summary>
    public decimal Price => _data.Price;

    /// <summary>
    /// Buy price in position portfolio currency
    /// </summary>
    public decimal PricePortfolio => _data.PricePortfolio;

    public decimal Amount => _data.Amount;

    public DateTime Date => _data.Date;

    public string Note => _data.Note;

    #endregion

    #region OrderBy

    /// <summary>
    /// Transaction ordering methods
    /// </summary>
    public enum OrderBy
    {
        DATE
    }

    #endregion

    #endregion

    #region PRIVATE INTERFACE

    #region Entity framework

    protected override EntitySaveMethod<TransactionEntity, Data> SaveDelegate => (IEditableDataManager dm, TransactionEntity e, Data d) => dm.SaveTransaction(e, d);

    /// <summary>
    /// Deleting goes through the data manager's DeleteTransaction.
    /// </summary>
    protected override EntityDeleteMethod<TransactionEntity> DeleteDelegate => (IEditableDataManager dm, TransactionEntity e) => dm.DeleteTransaction(e);

    /// <summary>
    /// Protected so that instances come from Create or CreateNew.
    /// </summary>
    protected TransactionEntity(EntityId id)
    : base(id)
    {
    }

    protected TransactionEntity(TransactionEntity entity)
    : base(entity)
    {
    }

    public static TransactionEntity Create(EntityId id)
    {
        // Returns the shared instance for a stored id. NEW_ENTITY_ID bypasses the cache and gives
        // a separate object on each call.
        return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new TransactionEntity(id));
    }

    public static TransactionEntity CreateNew()
    {
        return new TransactionEntity(NEW_ENTITY_ID);
    }

    #endregion
    #endregion
}
}
