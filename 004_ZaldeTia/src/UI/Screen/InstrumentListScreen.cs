/*
 * Lists instruments in a multi-level grid and lets the user create, import, open, delete or graph
 * them. LoadDataAsync loads the grid filler once, subscribes to app-wide data changes and applies
 * the saved column config; later calls only reselect the entity last opened in a detail screen.
 * Each opened detail screen receives this screen and is kept in _detailScreen for that
 * reselection. Instrument or currency changes from other senders pass through _dataUpdateQueue
 * into UpdateData, and the Designer's Dispose unsubscribes and disposes the queue.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using ZaldeTia.UI.Widget.Graph;

namespace ZaldeTia.UI.Screen;

[ToolboxItem(false)]
public partial class InstrumentListScreen : UserControl, IScreen
{
    /// <summary>
    /// Holds the instrument rows; the grid reads from it once LoadDataAsync assigns it, and the
    /// handlers use it to turn the selected row into an entity.
    /// </summary>
    private readonly InstrumentDataGridFiller _dataGridFiller;
    private readonly DataUpdateQueue _dataUpdateQueue;
    /// <summary>
    /// Set each time a detail screen is opened; the next LoadDataAsync passes it by ref to
    /// ReselectEntity.
    /// </summary>
    private IEntityScreen<InstrumentEntity>? _detailScreen;
    /// <summary>
    /// Set only after the filler loads, so a failed load is retried on the next call.
    /// </summary>
    private bool _loaded;

    public InstrumentListScreen()
    {
        InitializeComponent();
        _dataGridFiller = new InstrumentDataGridFiller();
        _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);

        multiLevelDataGridViewInstrument.RowContextMenuActions.AddActionsToList(ContextMenuActionUtils
            .InstrumentActions);
    }

    public UserControl UserControl => this;
    public IFormBase? BaseForm { get; set; } = null!;

    public async Task LoadDataAsync()
    {
        BaseForm!.ScreenTitle = "Instruments";

        // Coming back from a detail screen, or any later load, skips reloading and subscribing
        // again; only the selection and button states are refreshed.
        if (_detailScreen != null || _loaded)
        {
            ScreenUtils.ReselectEntity(multiLevelDataGridViewInstrument, ref _detailScreen);
            UpdateControlsStates();
            return;
        }

        // On failure the screen switches away and _loaded stays false, so no data-change
        // subscription is made.
        if (!await Utils.LoadDataGridFiller(_dataGridFiller))
        {
            BaseForm.SwitchScreen(null, true, true);
            return;
        }

        _loaded = true;

        // Register for data changes
        IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

        // Load columns configuration
        multiLevelDataGridViewInstrument.Config = IZaldeTiaApp.Instance.Configuration
            .GetTableConfig(InstrumentTableId);

        // Load data
        multiLevelDataGridViewInstrument.DataGridFiller = _dataGridFiller;

        UpdateControlsStates();
    }

    private void UpdateControlsStates()
    {
        // Detail, Delete and Graph act on exactly one item, so they are disabled with zero or
        // several rows selected.
        var singleSelected = multiLevelDataGridViewInstrument.SelectedIndices.Count == 1;
        buttonDetail.Enabled = singleSelected;
        buttonDelete.Enabled = singleSelected;
        buttonGraph.Enabled = singleSelected;
    }

    #region UI events handlers

    private void buttonNew_Click(object? sender, EventArgs e)
    {
        _detailScreen = new InstrumentDetailScreen(Entity.NEW_ENTITY_ID, false, this);
        BaseForm!.SwitchScreen(_detailScreen, false, true);
    }

    private void buttonImport_Click(object? sender, EventArgs e)
    {
        var dialog = new InstrumentImportDialog();
        WindowManager.Instance.ShowAsDialog(dialog);

        // A null ImportedInstrument leaves the screen as it is; otherwise the detail screen opens
        // with the imported data.
        if (dialog.ImportedInstrument != null)
        {
            _detailScreen = new InstrumentDetailScreen(dialog.ImportedInstrument, this);
            BaseForm!.SwitchScreen(_detailScreen, false, true);
        }
    }

    private void buttonDetail_Click(object sender, EventArgs e)
    {
        ShowSelectedItemDetail();
    }

    private async void buttonDelete_Click(object sender, EventArgs e)
    {
        var instrument =
            ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewInstrument, _dataGridFiller);
        if (instrument == null) return;

        var eventArgs = new DataChangedEventArgs();
        // The same eventArgs instance goes to the delete call and to DeleteEntityAsync; the
        // delegate blocks on the async delete with Wait. On a false result the grid is left
        // untouched.
        if (!await ScreenUtils.DeleteEntityAsync(
                () => EntityUtils.DeleteInstrumentAsync(instrument, eventArgs).Wait(),
                this,
                eventArgs,
                "Instrument",
                instrument.Name
            )) return;

        // The deleted row is removed from the filler directly and button states recomputed, since
        // the selection may now be empty.
        _dataGridFiller.Remove(instrument);
        multiLevelDataGridViewInstrument.RefreshData();
        UpdateControlsStates();
    }

    private void buttonGraph_Click(object sender, EventArgs e)
    {
        var instrument =
            ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewInstrument, _dataGridFiller);
        if (instrument == null) return;

        // Builds a price graph with a range length of 30.0 at daily interval and no range end; its
        // config JSON carries the instrument's currency id.
        var graph = GraphEntity.CreateNew().AsEditable()
            .SetType(GraphType.PRICE)
            .SetRangeEnd(null)
            .SetRangeLength(30.0)
            .SetInterval(GraphInterval.DAY)
            .SetConfigJson(
                JObject.FromObject(new PriceGraphConfig
                { CurrencyId = instrument.Currency.Id }).ToString());

        // One series ties the graph to this instrument by entity type and id.
        var series = GraphSeriesEntity.CreateNew().AsEditable()
            .SetEntityType(EntityType.INSTRUMENT)
            .SetEntityId(instrument.Id)
            .SetGraph(graph);

        var graphViewScreen = new GraphViewScreen(graph, new GraphSeriesEntity[] { series }, true);
        // The graph opens in a new form with the sidebar shown, not in this form; the result of
        // CreateNewForm is used as non-null.
        var newForm = WindowManager.Instance.CreateNewForm();
        newForm!.Sidebar = true;
        newForm.SwitchScreen(graphViewScreen, true, true);
    }

    private void multiLevelDataGridViewInstrument_SelectionChanged(object? sender,
        MultiLevelDataGridViewMultipleRowEventArgs e)
    {
        UpdateControlsStates();
    }

    private void multiLevelDataGridViewInstrument_RowDoubleClick(object? sender,
        MultiLevelDataGridViewRowEventArgs e)
    {
        ShowSelectedItemDetail();
    }

    private void multiLevelDataGridViewInstrument_ColumnWidthChanged(object? sender,
        DataGridViewColumnEventArgs e)
    {
        // Every width change saves the whole config under InstrumentTableId, the key LoadDataAsync
        // reads it back from.
        IZaldeTiaApp.Instance.Configuration
            .SaveTableConfig(InstrumentTableId, multiLevelDataGridViewInstrument.Config);
    }

    #endregion

    private void ShowSelectedItemDetail()
    {
        var instrument =
            ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewInstrument, _dataGridFiller);

        // Checking buttonDetail.Enabled makes a double-click obey the same single-selection rule
        // as the Detail button.
        if (!buttonDetail.Enabled || instrument == null) return;

        _detailScreen = new InstrumentDetailScreen(instrument, this);
        BaseForm!.SwitchScreen(_detailScreen, false, true);
    }

    private void App_DataChanged(object? sender, DataChangedEventArgs e)
    {
        // Changes raised by this screen are ignored, as are changes touching neither instruments
        // nor currencies; currencies count because rows show an instrument's currency.
        if (sender == this || (!e.IsEntityTypeChanged<InstrumentEntity>() &&
                               !e.IsEntityTypeChanged<CurrencyEntity>())) return;
        // Without a window handle the control cannot update its UI, so the change is dropped.
        if (!IsHandleCreated) return;

        _dataUpdateQueue.Process(e);
    }

    private async Task UpdateData(DataChangedEventArgs e)
    {
        // The selection is captured before the filler changes so RefreshDataAsync can restore it
        // after the rows are rebuilt.
        var selectedItems = multiLevelDataGridViewInstrument.MakeSelectionSnapshot();
        ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);
        await multiLevelDataGridViewInstrument.RefreshDataAsync(selectedItems);

        UpdateControlsStates();
    }
}
