using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Describes historic value of a single currency.
    /// </summary>
    public class CurrencyHistoryEntity : HistoryEntity<CurrencyHistoryEntity, CurrencyHistoryEntity.Data>
    {
        /// <summary>
        /// Routes save and delete of currency history to the storage layer's currency history
        /// methods.
        /// </summary>
        protected override EntitySaveMethod<CurrencyHistoryEntity, CurrencyHistoryEntity.Data> SaveDelegate { get => new((dm, e, d) => dm.SaveCurrencyHistory(e, d)); }
        protected override EntityDeleteMethod<CurrencyHistoryEntity> DeleteDelegate { get => new((dm, e) => dm.DeleteCurrencyHistory(e)); }
        public CurrencyEntity Currency { get => _data.Currency; }

        /// <summary>
        /// Struct containing all data loadable or saveable by EditableDataManager level to or from persistent storage.
        /// </summary>
#pragma warning disable CS8601 // Possible null reference assignment. Pri prirazeni null se zkontroluje lazy inicializace entity
        public struct Data : HistoryEntity<CurrencyHistoryEntity, CurrencyHistoryEntity.Data>.ICommonHistoryData
        {
            public Data()
            {
                // Null here makes the Currency getter create a placeholder on first read instead
                // of at construction.
                _currency = null;
                Date = default;
                Value = default;
                SourceType = HistorySource.MANUAL;
                // Manual entries carry source id 0, not the new-entity id, so a manual source
                // refers to no stored source.
                SourceId = 0L;
            }

            private CurrencyEntity _currency;
            /// <summary>
            /// Never returns null: an unset currency becomes a new unsaved currency kept in this
            /// struct copy, and a caller that reads from a copy does not change the original.
            /// </summary>
            public CurrencyEntity Currency { get => _currency ?? (_currency = CurrencyEntity.CreateNew()); set => _currency = value; }
            public DateTime Date { get; set; }
            public decimal Value { get ; set; }
            public HistorySource SourceType { get; set; }
            public EntityId SourceId { get; set; }
        };
#pragma warning restore CS8601

        /// <summary>
        /// Class containing all possible filters that can be applied while loading entity from persistent storage.
        /// </summary>
        public sealed class Filters : HistoryEntity<CurrencyHistoryEntity, CurrencyHistoryEntity.Data>.Filters
        {

            /// <summary>
            /// Only search history for entities of this currency.
            /// </summary>
            [AllowNull()]
            public EntityId? CurrencyId { get; set; } = null;
        }

        /// <summary>
        /// Only date ordering is offered, matching the inclusive date filters.
        /// </summary>
        public enum OrderBy {DATE}

        protected CurrencyHistoryEntity(EntityId id) : base(id) { }
        protected CurrencyHistoryEntity(CurrencyHistoryEntity entity) : base(entity) { }

        /// <summary>
        /// Retrieves entity corresponding to the id if one is held in memory, generates new one if not.
        /// </summary>
        /// <param name="id">Id of the entity to return.</param>
        public static new CurrencyHistoryEntity Create(EntityId id) {
            // Cached by id except for the new-entity id, which always gets a fresh object.
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new CurrencyHistoryEntity(id));
        }

        /// <summary>
        /// Creates new empty entity.
        /// </summary>
        public static new CurrencyHistoryEntity CreateNew() {
            return new CurrencyHistoryEntity(NEW_ENTITY_ID);
        }
    }
}
