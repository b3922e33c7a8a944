/*
 * Represents a dashboard widget whose fields are held in a Data struct and read through properties
 * that forward to _data. Saving and deleting are handed to the editable data manager's SaveWidget
 * and DeleteWidget through the delegates the base class overrides ask for. Instances come from
 * Create, which looks up or adds an object for an existing id in s_entities, or from CreateNew for
 * an unsaved widget.
 */
namespace ZaldeTia.API.Entity
{
    public class WidgetEntity : Entity<WidgetEntity, WidgetEntity.Data>
    {
        protected override EntitySaveMethod<WidgetEntity, Data> SaveDelegate => 
            (dm, e, d) => dm.SaveWidget(e, d);
        protected override EntityDeleteMethod<WidgetEntity> DeleteDelegate => 
            (dm, e) => dm.DeleteWidget(e);

        public DashboardEntity Dashboard => _data.Dashboard;
        public string Title => _data.Title;
        public System.Drawing.Rectangle Rectangle => _data.Rectangle;
        public string TypeId => _data.TypeId;
        public string ConfigJson => _data.ConfigJson;

        public sealed class Filters : Entity.Filters
        {
            public EntityId? DashboardId { get; set; } = null;
        }

        public struct Data
        {
            private DashboardEntity? _dashboard = null;
            public DashboardEntity Dashboard
            {
                // Creates an unsaved dashboard on first read, so Dashboard never returns null,
                // even for a default Data.
                get => _dashboard ??= DashboardEntity.CreateNew();
                set => _dashboard = value;
            }
            public string? Title { get; set; } = "";
            public System.Drawing.Rectangle Rectangle { get; set; } = new System.Drawing.Rectangle(0, 0, 1, 1);
            public string? TypeId { get; set; } = "blank";
            public string? ConfigJson { get; set; } = "{}";

            public Data()
            {
            }
        }

        public enum OrderBy
        {
            TITLE
        }

        public override string ToString() => Title!;

        protected WidgetEntity(EntityId id) : base(id) { }
        protected WidgetEntity(WidgetEntity entity) : base(entity) { }

        public static WidgetEntity Create(EntityId id)
        {
            // The new-entity id skips s_entities, so each call with it yields a separate unsaved
            // widget.
            if (id == NEW_ENTITY_ID)
                return CreateNew();
            return s_entities.GetValueOrAdd(id, () => new WidgetEntity(id));
        }

        public static WidgetEntity CreateNew() => new WidgetEntity(NEW_ENTITY_ID);
    }
}
