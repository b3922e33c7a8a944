/*
 * A grid that can expand its rows into nested sub-grids, with rows supplied by an IDataGridFiller.
 * It exposes selection by row index, optional multi-select, table configuration and per-row
 * context menu actions. It raises events for double-clicks, selection changes, sub-grid creation
 * and column resizing. Selection snapshots let a refresh keep the current selection:
 * RefreshDataAsync takes a snapshot, and RestoreSelectionFromSnapshotAsync applies one.
 */
using ZaldeTia.Data.DataGridFiller;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{
    public interface IMultiLevelDataGridView
    {
        IReadOnlyList<IMultiLevelDataGridView> SubGrids { get; }
        IDataGridFiller DataGridFiller { get; set; }
        ReadOnlyColumnList Columns { get; }
        bool MultiSelect { get; set; }
        IList<int> SelectedIndices { get; set; }
        TableConfig Config { get; set; }
        IList<IRowContextMenuAction> RowContextMenuActions { get; }

        event EventHandler<MultiLevelDataGridViewRowEventArgs> RowDoubleClick;
        event EventHandler<MultiLevelDataGridViewMultipleRowEventArgs> SelectionChanged;
        event EventHandler<SubGridEventArgs> SubGridCreated;
        event EventHandler<DataGridViewColumnEventArgs> ColumnWidthChanged;

        ISelectionSnapshot MakeSelectionSnapshot();
        Task RestoreSelectionFromSnapshotAsync(ISelectionSnapshot selectionSnapshot);
        void RefreshData();
        Task RefreshDataAsync(ISelectionSnapshot selectionSnapshot);
        IMultiLevelDataGridView GetSubGridByIndex(int index);
        Task<IMultiLevelDataGridView> ToggleSubGridAsync(int index);
    }
}
