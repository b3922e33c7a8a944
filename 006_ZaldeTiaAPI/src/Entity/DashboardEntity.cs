/*
 * Holds a named dashboard with a width, stored through the same generic entity base: Create shares
 * instances by saved id, and saves go to the data manager's dashboard save method.
 */
using System;

namespace ZaldeTia.API.Entity
{
    public class DashboardEntity : Entity<DashboardEntity, DashboardEntity.Data>
    {
        new public sealed class Filters : Entity.Filters
        {
            public Filters()
            {
            }
        }
        public struct Data
        {
            /// <summary>
            /// Through new Data() a new dashboard is named "Dashboard" with width 50 until edited.
            /// </summary>
            public string Name { get; set; } = "Dashboard";
            public int Width { get; set; } = 50;
            public Data()
            {
            }
        }
        protected DashboardEntity(EntityId id) : base(id)
        {
        }
        protected DashboardEntity(DashboardEntity entity) : base(entity)
        {
        }

        /// <summary>
        /// Delete skips this delegate for new dashboards, so only deleting a saved one reaches it
        /// and throws NotSupportedException.
        /// </summary>
        protected override EntityDeleteMethod<DashboardEntity> DeleteDelegate => ( IEditableDataManager dm, DashboardEntity e ) => { throw new NotSupportedException(); };

        protected override EntitySaveMethod<DashboardEntity, Data> SaveDelegate => ( IEditableDataManager dm, DashboardEntity e, Data d ) => dm.SaveDashboard( e, d );

        public string Name => _data.Name;
        public int Width => _data.Width;

        public static DashboardEntity Create( EntityId id )
        {
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd( id, () => new DashboardEntity( id ) );
        }
        public static DashboardEntity CreateNew()
        {
            return new DashboardEntity( NEW_ENTITY_ID );
        }

        public override string ToString() => Name;

        public enum OrderBy
        {
            NAME
        }
    }
}
