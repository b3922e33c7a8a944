/*
 * Supplies the rows and cell text of a grid of downloader tasks that belong to one entity, given
 * by id and entity type. Rows live in a private list that a DataGridFillerSorter reorders in
 * place, so row indexes are positions after the latest sort. LoadAsync fills the list from the
 * data manager under a read lock behind a loading dialog. Add and Update re-sort and return the
 * row's new position, AddRange re-sorts, and removals keep the current order. Column definitions
 * are static and shared by every instance.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller
{
    internal class DownloaderTaskDataGridFiller : IRangeEditableDataGridFiller<DownloaderTaskEntity>
    {

        /// <summary>
        /// The order of this list sets both cell indexes and sorter indexes: 0 Name, 1 Enabled, 2
        /// Priority, 3 Resolution, 4 Interval, 5 Last run, 6 Plugin. It differs from the order in
        /// which the fields are declared below.
        /// </summary>
        private static readonly IReadOnlyList<SortableColumn<DownloaderTaskEntity>> s_columns;

        public IReadOnlyList<Column> Columns => s_columns;

        public int RowCount => this._entities.Count;

        private DataGridFillerSorter<DownloaderTaskEntity> _sorter;
        public IDataGridFillerSorter Sorter => this._sorter;

        private readonly EntityType _entityType;
        public bool CanShowSubDataGrid { get; set; } = false;

        private static readonly SortableColumn<DownloaderTaskEntity> COLUMN_NAME;
        private static readonly SortableColumn<DownloaderTaskEntity> COLUMN_ENABLED;
        private static readonly SortableColumn<DownloaderTaskEntity> COLUMN_PLUGIN;
        private static readonly SortableColumn<DownloaderTaskEntity> COLUMN_PRIORITY;
        private static readonly SortableColumn<DownloaderTaskEntity> COLUMN_RESOLUTION;
        private static readonly SortableColumn<DownloaderTaskEntity> COLUMN_INTERVAL;
        private static readonly SortableColumn<DownloaderTaskEntity> COLUMN_LAST_RUN;

        private readonly List<DownloaderTaskEntity> _entities = new List<DownloaderTaskEntity>();
        private readonly long _entityId = -1;

        static DownloaderTaskDataGridFiller()
        {

            COLUMN_NAME = new SortableColumn<DownloaderTaskEntity>()
            {
                Name = "Name",
                ValueGetter = e => e.Name,
                ValueComparator = (a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase)
            };
            // Disabled tasks sort before enabled ones. The comparator returns 1 when only a is
            // enabled, -1 when only b is, and 0 otherwise.
            COLUMN_ENABLED = new SortableColumn<DownloaderTaskEntity>()
            {
                Name = "Enabled",
                ValueGetter = e => e.Enabled ? "T" : "F",
                ValueComparator = (a, b) => a.Enabled != b.Enabled ? a.Enabled ? 1 : -1 : 0
            };
            // Both the cell text and the ordering use the plugin's display name, so tasks sort
            // alphabetically by the shown name, not by plugin id.
            COLUMN_PLUGIN = new SortableColumn<DownloaderTaskEntity>()
            {
                Name = "Plugin",
                ValueGetter = e => GetDownloaderPluginName(e.PluginId),
                ValueComparator = (a, b) => string.Compare(GetDownloaderPluginName(a.PluginId), GetDownloaderPluginName(b.PluginId), StringComparison.CurrentCultureIgnoreCase)
            };
            COLUMN_PRIORITY = new SortableColumn<DownloaderTaskEntity>()
            {
                Name = "Priority",
                TextAlignment = ColumnTextAlignment.Right,
                ValueGetter = e => e.Priority.ToString(),
                ValueComparator = (a, b) => a.Priority - b.Priority
            };
            // Sorts by the display name text, not by the enum's numeric value.
            COLUMN_RESOLUTION = new SortableColumn<DownloaderTaskEntity>()
            {
                Name = "Resolution",
                ValueGetter = e => EnumUtils.GetDisplayName(e.Resolution),
                ValueComparator = (a, b) => string.Compare(EnumUtils.GetDisplayName(a.Resolution), EnumUtils.GetDisplayName(b.Resolution), StringComparison.CurrentCultureIgnoreCase)
            };
            COLUMN_INTERVAL = new SortableColumn<DownloaderTaskEntity>()
            {
                Name = "Interval",
                ValueGetter = e => e.Interval.ToString(Utils.DownloaderTimespanFormat),
                ValueComparator = (a, b) => TimeSpan.Compare(a.Interval, b.Interval)
            };
            // A last-run time that converts to DateTime.MinValue in UTC is shown as Never. Other
            // times use the general short date and time pattern ("g"). Sorting compares the raw
            // DateTime values.
            COLUMN_LAST_RUN = new SortableColumn<DownloaderTaskEntity>()
            {
                Name = "Last run",
                ValueGetter = e => e.LastRun.ToUniversalTime() != DateTime.MinValue ? e.LastRun.ToString("g") : "Never",
                ValueComparator = (a, b) => DateTime.Compare(a.LastRun, b.LastRun)
            };

            s_columns = new List<SortableColumn<DownloaderTaskEntity>>() { COLUMN_NAME, COLUMN_ENABLED, COLUMN_PRIORITY, COLUMN_RESOLUTION, COLUMN_INTERVAL, COLUMN_LAST_RUN, COLUMN_PLUGIN }.AsReadOnly();
        }
        /// <summary>
        /// The initializer sets ColumnIndex to 0 (Name), which also makes Name the fallback. Order
        /// ASC equals the sorter's default, so it causes no extra sort.
        /// </summary>
        public DownloaderTaskDataGridFiller(long id, EntityType type)
        {
            this._entityId = id;
            this._entityType = type;

            this._sorter = new DataGridFillerSorter<DownloaderTaskEntity>(this._entities, s_columns)
            {
                ColumnIndex = 0,
                Order = EntityOrder.ASC
            };
        }

        /// <summary>
        /// An out-of-range row or cell index returns an empty string instead of throwing.
        /// </summary>
        public string GetCellValue(int row, int cell)
        {
            if (row < 0 || row >= this._entities.Count || cell < 0 || cell >= s_columns.Count)
            {
                return string.Empty;
            }

            DownloaderTaskEntity entity = this._entities[row];
            return s_columns[cell].ValueGetter.Invoke(entity);
        }

        public DownloaderTaskEntity? GetSourceEntity(int row)
        {
            return row < 0 || row >= this._entities.Count ? null : this._entities[row];
        }

        public async Task LoadAsync()
        {
            // Existing rows are cleared first, so calling this again reloads the table.
            await LoadingDialog.ShowLoading(() => Utils.ExecuteInLock(LockType.READ, () =>
            {
                this._entities.Clear();
                // The filter restricts the tasks to the id and entity type given to the
                // constructor.
                this._entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetDownloaderTaskList(new DownloaderTaskEntity.Filters() { EntityId = this._entityId, EntityType = this._entityType }));
            }), "Loading download tasks");
            // Sorts after the dialog has finished, outside the read lock.
            this._sorter.Sort();
        }

        public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
        {
            return Task.FromResult<IDataGridFiller?>(null);
        }

        /// <summary>
        /// Returns the row's position after sorting, not the end of the list.
        /// </summary>
        public int Add(DownloaderTaskEntity entity)
        {
            this._entities.Add(entity);
            this._sorter.Sort();
            return IndexOf(entity);
        }

        public void AddRange(IEnumerable<DownloaderTaskEntity> entities)
        {
            this._entities.AddRange(entities);
            this._sorter.Sort();
        }

        /// <summary>
        /// Removing a row leaves the others in sorted order, so no re-sort is needed. List.Remove
        /// ignores an entity that is not in the list.
        /// </summary>
        public void Remove(DownloaderTaskEntity entity)
        {
            this._entities.Remove(entity);
        }

        public void RemoveRange(IEnumerable<DownloaderTaskEntity> entities)
        {
            foreach(DownloaderTaskEntity entity in entities)
            {
                Remove(entity);
            }
        }

        /// <summary>
        /// An entity that is not found is added instead. A replaced row is re-sorted, because
        /// changed values can move it, and the returned index is its new position.
        /// </summary>
        public int Update(DownloaderTaskEntity entity)
        {
            int index = IndexOf(entity);

            if (index == -1)
                return Add(entity);

            this._entities[index] = entity;


            this._sorter.Sort();
            return IndexOf(entity);
        }

        public int IndexOf(DownloaderTaskEntity entity)
        {
            return this._entities.IndexOf(entity);
        }

        /// <summary>
        /// Falls back to the id followed by " (unknown)" when the plugin manager returns no
        /// downloader plugin for it.
        /// </summary>
        private static string GetDownloaderPluginName(string pluginId)
        {
            return PluginManager.Instance.GetPlugin(PluginType.DOWNLOADER, pluginId)?.Name ?? $"{pluginId} (unknown)";
        }

    }
}
