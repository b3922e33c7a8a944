using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Describes a single national holiday.
    /// </summary>
    public class HolidayEntity : Entity<HolidayEntity, HolidayEntity.Data>
    {
        /// <summary>
        /// Routes save and delete of holidays to the storage layer's holiday methods.
        /// </summary>
        protected override EntitySaveMethod<HolidayEntity, HolidayEntity.Data> SaveDelegate { get => new((dm, e, d) => dm.SaveHoliday(e, d)); }
        protected override EntityDeleteMethod<HolidayEntity> DeleteDelegate { get => new((dm, e) => dm.DeleteHoliday(e)); }
        public string Name { get => _data.Name; }
        public DateTime Date { get => _data.Date; }
        public HolidayGroupEntity Group { get => _data.Group; }

        /// <summary>
        /// Struct containing all data loadable or saveable by EditableDataManager level to or from persistent storage.
        /// </summary>
#pragma warning disable CS8601 // Possible null reference assignment. Pri prirazeni null se zkontroluje lazy inicializace entity
        public struct Data
        { 
            public Data()
            {
                // Null here so that a group is created only when Group is first read.
                _group = null;
                Name = string.Empty;
                // The default date is DateTime.MinValue until one is set.
                Date = default;
            }

            private HolidayGroupEntity _group;
            /// <summary>
            /// Reading Group on unset data attaches a new unsaved group to this copy; check the
            /// group's id before saving to tell a real group from this placeholder.
            /// </summary>
            public HolidayGroupEntity Group { get => _group ?? (_group = HolidayGroupEntity.CreateNew()); set => _group = value; }
            public string Name { get; set; }
            public DateTime Date { get; set; }
        }
#pragma warning restore CS8601

        /// <summary>
        /// Holidays can be sorted by name or by date.
        /// </summary>
        public enum OrderBy {NAME, DATE}

        /// <summary>
        /// Class containing all possible filters that can be applied while loading entity from persistent storage.
        /// </summary>
        public sealed class Filters : Entity.Filters
        {
            /// <summary>
            /// Only search for holidays from a particular holiday group.
            /// </summary>
            [AllowNull()]
            public EntityId? HolidayGroupId { get; set; } = null;
        }

        public override string ToString() => Name;

        protected HolidayEntity(EntityId id) : base(id) { }
        protected HolidayEntity(HolidayEntity entity) : base(entity) { }

        /// <summary>
        /// Retrieves entity corresponding to the id if one is held in memory, generates new one if not.
        /// </summary>
        /// <param name="id">Id of the entity to return.</param>
        public static new HolidayEntity Create(EntityId id) {
            // Shared per id, except the new-entity id, which always gives a new holiday.
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new HolidayEntity(id));
        }

        /// <summary>
        /// Creates new empty entity.
        /// </summary>
        public static new HolidayEntity CreateNew() {
            return new HolidayEntity(NEW_ENTITY_ID);
        }
    }
}
