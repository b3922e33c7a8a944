/*
 * Defines the settings a table widget is built from and the abstract handler contract that each
 * table type fills. The settings default to the instrument list type with a new-entity id.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using System.Diagnostics.CodeAnalysis;

namespace ZaldeTia.UI.Widget.Table {
    internal class TableWidgetConfig {
        public string TypeId { get; set; } = TableWidgetType.INSTRUMENT_LIST.Id;
        /// <summary>
        /// With the new-entity default, a handler that needs a parent leaves the widget empty.
        /// </summary>
        public EntityId EntityId { get; set; } = Entity.NEW_ENTITY_ID;
    }

    internal abstract class TableWidgetHandler {
        public abstract bool HasParentEntity { get; }

        /// <summary>
        /// Returns null when no grid can be built, for example when the parent entity is missing.
        /// </summary>
        public abstract Task<IDataGridFiller?> GetDataGridFillerAsync();

        public abstract Task<Entity?> GetSelectedParentEntityAsync();

        public abstract Task<IEnumerable<Entity>> GetPossibleParentEntitiesAsync();

        public abstract Task<bool> UpdateData(DataChangedEventArgs e);

        public abstract void SetupContextMenuActions(IMultiLevelDataGridView multiLevelDataGridView);
    }
}
