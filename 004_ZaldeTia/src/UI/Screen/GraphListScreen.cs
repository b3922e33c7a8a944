/*
 * Lists graphs in a multi-level grid and lets the user create, edit, delete or view one by
 * switching the host form to an editor or view screen. The first LoadDataAsync call loads the grid
 * filler, subscribes to app-wide data changes and applies the saved table layout. Later calls only
 * reselect the entity and refresh the buttons. Data changes raised elsewhere go through a
 * DataUpdateQueue into UpdateData, which refreshes the grid while keeping the selection. Dispose
 * unsubscribes and disposes the queue.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Screen
{
    [ToolboxItem(false)]
    public partial class GraphListScreen : UserControl, IScreen
    {
        /// <summary>
        /// Key under which this grid's column layout is read from and saved to the configuration.
        /// </summary>
        private static readonly string TABLE_ID = "graph-list";

        public UserControl UserControl => this;
        public IFormBase BaseForm { get; set; } = null;

        private readonly GraphDataGridFiller _dataGridFiller;
        private readonly DataUpdateQueue _dataUpdateQueue;
        /// <summary>
        /// Set once the filler has loaded, so that LoadDataAsync neither reloads it nor subscribes
        /// to DataChanged a second time.
        /// </summary>
        private bool _loaded = false;
        /// <summary>
        /// Detail screen last opened from this list; LoadDataAsync passes it by ref to
        /// ReselectEntity when the user returns.
        /// </summary>
        private IEntityScreen<GraphEntity> _detailScreen = null;

        public GraphListScreen()
        {
            InitializeComponent();

            _dataGridFiller = new GraphDataGridFiller();
            // The queue hands data-change events from App_DataChanged to UpdateData for this
            // control.
            _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);

            ContextMenuActionUtils.AddActionsToList(multiLevelDataGridViewGraph.RowContextMenuActions, ContextMenuActionUtils.GraphActions);
        }

        public async Task LoadDataAsync()
        {
            BaseForm.ScreenTitle = "Graphs";

            // Taken on the return from a detail screen or on any repeat load: it only restores the
            // selection and the button states.
            if (_detailScreen != null || _loaded)
            {
                ScreenUtils.ReselectEntity(multiLevelDataGridViewGraph, ref _detailScreen);

                UpdateControlsStates();
                return;
            }

            bool isLoaded = await Utils.LoadDataGridFiller(_dataGridFiller);

            if (!isLoaded)
            {
                // When loading fails, the form switches away instead of showing an empty list.
                BaseForm.SwitchScreen(null, true, true);
                return;
            }

            _loaded = true;

            // Reached only after a successful first load, so the handler is attached once.
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

            multiLevelDataGridViewGraph.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(TABLE_ID);
            multiLevelDataGridViewGraph.DataGridFiller = _dataGridFiller;

            UpdateControlsStates();
        }
 
        private void UpdateControlsStates()
        {
            // Edit, Delete and Show need exactly one selected row; zero or several selected rows
            // disable all three.
            bool isSelected = multiLevelDataGridViewGraph.SelectedIndices.Count == 1;

            buttonEdit.Enabled = isSelected;
            buttonDelete.Enabled = isSelected;
            buttonShow.Enabled = isSelected; 
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            // The new-graph editor is not stored in _detailScreen, so returning from it triggers
            // no reselect.
            BaseForm.SwitchScreen(new GraphEditorScreen(GraphEntity.NEW_ENTITY_ID, false, this), false, true);
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            ShowSelectedItemInEditor();
        }

        private async void buttonDelete_Click(object sender, EventArgs e)
        {
            var item = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewGraph, _dataGridFiller);

            if (item == null) return;

            var dataChangedEventArgs = new DataChangedEventArgs();

            // The deletion runs as a delegate passed to DeleteEntityAsync; if that returns false,
            // the grid is left as it is.
            if (!await ScreenUtils.DeleteEntityAsync(
                () => Data.EntityUtils.DeleteGraphAsync(item, dataChangedEventArgs).Wait(),
                this, dataChangedEventArgs, "Graph", item.Name)) return;

            // Removes the graph from the filler and redraws at once, so the row disappears without
            // waiting for a data-change event.
            _dataGridFiller.Remove(item);

            multiLevelDataGridViewGraph.RefreshData();

            UpdateControlsStates();
        }

        private void buttonShow_Click(object sender, EventArgs e)
        {
            ViewSelectedGraph();
        }

        private void multiLevelDataGridViewGraph_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
        {
            UpdateControlsStates();
        }

        private void multiLevelDataGridViewGraph_RowDoubleClick(object sender, MultiLevelDataGridViewRowEventArgs e)
        {
            ViewSelectedGraph();
        }

        private void multiLevelDataGridViewGraph_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Any column resize saves the whole table config immediately.
            IZaldeTiaApp.Instance.Configuration.SaveTableConfig(TABLE_ID, multiLevelDataGridViewGraph.Config);
        }

        private void ViewSelectedGraph()
        {
            var item = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewGraph, _dataGridFiller);

            if (item == null) return;

            // Kept so that LoadDataAsync can reselect this graph when the user comes back.
            _detailScreen = new GraphViewScreen(item, this);

            BaseForm.SwitchScreen(_detailScreen, false, true);
        }

        private void ShowSelectedItemInEditor()
        {
            var item = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewGraph, _dataGridFiller);

            // The buttonEdit.Enabled check makes this a no-op unless exactly one row was selected
            // at the last state update.
            if (!buttonEdit.Enabled || item == null) return;

            _detailScreen = new GraphEditorScreen(item, this);

            BaseForm.SwitchScreen(_detailScreen, false, true);
        }

        private void App_DataChanged(object sender, DataChangedEventArgs e)
        {
            // Ignores events this screen raised itself, events that do not involve graphs, and
            // events that arrive before the window handle exists.
            if (sender == this) return;

            if (!e.IsEntityTypeChanged<GraphEntity>()) return;

            if (!IsHandleCreated) return;

            _dataUpdateQueue.Process(e);
        }

        private async Task UpdateData(DataChangedEventArgs e)
        {
            // The snapshot is taken before the filler changes, so RefreshDataAsync can restore the
            // same selection afterwards.
            var selectionSnapshot = multiLevelDataGridViewGraph.MakeSelectionSnapshot();

            ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);

            await multiLevelDataGridViewGraph.RefreshDataAsync(selectionSnapshot);

            UpdateControlsStates();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the app-wide event so it no longer calls into this disposed
                // control.
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;

                _dataUpdateQueue.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
