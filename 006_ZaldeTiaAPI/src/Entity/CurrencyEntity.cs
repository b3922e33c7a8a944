/*
 * Describes a currency record whose fields live in a Data struct held by the generic entity base.
 * Read-only properties expose that struct, Create hands out one shared instance per saved id, and
 * saves and deletes go to the currency methods of an editable data manager.
 */
using System;

namespace ZaldeTia.API.Entity
{
    public class CurrencyEntity : Entity<CurrencyEntity, CurrencyEntity.Data>
    {
        new public sealed class Filters : Entity.Filters
        {
            public EntityId? HolidayGroupId { get; set; } = default;
            public Filters()
            {
            }
        }
        /// <summary>
        /// The explicit constructor lets the property initializers run when the base builds it with
        /// new Data(), so Name and ShortName start as empty strings, not null.
        /// </summary>
        public struct Data
        {
            public HolidayGroupEntity HolidayGroup { get; set; } = default;
            public string Name { get; set; } = string.Empty;
            public string ShortName { get; set; } = string.Empty;
            public decimal Value { get; set; } = default;
            public DaysSelector? WorkingDays { get; set; } = default;
            public DateTime? OpenTime { get; set; } = default;
            public DateTime? CloseTime { get; set; } = default;
            public Data()
            {
            }
        }
        protected CurrencyEntity(EntityId id) : base(id)
        {
        }
        protected CurrencyEntity(CurrencyEntity entity) : base(entity)
        {
        }
        protected override EntityDeleteMethod<CurrencyEntity> DeleteDelegate => ( IEditableDataManager dm, CurrencyEntity e ) => dm.DeleteCurrency( e );
        protected override EntitySaveMethod<CurrencyEntity, Data> SaveDelegate => ( IEditableDataManager dm, CurrencyEntity e, Data d ) => dm.SaveCurrency( e, d );

        public string Name => _data.Name;
        public string ShortName => _data.ShortName;
        public decimal Value => _data.Value;
        public DaysSelector? WorkingDays => _data.WorkingDays;
        public DateTime? OpenTime => _data.OpenTime;
        public DateTime? CloseTime => _data.CloseTime;

        public HolidayGroupEntity HolidayGroup => _data.HolidayGroup;

        public static CurrencyEntity Create( EntityId id )
        {
            // A NEW_ENTITY_ID request gets a fresh unsaved instance; any other id goes through
            // GetValueOrAdd on s_entities, which holds only currencies because the static
            // dictionary lives in the generic base.
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd( id, () => new CurrencyEntity( id ) );
        }
        public static CurrencyEntity CreateNew()
        {
            return new CurrencyEntity( NEW_ENTITY_ID );
        }

        public override string ToString() => ShortName;
        public enum OrderBy
        {
            NAME,
            SHORT_NAME
        }
    }
}
