using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Describes historic value of a single instrument.
    /// </summary>
    public class InstrumentHistoryEntity : HistoryEntity<InstrumentHistoryEntity, InstrumentHistoryEntity.Data>
    {
        /// <summary>
        /// Routes save and delete of instrument history to the storage layer's instrument history
        /// methods.
        /// </summary>
        protected override EntitySaveMethod<InstrumentHistoryEntity, InstrumentHistoryEntity.Data> SaveDelegate { get => new((dm, e, d) => dm.SaveInstrumentHistory(e, d)); }
        protected override EntityDeleteMethod<InstrumentHistoryEntity> DeleteDelegate { get => new((dm, e) => dm.DeleteInstrumentHistory(e)); }
        public InstrumentEntity Instrument { get => _data.Instrument; }

        /// <summary>
        /// Struct containing all data loadable or saveable by EditableDataManager level to or from persistent storage.
        /// </summary>
#pragma warning disable CS8601 // Possible null reference assignment. Pri prirazeni null se zkontroluje lazy inicializace entity
        public struct Data : HistoryEntity<InstrumentHistoryEntity, InstrumentHistoryEntity.Data>.ICommonHistoryData
        {
            public Data()
            {
                // Null here makes the Instrument getter create a placeholder on first read instead
                // of at construction.
                _instrument = null;
                Date = default;
                Value = default;
                SourceType = HistorySource.MANUAL;
                // Manual entries carry source id 0 rather than the new-entity id.
                SourceId = 0L;
            }

            private InstrumentEntity _instrument;
            /// <summary>
            /// Never returns null: an unset instrument becomes a new unsaved instrument stored in
            /// this struct copy only, so reads through a copy leave the original unchanged.
            /// </summary>
            public InstrumentEntity Instrument { get => _instrument ?? (_instrument = InstrumentEntity.CreateNew()); set => _instrument = value; }
            public DateTime Date { get; set; }
            public decimal Value { get ; set; }
            public HistorySource SourceType { get; set; }
            public EntityId SourceId { get; set; }
        };
#pragma warning restore CS8601

        /// <summary>
        /// Class containing all possible filters that can be applied while loading entity from persistent storage.
        /// </summary>
        public sealed class Filters : HistoryEntity<InstrumentHistoryEntity, InstrumentHistoryEntity.Data>.Filters
        {

            /// <summary>
            /// Only search history for entities of this instrument.
            /// </summary>
            [AllowNull()]
            public EntityId? InstrumentId { get; set; } = null;
        }

        /// <summary>
        /// Records are ordered by date only.
        /// </summary>
        public enum OrderBy {DATE}

        protected InstrumentHistoryEntity(EntityId id) : base(id) { }
        protected InstrumentHistoryEntity(InstrumentHistoryEntity entity) : base(entity) { }

        /// <summary>
        /// Retrieves entity corresponding to the id if one is held in memory, generates new one if not.
        /// </summary>
        /// <param name="id">Id of the entity to return.</param>
        public static new InstrumentHistoryEntity Create(EntityId id) {
            // A non-new id always resolves to the same shared object, so edits through one
            // reference are seen by all holders of that id.
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new InstrumentHistoryEntity(id));
        }

        /// <summary>
        /// Creates new empty entity.
        /// </summary>
        public static new InstrumentHistoryEntity CreateNew() {
            return new InstrumentHistoryEntity(NEW_ENTITY_ID);
        }
    }
}
