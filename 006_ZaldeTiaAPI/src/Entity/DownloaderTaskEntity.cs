/*
 * Describes a scheduled download job that ties a plugin and its configuration string to one target
 * entity of a given type, with a resolution, run interval, priority and last run time. Like the
 * other entities it keeps its fields in a Data struct inside the generic base, shares saved
 * instances by id through Create, and sends saves and deletes to the data manager's downloader
 * task methods.
 */
using System;

namespace ZaldeTia.API.Entity
{
    public class DownloaderTaskEntity : Entity<DownloaderTaskEntity, DownloaderTaskEntity.Data>
    {
        new public sealed class Filters : Entity.Filters
        {
            /// <summary>
            /// Optional criteria beside the inherited Id; each stays null until set.
            /// </summary>
            public EntityId? EntityId { get; set; } = default;
            public EntityType? EntityType { get; set; } = default;
            public bool? Enabled { get; set; } = default;
            public Filters()
            {
            }
        }
        public struct Data
        {
            public string Name { get; set; } = string.Empty;
            public bool Enabled { get; set; } = false;
            public EntityType EntityType { get; set; } = EntityType.INSTRUMENT;
            /// <summary>
            /// A fresh task points at no saved entity: EntityId starts as NEW_ENTITY_ID (-1) and
            /// the type as INSTRUMENT.
            /// </summary>
            public EntityId EntityId { get; set; } = NEW_ENTITY_ID;
            public DownloadResolution Resolution { get; set; } = DownloadResolution.DAILY;
            public string PluginId { get; set; } = string.Empty;
            public string PluginConfig { get; set; } = "{}";
            /// <summary>
            /// Interval starts at one hour (1 h, 0 min, 0 s) and LastRun at DateTime.MinValue;
            /// Priority has no initializer and so starts at zero.
            /// </summary>
            public TimeSpan Interval { get; set; } = new TimeSpan( 1, 0, 0 );
            public DateTime LastRun { get; set; } = DateTime.MinValue;
            public int Priority { get; set; }

            public Data()
            {
            }
        }

        protected DownloaderTaskEntity(EntityId id) : base(id)
        {
        }
        protected DownloaderTaskEntity(DownloaderTaskEntity entity) : base(entity)
        {
        }

        protected override EntityDeleteMethod<DownloaderTaskEntity> DeleteDelegate => ( IEditableDataManager dm, DownloaderTaskEntity e ) => dm.DeleteDownloaderTask( e );
        protected override EntitySaveMethod<DownloaderTaskEntity, Data> SaveDelegate => ( IEditableDataManager dm, DownloaderTaskEntity e, Data d ) => dm.SaveDownloaderTask( e, d );

        public string Name => _data.Name;
        public bool Enabled => _data.Enabled;
        public EntityType EntityType => _data.EntityType;
        public EntityId EntityId => _data.EntityId;
        public DownloadResolution Resolution => _data.Resolution;
        public string PluginId => _data.PluginId;
        public string PluginConfig => _data.PluginConfig;
        public TimeSpan Interval => _data.Interval;
        public DateTime LastRun => _data.LastRun;
        public int Priority => _data.Priority;

        public static DownloaderTaskEntity Create( EntityId id )
        {
            return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd( id, () => new DownloaderTaskEntity( id ) );
        }
        public static DownloaderTaskEntity CreateNew()
        {
            return new DownloaderTaskEntity( NEW_ENTITY_ID );
        }

        public override string ToString() => Name;

        public enum OrderBy
        {
            NAME,
            NEXT_RUN
        }
    }
}
