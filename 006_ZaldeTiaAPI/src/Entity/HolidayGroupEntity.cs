using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Describes a group of national holidays and their weekend calendar. Holidays from one group can apply to multiple instruments, but there will only be one holiday group per instrument.
    /// </summary>
    public class HolidayGroupEntity : Entity<HolidayGroupEntity, HolidayGroupEntity.Data>
    {
        protected override EntitySaveMethod<HolidayGroupEntity, HolidayGroupEntity.Data> SaveDelegate { get => new((dm, e, d) => dm.SaveHolidayGroup(e, d)); }
        protected override EntityDeleteMethod<HolidayGroupEntity> DeleteDelegate { get => new((dm, e) => dm.DeleteHolidayGroup(e)); }
        public string Name { get => _data.Name; }
        public string Note { get => _data.Note; }

        /// <summary>
        /// Struct containing all data loadable or saveable by EditableDataManager level to or from persistent storage.
        /// </summary>
        public struct Data
        {
            /// <summary>
            /// Name and Note start empty, not null, so ToString and display code get a string.
            /// </summary>
            public Data(){
                Name = string.Empty;
                Note = string.Empty;
            }

            public string Name {get; set;}
            public string Note {get; set;}

        }

        public enum OrderBy {NAME}

        /// <summary>
        /// Class containing all possible filters that can be applied while loading entity from persistent storage.
        /// </summary>
        public sealed class Filters : Entity.Filters
        {
        }

        /// <summary>
        /// Groups are shown by name in lists.
        /// </summary>
        public override string ToString() => Name;

        protected HolidayGroupEntity(EntityId id) : base(id) { }
        protected HolidayGroupEntity(HolidayGroupEntity entity) : base(entity) { }

        /// <summary>
        /// Retrieves entity corresponding to the id if one is held in memory, generates new one if not.
        /// </summary>
        /// <param name="id">Id of the entity to return.</param>
        public static new HolidayGroupEntity Create(EntityId id) {
            // One shared instance per saved id, which lets every holiday and instrument that
            // references a group hold the same object; the new-entity id is never shared.
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new HolidayGroupEntity(id));
        }

        /// <summary>
        /// Creates new empty entity.
        /// </summary>
        public static new HolidayGroupEntity CreateNew() {
            // Each call gives a separate unsaved group, so placeholder groups created by different
            // holidays are different objects.
            return new HolidayGroupEntity(NEW_ENTITY_ID);
        }
    }
}
