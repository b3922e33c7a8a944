/*
 * Supplies the rows and cell text of a grid that lists the graphs returned by the data manager,
 * sorted in place by a DataGridFillerSorter over a private list. Rows are read under a read lock
 * behind a loading dialog and are sorted once loading ends. Add and Update re-sort and return the
 * row's new index, while Remove keeps the current order.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.DataGridFiller
{
    internal class GraphDataGridFiller : IEditableDataGridFiller<GraphEntity>, ISortableDataGridFiller
    {

        /// <summary>
        /// Indexes are 0 Name, 1 Type and 2 Interval, and all three columns are sortable.
        /// </summary>
        private static readonly IReadOnlyList<SortableColumn<GraphEntity>> s_columns;

        public IReadOnlyList<Column> Columns => s_columns;

        public int RowCount => this._entities.Count;

        private readonly DataGridFillerSorter<GraphEntity> _sorter;
        public IDataGridFillerSorter Sorter => this._sorter;

        public bool CanShowSubDataGrid { get; set; } = false;

        private static readonly SortableColumn<GraphEntity> COLUMN_NAME;
        private static readonly SortableColumn<GraphEntity> COLUMN_TYPE;
        private static readonly SortableColumn<GraphEntity> COLUMN_INTERVAL;

        private readonly List<GraphEntity> _entities = new List<GraphEntity>();

        static GraphDataGridFiller()
        {

            COLUMN_NAME = new SortableColumn<GraphEntity>()
            {
                Name = "Name",
                ValueGetter = e => e.Name,
                ValueComparator = (a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase)
            };
            // Type and Interval sort by their display names, so the order follows the shown text
            // rather than enum values.
            COLUMN_TYPE = new SortableColumn<GraphEntity>()
            {
                Name = "Type",
                ValueGetter = e => EnumUtils.GetDisplayName(e.Type),
                ValueComparator = (a, b) => string.Compare(EnumUtils.GetDisplayName(a.Type), EnumUtils.GetDisplayName(b.Type), StringComparison.CurrentCultureIgnoreCase)
            };
            COLUMN_INTERVAL = new SortableColumn<GraphEntity>()
            {
                Name = "Interval",
                ValueGetter = e => EnumUtils.GetDisplayName(e.Interval),
                ValueComparator = (a, b) => string.Compare(EnumUtils.GetDisplayName(a.Interval), EnumUtils.GetDisplayName(b.Interval), StringComparison.CurrentCultureIgnoreCase)
            };

            s_columns = new List<SortableColumn<GraphEntity>>() { COLUMN_NAME, COLUMN_TYPE, COLUMN_INTERVAL }.AsReadOnly();
        }
        public GraphDataGridFiller()
        {
            // Setting ColumnIndex to 0 makes Name both the sort column and its own fallback, so no
            // tie-breaker applies until another column is chosen.
            this._sorter = new DataGridFillerSorter<GraphEntity>(this._entities, s_columns)
            {
                ColumnIndex = 0,
                Order = EntityOrder.ASC
            };
        }

        /// <summary>
        /// An out-of-range row or cell index gives an empty string.
        /// </summary>
        public string GetCellValue(int row, int cell)
        {
            if (row < 0 || row >= this._entities.Count || cell < 0 || cell >= s_columns.Count)
            {
                return string.Empty;
            }

            GraphEntity entity = this._entities[row];
            return s_columns[cell].ValueGetter.Invoke(entity);
        }

        public GraphEntity? GetSourceEntity(int row)
        {
            return row < 0 || row >= this._entities.Count ? null : this._entities[row];
        }

        public async Task LoadAsync()
        {
            // Clears the list before the dialog opens, so RowCount is 0 while loading runs.
            this._entities.Clear();
            await UI.Dialog.LoadingDialog.ShowLoading(() => Utils.ExecuteInLock(LockType.READ, () =>
            {
                this._entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetGraphList());
            }), "Loading graphs");
            this._sorter.Sort();
        }

        public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
        {
            return Task.FromResult<IDataGridFiller?>(null);
        }

        public int Add(GraphEntity entity)
        {
            this._entities.Add(entity);
            this._sorter.Sort();
            return IndexOf(entity);
        }

        /// <summary>
        /// List.Remove ignores an entity that is not in the list, and the remaining rows keep their
        /// sorted order.
        /// </summary>
        public void Remove(GraphEntity entity)
        {
            this._entities.Remove(entity);
        }

        /// <summary>
        /// A missing entity is added. Otherwise the row is replaced, the list is re-sorted, and the
        /// row's new index is returned.
        /// </summary>
        public int Update(GraphEntity entity)
        {
            int index = IndexOf(entity);

            if (index == -1)
                return Add(entity);

            this._entities[index] = entity;


            this._sorter.Sort();
            return IndexOf(entity);
        }

        public int IndexOf(GraphEntity entity)
        {
            return this._entities.IndexOf(entity);
        }

    }
}
