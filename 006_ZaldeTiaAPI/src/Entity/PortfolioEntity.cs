using System;

namespace ZaldeTia.API.Entity
{
/// <summary>
/// Portfolio entity domain class
/// </summary>
public class PortfolioEntity : Entity<PortfolioEntity, PortfolioEntity.Data>
{
    #region PUBLIC INTERFACE

    #region Filters

    /// <summary>
    /// Portfolio entity filters
    /// </summary>
    public sealed class Filters : Entity.Filters
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Currency identifier
        /// </summary>
        public EntityId? CurrencyId { get; set; } = null;

        #endregion
    }

    #endregion

    #region Data

    /// <summary>
    /// Portfolio entity immutable data
    /// </summary>
    public struct Data
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Explicit so that new Data() applies the defaults; default(Data) leaves Name and Note
        /// null.
        /// </summary>
        public Data()
        {
        }

        /// <summary>
        /// Portfolio name
        /// </summary>
        public string Name { get; set; } = String.Empty;

        /// <summary>
        /// Note
        /// </summary>
        public string Note { get; set; } = String.Empty;

        #region Relational

        /// <summary>
        /// Currency
        /// </summary>
        public CurrencyEntity Currency { get => _currency ?? (_currency = CurrencyEntity.CreateNew()); set => _currency = value; }

        /// <summary>
        /// Null until first read; the Currency getter then stores a fresh unsaved CurrencyEntity in
        /// the struct it is called on, and a copy made earlier does not see it.
        /// </summary>
        private CurrencyEntity _currency = null;

        #endregion

        #endregion
    }

    #endregion

    #region Properties

    /// <summary>
    /// Currency
    /// </summary>
    public CurrencyEntity Currency => _data.Currency;

    /// <summary>
    /// Portfolio name
    /// </summary>
    public string Name => _data.Name;

    /// <summary>
    /// Note
    /// </summary>
    public string Note => _data.Note;

    #endregion

    #region OrderBy

    /// <summary>
    /// Portfolio ordering methods
    /// </summary>
    public enum OrderBy
    {
        NAME
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Portfolio name as string
    /// </summary>
    /// <returns>Portfolio name</returns>
    public override string ToString() => Name;

    #endregion

    #endregion

    #region PRIVATE INTERFACE

    #region Entity framework

    /// <summary>
    /// Saving goes through the data manager's SavePortfolio with the entity and the new data.
    /// </summary>
    protected override EntitySaveMethod<PortfolioEntity, Data> SaveDelegate => (IEditableDataManager dm, PortfolioEntity e, Data d) => dm.SavePortfolio(e, d);

    protected override EntityDeleteMethod<PortfolioEntity> DeleteDelegate => (IEditableDataManager dm, PortfolioEntity e) => dm.DeletePortfolio(e);

    /// <summary>
    /// Protected so that instances come from Create or CreateNew.
    /// </summary>
    protected PortfolioEntity(EntityId id)
    : base(id)
    {
    }

    protected PortfolioEntity(PortfolioEntity entity)
    : base(entity)
    {
    }

    public static PortfolioEntity Create(EntityId id)
    {
        // Returns the one shared instance for a stored id. NEW_ENTITY_ID bypasses the cache and
        // gives a separate object on each call.
        return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new PortfolioEntity(id));
    }

    public static PortfolioEntity CreateNew()
    {
        return new PortfolioEntity(NEW_ENTITY_ID);
    }

    #endregion
    #endregion
}
}
