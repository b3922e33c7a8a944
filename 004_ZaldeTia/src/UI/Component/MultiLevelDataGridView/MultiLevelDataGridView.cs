using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.API.Entity;

namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{
    /// <summary>
    /// Represents arguments for multi-level <see cref="DataGridView"/> row events.
    /// </summary>
    public class MultiLevelDataGridViewRowEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets a row item.
        /// </summary>
        public object Item { get; }

        /// <summary>
        /// Gets a row index.
        /// </summary>
        public int RowIndex { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="MultiLevelDataGridViewRowEventArgs"/> class.
        /// </summary>
        /// <param name="item">Row item.</param>
        /// <param name="rowIndex">Row index.</param>
        public MultiLevelDataGridViewRowEventArgs(object item, int rowIndex)
        {
            Item = item;
            RowIndex = rowIndex;
        }
    }

    /// <summary>
    /// Represents arguments for multi-level DataGridView events with multiple rows.
    /// </summary>
    public class MultiLevelDataGridViewMultipleRowEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets the collection of row indices related to an event.
        /// </summary>
        public IList<int> Indices { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="MultiLevelDataGridViewMultipleRowEventArgs"/> class.
        /// </summary>
        /// <param name="indices">The collection of row indices.</param>
        public MultiLevelDataGridViewMultipleRowEventArgs(IList<int> indices)
        {
            Indices = indices;
        }
    }

    /// <summary>
    /// Represents arguments for nested DataGridView events.
    /// </summary>
    public class SubGridEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets a nested DataGridView.
        /// </summary>
        public IMultiLevelDataGridView SubGridView { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="SubGridEventArgs"/> class.
        /// </summary>
        /// <param name="subGridView">Nested DataGridView.</param>
        public SubGridEventArgs(IMultiLevelDataGridView subGridView)
        {
            SubGridView = subGridView;
        }
    }

    /// <summary>
    /// Represents a view of rows and columns as a data grid with cell that is able to expand (show a nested grid within cell).
    /// </summary>
    public partial class MultiLevelDataGridView : UserControl, IMultiLevelDataGridView
    {
        /// <summary>
        /// Row that hosts a nested DataGridView.
        /// </summary>
        private class SubGridRow : DataGridViewRow
        {
            /// <summary>
            /// Gets a nested DataGridView.
            /// </summary>
            public MultiLevelDataGridView NestedDataGrid => _nestedDataGrid ?? throw new InvalidOperationException("Row is not properly initalized");

            /// <summary>
            /// Null only when built by the parameterless constructor; reading NestedDataGrid then
            /// throws.
            /// </summary>
            private MultiLevelDataGridView _nestedDataGrid = null;

            /// <summary>
            /// Initializes a new instance of the <see cref="SubGridRow"/> class.
            /// </summary>
            public SubGridRow() { }


            /// <summary>
            /// Initializes a new instance of the <see cref="SubGridRow"/> class.
            /// </summary>
            /// <param name="nestedDataGrid">Nested DataGridView.</param>
            public SubGridRow(MultiLevelDataGridView nestedDataGrid)
            {
                _nestedDataGrid = nestedDataGrid;
            }

            /// <summary>
            /// Clone
            /// </summary>
            /// <returns></returns>
            public override object Clone()
            {
                // The clone shares the same nested grid, so the copy the grid stores on insert
                // still points at the nested view created for it.
                SubGridRow result = (SubGridRow)base.Clone();
                result._nestedDataGrid = _nestedDataGrid;
                return result;
            }
        }

        /// <summary>
        /// Helper class to store selection and restore it after the rows are refreshed
        /// </summary>
        private class SelectionSnapshot : ISelectionSnapshot
        {
            /// <summary>
            /// Selections
            /// </summary>
            public List<object> Selected { get; set; } = new List<object>();

            /// <summary>
            /// Selections in subgrids
            /// </summary>
            public List<KeyValuePair<object, List<System.Object>>> Subgrids { get; } = new List<KeyValuePair<object, List<System.Object>>>();
        }

        private IDataGridFiller _dataGridFiller;
        private readonly List<MultiLevelDataGridView> _subGrids = new List<MultiLevelDataGridView>();
        private readonly ReadOnlyColumnList _columns;
        private MultiLevelDataGridView.SubGridRow _parentRow = null;

        /// <summary>
        /// Gets all activated nested DataGridViews.
        /// </summary>
        [Browsable(false)]
        public IReadOnlyList<IMultiLevelDataGridView> SubGrids => _subGrids.AsReadOnly();


        /// <summary>
        /// Gets and sets DataGridFiller.
        /// </summary>
        [Browsable(false)]
        public IDataGridFiller DataGridFiller
        {
            get => _dataGridFiller;
            set
            {
                _dataGridFiller = value;

                // Rows are cleared before columns and sub-grids are destroyed, so no hosted nested
                // view outlives its row.
                dataGridView.Rows.Clear();
                dataGridView.Columns.Clear();
                DestroySubGrids();

                if (_dataGridFiller != null)
                {
                    CreateColumns();
                    UpdateColumnsWidth();
                    // The grid runs in virtual mode, so only the row count is set here; cell text
                    // is pulled later through CellValueNeeded.
                    dataGridView.RowCount = _dataGridFiller.RowCount;
                    // An empty assignment clears any selection the new row count would otherwise
                    // leave behind.
                    SelectedIndices = Array.Empty<int>();
                }

                // Runs even when the filler is null, which leaves every remaining column without a
                // glyph.
                RefreshSortingGlyph();
            }
        }

        /// <summary>
        /// Gets a preferred height for specified <see cref="IDataGridFiller"/> state.
        /// </summary>
        [Browsable(false)]
        private int PreferredHeight => dataGridView.PreferredSize.Height;

        /// <summary>
        /// Gets or sets a value indicating whether multiple rows may be selected.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        public bool MultiSelect
        {
            get => dataGridView.MultiSelect;
            set => dataGridView.MultiSelect = value;
        }

        /// <summary>
        /// Gets or sets select row indices.
        /// </summary>
        [Browsable(false)]
        public IList<int> SelectedIndices
        {
            get
            {
                var selected = new List<int>();
                
                foreach (DataGridViewRow row in dataGridView.SelectedRows)
                {
                    // Rows that host a nested grid map to -1 and are left out, so the list holds
                    // only item indices.
                    var index = RowIndexToDataRowIndex(row.Index);
                    if (index != -1)
                        selected.Add(index);
                }

                return selected;
            }
            set
            {
                dataGridView.ClearSelection();

                bool firstSelected = true;
                // Indices are sorted so the lowest selected row becomes the first displayed row.
                foreach (var index in value.OrderBy(i => i))
                {
                    var realIndex = DataRowIndexToRowIndex(index);
                    // Indices outside the current rows are skipped without error.
                    if (realIndex >= 0 && realIndex < dataGridView.RowCount)
                    {
                        dataGridView.Rows[realIndex].Selected = true;
                        if (firstSelected)
                        {
                            dataGridView.FirstDisplayedScrollingRowIndex = realIndex;
                            firstSelected = false;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Gets define whether user can add, remove and/or sort columns.
        /// </summary>
        [Browsable(false)]
        public ReadOnlyColumnList Columns => _columns;

        /// <summary>
        /// TableConfig
        /// </summary>
        [Browsable(false)]
        public TableConfig Config
        {
            get => config;
            set
            {
                config = value;
                // Widths are reapplied at once, so a config set after the filler still takes
                // effect.
                UpdateColumnsWidth();
            }
        }

        /// <summary>
        /// Occurs on double click on row.
        /// </summary>
        [Browsable(true)]
        public event EventHandler<MultiLevelDataGridViewRowEventArgs> RowDoubleClick;

        /// <summary>
        /// Occurs when row selection changed.
        /// </summary>
        [Browsable(true)]
        public event EventHandler<MultiLevelDataGridViewMultipleRowEventArgs> SelectionChanged;

        /// <summary>
        /// Occurs when <see cref="SubGrids"/> edited.
        /// </summary>
        [Browsable(true)]
        public event EventHandler<SubGridEventArgs> SubGridCreated;

        /// <summary>
        /// Occur when a column dimension is changed interactively by the user.
        /// </summary>
        [Browsable(true)]
        public event EventHandler<DataGridViewColumnEventArgs> ColumnWidthChanged;

        private TableConfig config = new TableConfig();
        private readonly MultiLevelDataGridViewContextMenu _contextMenu = new MultiLevelDataGridViewContextMenu();

        /// <summary>
        /// Represents a context menu.
        /// </summary>
        public IList<IRowContextMenuAction> RowContextMenuActions => _contextMenu.Actions;


        /// <summary>
        /// Initializes a new instance of the <see cref="MultiLevelDataGridView"/> class.
        /// </summary>
        public MultiLevelDataGridView()
        {
            InitializeComponent();

            _columns = new ReadOnlyColumnList(dataGridView.Columns);

            MultiSelect = false;
        }

        /// <summary>
        /// Makes snapshot of current selection.
        /// </summary>
        /// <returns>Snapshot of current selection.</returns>
        public ISelectionSnapshot MakeSelectionSnapshot()
        {
            var snapshot = new SelectionSnapshot();

            // Selection is stored as source entities, not indices, because a refresh or re-sort
            // can move every item to a new index.
            foreach (var index in SelectedIndices)
            {
                var item = _dataGridFiller?.GetSourceEntity(index);
                if (item != null)
                    snapshot.Selected.Add(item);
            }

            foreach (var subGrid in _subGrids)
            {
                if (subGrid._parentRow == null)
                    continue;

                // The host row sits directly below its owner, so the owner is found one row above
                // it.
                var ownerIndex = RowIndexToDataRowIndex(subGrid._parentRow.Index - 1);
                var owner = _dataGridFiller?.GetSourceEntity(ownerIndex);

                if (owner == null)
                    continue;

                var selectedSubRows = new List<object>();

                var subGridFiller = subGrid.DataGridFiller;
                foreach (var index in subGrid.SelectedIndices)
                {
                    var item = subGridFiller?.GetSourceEntity(index);
                    if (item != null)
                        selectedSubRows.Add(item);
                }

                // Only one nesting level is recorded; selections inside deeper grids are not
                // stored.
                snapshot.Subgrids.Add(new KeyValuePair<object, List<System.Object>>(owner, selectedSubRows));
            }

            return snapshot;
        }

        /// <summary>
        /// Restores selection that was saved with <see cref="MakeSelectionSnapshot"/>.
        /// </summary>
        /// <param name="selectionSnapshot">Selection snapshot.</param>
        public async Task RestoreSelectionFromSnapshotAsync(ISelectionSnapshot selectionSnapshot)
        {
            //perform null check of snapshot and filler
            if (!(selectionSnapshot is SelectionSnapshot snapshot) || _dataGridFiller == null)
                return;

            // Items no longer found by the filler are dropped, so the selection holds only what is
            // still present.
            SelectedIndices = ItemsToIndices(snapshot.Selected, _dataGridFiller);

            foreach (var subgridSelection in snapshot.Subgrids)
            {
                //Get index of subgrid
                var index = _dataGridFiller.IndexOf(subgridSelection.Key);

                //Show subgrid
                var subgrid = await ToggleSubGridAsync(index);

                //If showed, then do selection
                if (subgrid != null && subgrid.DataGridFiller != null)
                {
                    var subgridFiller = subgrid.DataGridFiller;
                    subgrid.SelectedIndices = ItemsToIndices(subgridSelection.Value, subgridFiller);
                }
            }
        }

        private static IList<int> ItemsToIndices(IEnumerable<object> items, IDataGridFiller dataGridFiller)
        {
            List<int> result = new List<int>();

            foreach (var item in items)
            {
                var index = dataGridFiller.IndexOf(item);
                if (index != -1)
                    result.Add(index);
            }
            return result;
        }

        /// <summary>
        /// Refresh content of grid from DataGridFiller
        /// </summary>
        public void RefreshData()
        {
            // Sub-grids go first because their host rows are removed by the next clear and their
            // positions would no longer match.
            DestroySubGrids();

            dataGridView.Rows.Clear();
            dataGridView.RowCount = _dataGridFiller?.RowCount ?? 0;
            RefreshSortingGlyph();
        }

        /// <summary>
        /// Refresh content of grid from DataGridFiller and select item
        /// </summary>
        public async Task RefreshDataAsync(ISelectionSnapshot selectionSnapshot)
        {
            RefreshData();

            if (selectionSnapshot != null)
                await RestoreSelectionFromSnapshotAsync(selectionSnapshot);
        }

        private void CreateColumns()
        {
            if (_dataGridFiller == null) return;

            foreach (var column in _dataGridFiller.Columns)
            {
                DataGridViewTextBoxColumn dataGridViewColumn = new DataGridViewTextBoxColumn { HeaderText = column.Name };
                dataGridViewColumn.DefaultCellStyle.Alignment = ConvertColumnAlignmentToDataGridView(column.TextAlignment);

                dataGridView.Columns.Add(dataGridViewColumn);
            }
        }

        private void UpdateColumnsWidth()
        {
            // Missing widths are padded with zeros, and a zero width means the column keeps its
            // current width. Example: 2 saved widths with 4 columns adds two zeros.
            int diff = Config.ColumnWidths.Count - (_dataGridFiller?.Columns.Count ?? 0);
            if (diff < 0)
                Config.ColumnWidths.AddRange(new int[_dataGridFiller.Columns.Count - Config.ColumnWidths.Count]);

            for (int i = 0; i < dataGridView.ColumnCount; i++)
            {
                var column = dataGridView.Columns[i];
                var potentialWidth = Config.ColumnWidths[i];
                // Skipping equal widths avoids raising ColumnWidthChanged, which would write the
                // same value back into Config.
                if (!(potentialWidth == column.Width || potentialWidth == 0))
                    column.Width = potentialWidth;
            }
        }

        private void dataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            int dataIndex = RowIndexToDataRowIndex(e.RowIndex);
            // With a null filler the comparison with a null RowCount is false, so GetCellValue is
            // reached through ?. and yields "".
            if (dataIndex == -1 || dataIndex >= _dataGridFiller?.RowCount)
                e.Value = "";
            else
                e.Value = _dataGridFiller?.GetCellValue(dataIndex, e.ColumnIndex) ?? "";
        }

        private async void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == -1)
                return;

            if (e.Button == MouseButtons.Left)
            {
                // A left click on any cell toggles the row's nested grid; a click on a nested host
                // row is ignored inside ToggleSubGridInternal.
                await ToggleSubGridInternal(e.RowIndex);
            }
            else if (e.Button == MouseButtons.Right && Type.GetType("Mono.Runtime") != null)
            {
                // Mono never raises RowContextMenuStripNeeded, so the row's menu is asked for and
                // shown here.
                var args = new DataGridViewRowContextMenuStripNeededEventArgs(e.RowIndex);
                dataGridView_RowContextMenuStripNeeded(dataGridView, args);
                args.ContextMenuStrip?.Show(Cursor.Position);
            }
        }

        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            var itemIndex = RowIndexToDataRowIndex(e.RowIndex);
            
            // Only selected item rows raise the event; double-clicks on nested host rows give -1
            // and are ignored.
            if (itemIndex != -1 && dataGridView.Rows[e.RowIndex].Selected)
            {
                RowDoubleClick?.Invoke(
                    this,
                    new MultiLevelDataGridViewRowEventArgs(
                        _dataGridFiller.GetSourceEntity(itemIndex), 
                        itemIndex));
            }
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            SelectionChanged?.Invoke(this, new MultiLevelDataGridViewMultipleRowEventArgs(SelectedIndices));
        }

        private void dataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            UpdateNestedGridsPositionAndSize();
        }

        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Config is updated before handlers run, so listeners saving Config see the new width.
            Config.ColumnWidths[e.Column.Index] = e.Column.Width;
            UpdateNestedGridsPositionAndSize();
            ColumnWidthChanged?.Invoke(this, e);
        }

        private void dataGridView_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            UpdateNestedGridsPositionAndSize();
        }

        private void dataGridView_ColumnHeadersHeightChanged(object sender, EventArgs e)
        {
            UpdateNestedGridsPositionAndSize();
        }

        /// <summary>
        /// Gets currently shown nested DataGridView by item (parent row).
        /// </summary>
        /// <param name="index">Item index.</param>
        /// <returns></returns>
        public IMultiLevelDataGridView GetSubGridByIndex(int index)
        {
            // The nested grid sits in the row directly after the item row. Example: item 2 with no
            // open grids above it maps to row 2, so its sub-grid is row 3.
            var realIndex = DataRowIndexToRowIndex(index) + 1;

            if (realIndex >= 0
                && realIndex < dataGridView.RowCount
                && dataGridView.Rows[realIndex] is SubGridRow row)
                return row.NestedDataGrid;

            return null;
        }

        /// <summary>
        /// Shows or hides nested <see cref="DataGridView"/> (<see cref="SubGrids"/>) of the item row.
        /// </summary>
        /// <param name="index">Item index, which nested rows</param>
        /// <returns>Nested <see cref="DataGridView"/> if shown; otherwise, null.</returns>
        public async Task<IMultiLevelDataGridView> ToggleSubGridAsync(int index)
        {
            return await ToggleSubGridInternal(DataRowIndexToRowIndex(index));
        }

        private async Task<MultiLevelDataGridView> ToggleSubGridInternal(int index)
        {
            if (index < 0 || index >= dataGridView.RowCount)
                return null;

            // A host row cannot itself be toggled.
            if (dataGridView.Rows[index] is SubGridRow)
                return null;

            // If the next row already hosts a grid, this call closes it; otherwise it opens a new
            // one.
            SubGridRow nextRow = dataGridView.Rows.Count > index + 1 ? dataGridView.Rows[index + 1] as SubGridRow : null;
            if (nextRow != null)
            {
                // The nested view is disposed and removed from both the controls and _subGrids
                // before its row goes, so index mapping never sees a stale parent row.
                nextRow.NestedDataGrid.Dispose();
                dataGridView.Controls.Remove(nextRow.NestedDataGrid);
                _subGrids.Remove(nextRow.NestedDataGrid);
                dataGridView.Rows.Remove(nextRow);
                UpdateNestedGridsPositionAndSize();
                return null;
            }

            if (!_dataGridFiller.CanShowSubDataGrid)
                return null;

            //setup data grid
            var nestedView = new MultiLevelDataGridView();
            var row = new SubGridRow(nestedView);
            dataGridView.Rows.Insert(index + 1, row);
            // The row is read back because Insert may store a clone; _parentRow must be the
            // instance that lives in the grid.
            row = (SubGridRow)dataGridView.Rows[index + 1];
            nestedView._parentRow = row;

            //show it
            dataGridView.Controls.Add(nestedView);
            _subGrids.Add(nestedView);

            //setup item source for nested data grid
            var subfiller = await _dataGridFiller.GetSubDataGridFillerAsync(RowIndexToDataRowIndex(index));

            // The nested view may have been closed or destroyed while the sub-filler was loading.
            if (!_subGrids.Contains(nestedView))
                return null;

            // A null sub-filler undoes every step of the setup in reverse order.
            if (subfiller == null)
            {
                dataGridView.Rows.Remove(row);
                _subGrids.Remove(nestedView);
                dataGridView.Controls.Remove(nestedView);
                nestedView.Dispose();
                return null;
            }
            else
            {
                nestedView.DataGridFiller = subfiller;
            }

            //setup size
            int tableHeight = nestedView.PreferredHeight <= 2 * (Height / 3)
                ? nestedView.PreferredHeight
                : 2 * (Height / 3);

            // 10 pixels give a 5-pixel margin above and below, matching the +5 offset and -10
            // height in UpdateNestedGridsPositionAndSize.
            row.Height = tableHeight + 10;
            nestedView.SendToBack();
            UpdateNestedGridsPositionAndSize();

            SubGridCreated?.Invoke(this, new SubGridEventArgs(nestedView));

            return nestedView;
        }

        private void UpdateNestedGridsPositionAndSize()
        {
            // Nested grids span the total column width minus 7, following the horizontal scroll
            // offset.
            int width = GetColumnsWidth() - 7;
            foreach (var grid in _subGrids)
            {
                grid.Location = new Point(5 - dataGridView.HorizontalScrollingOffset,
                    dataGridView.ColumnHeadersHeight
                    + GetRowsHeight(grid._parentRow.Index - 1)
                    + 5 - dataGridView.VerticalScrollingOffset);
                grid.Width = width;
                grid.Height = grid._parentRow.Height - 10;
            }
        }

        /// <summary>
        /// Each open grid whose host row is at or before the running index shifts the item down by
        /// one. Example: item 3 with a grid hosted at row 2 maps to row 4.
        /// </summary>
        private int DataRowIndexToRowIndex(int dataIndex)
        {
            int realIndex = dataIndex;
            foreach (var grid in _subGrids.OrderBy(g => g._parentRow.Index))
            {
                var index = grid._parentRow.Index;
                if (index <= realIndex)
                    realIndex++;
            }

            return realIndex;
        }

        /// <summary>
        /// Converts row index (including nested DataGridView rows) to an item index.
        /// </summary>
        /// <param name="realIndex">Row index.</param>
        /// <returns>Item index. If the row is a nested DataGridView, it returns -1.</returns>
        private int RowIndexToDataRowIndex(int realIndex)
        {
            // Host rows map to -1; every host row above the given row lowers the item index by
            // one.
            int dataIndex = realIndex;
            foreach (var grid in _subGrids)
            {
                var index = grid._parentRow.Index;
                if (index == realIndex)
                    return -1;
                else if (index < realIndex)
                    dataIndex--;
            }

            return dataIndex;
        }

        private int GetColumnsWidth()
        {
            int sum = 0;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                sum += column.Width;
            }
            return sum;
        }

        private int GetRowsHeight(int upto = int.MaxValue)
        {
            // upto is clamped to the last row, so the default sums every row and a negative value
            // sums none.
            upto = Math.Min(upto, dataGridView.RowCount - 1);
            int sum = 0;
            for (int i = 0; i <= upto; i++)
            {
                sum += dataGridView.Rows[i].Height;
            }

            return sum;
        }

        private void DestroySubGrids()
        {
            foreach (var grid in _subGrids)
            {
                grid.Dispose();
            }

            // Every child control of the inner grid is removed along with the disposed nested
            // views.
            dataGridView.Controls.Clear();

            _subGrids.Clear();
        }

        private void dataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (dataGridView.Rows[e.RowIndex] is SubGridRow row)
            {
                // Each nested grid is redrawn when its host row is painted, so it stays in step
                // with the parent's drawing.
                row.NestedDataGrid.Refresh();
            }
        }

        private void dataGridView_Resize(object sender, EventArgs e)
        {
            UpdateNestedGridsPositionAndSize();
        }

        private static DataGridViewContentAlignment ConvertColumnAlignmentToDataGridView(ColumnTextAlignment columnAlignment) => columnAlignment switch
        {
            ColumnTextAlignment.Center => DataGridViewContentAlignment.MiddleCenter,
            ColumnTextAlignment.Right => DataGridViewContentAlignment.MiddleRight,
            _ => DataGridViewContentAlignment.MiddleLeft,
        };

        private async void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (_dataGridFiller is not ISortableDataGridFiller sortableDataGridFiller
                || !sortableDataGridFiller.Sorter.IsSortableByColumn(e.ColumnIndex))
                return;

            IDataGridFillerSorter sorter = sortableDataGridFiller.Sorter;
            // The snapshot is taken before the sort changes, so the same items are reselected
            // after the rows are reordered.
            ISelectionSnapshot snapshot = MakeSelectionSnapshot();

            // Change sort order
            if (sorter.ColumnIndex == e.ColumnIndex)
            { 
                // Clicking the sorted column again flips the order; a new column always starts
                // ascending.
                sorter.Order = sorter.Order == EntityOrder.ASC ? EntityOrder.DESC : EntityOrder.ASC;
            }
            else
            {
                // Sorting is suspended so that changing the column and order together causes a
                // single re-sort.
                bool wasSorting = sorter.SuspendSorting();

                sorter.ColumnIndex = e.ColumnIndex;
                sorter.Order = EntityOrder.ASC;

                sorter.RestoreSorting(wasSorting);
            }

            await RefreshDataAsync(snapshot);
        }

        private void RefreshSortingGlyph()
        {
            IDataGridFillerSorter sorter = (_dataGridFiller as ISortableDataGridFiller)?.Sorter;

            for (int i = 0; i < dataGridView.ColumnCount; i++)
            {
                var column = dataGridView.Columns[i];
                if (sorter != null && sorter.ColumnIndex == i)
                    SetColumnSortGlyph(column, sorter.Order);
                else
                    RemoveColumnSortGlyph(column);
            }
        }

        private static void SetColumnSortGlyph(DataGridViewColumn column, EntityOrder order)
        {
            column.HeaderCell.SortGlyphDirection = order == EntityOrder.ASC ? SortOrder.Ascending : SortOrder.Descending;
        }

        private static void RemoveColumnSortGlyph(DataGridViewColumn column)
        {
            column.HeaderCell.SortGlyphDirection = SortOrder.None;
        }

        private void dataGridView_RowContextMenuStripNeeded(object sender, DataGridViewRowContextMenuStripNeededEventArgs e)
        {
            int dataIndex = RowIndexToDataRowIndex(e.RowIndex);
            if (dataIndex == -1)
                return;

            object item = _dataGridFiller?.GetSourceEntity(dataIndex);
            if (item == null)
                return;

            // The same menu strip is shared by every row; only the item it acts on changes.
            var menu = _contextMenu.GetContextMenu(item);

            if (menu != null)
            {
                e.ContextMenuStrip = menu;
            }
        }
    }
}
