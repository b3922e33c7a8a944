using System.ComponentModel;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Screen;

/// <summary>
/// Control for currency list screen.
/// </summary>
[ToolboxItem(false)]
public class CurrencyListScreen : UserControl, IScreen
{
    #region Private constants

    /// <summary>
    /// Table ID for multi-level data grid view configuration.
    /// </summary>
    private static readonly string CURRENCY_TABLE_ID = "currency-list";

    #endregion

    #region Private fields

    /// <summary>
    /// Data grid view filler.
    /// </summary>
    private readonly CurrencyDataGridFiller _dataGridFiller;

    /// <summary>
    /// Update queue helping to update data grid view.
    /// </summary>
    private readonly DataUpdateQueue _dataUpdateQueue;

    /// <summary>
    /// Whether form is loaded in first time after start of new data or changing of entities in app.
    /// </summary>
    /// <remarks>
    /// Method <see cref="LoadDataAsync"/> is triggered when form is reselected from sidebar.
    /// When form is loaded in first time and new entity of changed entity has no record then
    /// screen would be closed.
    /// </remarks>
    private bool _loaded = false;

    /// <summary>
    /// Currently opened detail screen.
    /// </summary>
    private IEntityScreen<CurrencyEntity> _detailScreen = null;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    private Panel panelControls;
    private MultiLevelDataGridView multiLevelDataGridViewCurrency;
    private Button buttonDetail;
    private Button buttonNew;
    private Button buttonDelete;
    private Button buttonGraph;

    #endregion

    #region Public properties

    /// <summary>
    /// Base WinForms control that is content of this screen.
    /// </summary>
    public UserControl UserControl => this;

    /// <summary>
    /// Form UI that is screen parent.
    /// </summary>
    public IFormBase BaseForm { get; set; } = null;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public CurrencyListScreen()
    {
        InitializeComponent();
        _dataGridFiller = new CurrencyDataGridFiller();
        _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);

        ContextMenuActionUtils.AddActionsToList(multiLevelDataGridViewCurrency.RowContextMenuActions,
            ContextMenuActionUtils.CurrencyActions);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Loads control data and refreshes data presentation.
    /// </summary>
    public async Task LoadDataAsync()
    {
        BaseForm.ScreenTitle = "Currencies";

        // When detail screen is opened and main screen is immediatelly reselected from sidebar then
        // detail screen would be closed because data is not loaded because data can not be loaded.
        // Both BaseForm.ScreenLoaded and BaseForm.ScreenLoading causes this problem.
        // It is work-araound to select last row after reselect from sidebar to open detail again.
        if (_detailScreen != null || _loaded)
        {
            // Once the list has loaded, reselecting the screen from the sidebar skips reloading.
            // It only reselects the remembered entity, which can reopen the detail screen held in
            // _detailScreen.
            ScreenUtils.ReselectEntity<CurrencyEntity>(multiLevelDataGridViewCurrency, ref _detailScreen);
            UpdateControlsStates();
            return;
        }

        // If the filler fails to load, the screen is closed rather than left showing an empty
        // grid.
        if (!await Utils.LoadDataGridFiller(_dataGridFiller))
        {
            BaseForm.SwitchScreen(null, true, true);
            return;
        }

        // This is set before subscribing. Because the guard above returns early once it is true,
        // DataChanged is subscribed only once per instance.
        _loaded = true;
        IZaldeTiaApp.Instance.DataChanged += App_DataChanged;
        // The saved column layout is applied before the filler is attached, so the grid is filled
        // with the stored widths.
        multiLevelDataGridViewCurrency.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(CURRENCY_TABLE_ID);
        multiLevelDataGridViewCurrency.DataGridFiller = _dataGridFiller;
        UpdateControlsStates();
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The app instance outlives this screen, so the handler is detached here. Otherwise
            // the instance would keep a reference to a disposed control.
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            _dataUpdateQueue.Dispose();
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Updates accessibility states of controls.
    /// </summary>
    private void UpdateControlsStates()
    {
        bool selected = multiLevelDataGridViewCurrency.SelectedIndices.Count == 1;
        // Comparison is by reference with the filler's current reference currency. That value is
        // replaced in UpdateData when the reference setting changes.
        var isReferenceCurrency = selected && ScreenUtils.GetSingleSelectedItem<CurrencyEntity>(multiLevelDataGridViewCurrency,
            _dataGridFiller) == _dataGridFiller.ReferenceCurrency;

        buttonDetail.Enabled = selected;
        // The reference currency can be opened but never deleted or charted.
        buttonDelete.Enabled = selected && !isReferenceCurrency;
        buttonGraph.Enabled = selected && !isReferenceCurrency;
    }

    /// <summary>
    /// Handles new button click event and opens detail screen to create new currency.
    /// </summary>
    private void buttonNew_Click(object sender, EventArgs e)
    {
        _detailScreen = new CurrencyDetailScreen(Entity.NEW_ENTITY_ID, false, this);
        BaseForm.SwitchScreen(_detailScreen, false, true);
    }

    /// <summary>
    /// Handles detail button click event and opens detail for selected currency.
    /// </summary>
    private void buttonDetail_Click(object sender, EventArgs e) => ShowSelectedItemDetail();

    /// <summary>
    /// Handles delete button click event and deletes selected currency.
    /// </summary>
    private async void buttonDelete_Click(object sender, EventArgs e)
    {
        var currency = ScreenUtils.GetSingleSelectedItem<CurrencyEntity>(multiLevelDataGridViewCurrency,
            _dataGridFiller);

        // No currency is selected handling
        if (currency == null)
            return;

        // Do not allow delete reference currency
        if (currency == _dataGridFiller.ReferenceCurrency)
        {
            ScreenUtils.ShowErrorMessageBox("Reference currency can not be deleted!");
            return;
        }

        // The same args instance goes to both the delete call and DeleteEntityAsync, so the
        // changes recorded by the delete are the ones passed on.
        var dataChangedEventArgs = new DataChangedEventArgs();
        var isDeleted = await ScreenUtils.DeleteEntityAsync(
            () => EntityUtils.DeleteCurrencyAsync(currency, dataChangedEventArgs).Wait(), this,
            dataChangedEventArgs, "Currency", currency.Name);
        if (!isDeleted)
            return;

        // Events raised with this screen as sender are skipped in App_DataChanged, so the grid is
        // updated here directly after a successful delete.
        _dataGridFiller.Remove(currency);
        multiLevelDataGridViewCurrency.RefreshData();
        UpdateControlsStates();
    }

    /// <summary>
    /// Handles graph button click event.
    /// </summary>
    private void buttonGraph_Click(object sender, EventArgs e)
    {
        var currency = ScreenUtils.GetSingleSelectedItem<CurrencyEntity>(multiLevelDataGridViewCurrency, _dataGridFiller);
        if (currency == null)
            return;

        // This is a daily price chart covering 30 days, so it has one point per day for 30
        // days. The range end is left at its default.
        var graphEntity = GraphEntity.CreateNew().AsEditable()
            .SetType(GraphType.PRICE)
            .SetRangeEnd(default)
            .SetRangeLength(30)
            .SetInterval(GraphInterval.DAY);

        var graphSeries = GraphSeriesEntity.CreateNew().AsEditable()
            .SetEntityType(EntityType.CURRENCY)
            .SetEntityId(currency.Id)
            .SetGraph(graphEntity);

        // The chart opens in a separate form, so this list stays open.
        var graphViewScreen = new GraphViewScreen(graphEntity, new GraphSeriesEntity[] { graphSeries }, true);
        var graphFormBase = WindowManager.Instance.CreateNewForm();
        graphFormBase.Sidebar = true;
        graphFormBase.SwitchScreen(graphViewScreen, true, true);
    }

    /// <summary>
    /// Handles multi level data grid view selection changed event and updated controls states.
    /// </summary>
    private void multiLevelDataGridViewCurrency_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
    {
        UpdateControlsStates();
    }

    /// <summary>
    /// Handles multi level data grid view row double click event and opens currency detail if currency is selected.
    /// </summary>
    private void multiLevelDataGridViewCurrency_RowDoubleClick(object sender, MultiLevelDataGridViewRowEventArgs e)
    {
        ShowSelectedItemDetail();
    }

    /// <summary>
    /// Handles multi level data grid view column width changed event and saves new grid configuration.
    /// </summary>
    private void multiLevelDataGridViewCurrency_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
        IZaldeTiaApp.Instance.Configuration.SaveTableConfig(CURRENCY_TABLE_ID, multiLevelDataGridViewCurrency.Config);
    }

    /// <summary>
    /// Shows currency detail screen for selected currency entity.
    /// </summary>
    private void ShowSelectedItemDetail()
    {
        var currency = ScreenUtils.GetSingleSelectedItem<CurrencyEntity>(multiLevelDataGridViewCurrency,
            _dataGridFiller);
        // Requiring buttonDetail.Enabled makes a double click follow the same rule as the Detail
        // button.
        if (!buttonDetail.Enabled || currency == null)
            return;

        _detailScreen = new CurrencyDetailScreen(currency, this);
        BaseForm.SwitchScreen(_detailScreen, false, true);
    }

    /// <summary>
    /// Handles <see cref="IZaldeTiaApp.DataChanged"/> event and updates data.
    /// </summary>
    private void App_DataChanged(object sender, DataChangedEventArgs e)
    {
        // Changes raised by this screen are already applied locally.
        if (sender == this)
            return;

        // Setting changes are let through because the reference currency is stored as a setting.
        if (!e.IsEntityTypeChanged<CurrencyEntity>() && !e.IsEntityTypeChanged<SettingEntity>())
            return;

        // Updates are skipped until the control has a window handle.
        if (!IsHandleCreated)
            return;

        _dataUpdateQueue.Process(e);
    }

    /// <summary>
    /// Updates loaded data and control accessibility states.
    /// </summary>
    private async Task UpdateData(DataChangedEventArgs e)
    {
        // The reference currency is reloaded before the grid refresh, so row data and button rules
        // use the new value.
        var referenceCurrencySetting = e.GetChangedEntities<SettingEntity>()
            .FirstOrDefault(s => s.Key == SettingEntity.CURRENCY_REFERENCE_ID);
        if (referenceCurrencySetting != null)
        {
            await LoadingDialog.ShowLoading(() =>
            {
                _dataGridFiller.ReferenceCurrency = EntityUtils.GetReferenceCurrency();
            }, "Loading reference currency");
        }

        // The selection is captured before the filler changes, so it can be restored after the
        // refresh.
        var selectionSnapshot = multiLevelDataGridViewCurrency.MakeSelectionSnapshot();
        ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);
        await multiLevelDataGridViewCurrency.RefreshDataAsync(selectionSnapshot);
        UpdateControlsStates();
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        TableConfig tableConfig1 = new TableConfig();
        panelControls = new Panel();
        buttonDelete = new Button();
        buttonNew = new Button();
        buttonDetail = new Button();
        multiLevelDataGridViewCurrency = new MultiLevelDataGridView();
        buttonGraph = new Button();
        panelControls.SuspendLayout();
        SuspendLayout();
        // 
        // panelControls
        // 
        panelControls.Controls.Add(buttonGraph);
        panelControls.Controls.Add(buttonDelete);
        panelControls.Controls.Add(buttonNew);
        panelControls.Controls.Add(buttonDetail);
        panelControls.Dock = DockStyle.Top;
        panelControls.Location = new Point(0, 0);
        panelControls.Name = "panelControls";
        panelControls.Size = new Size(659, 50);
        panelControls.TabIndex = 0;
        // 
        // buttonDelete
        // 
        buttonDelete.Location = new Point(173, 14);
        buttonDelete.Name = "buttonDelete";
        buttonDelete.Size = new Size(75, 23);
        buttonDelete.TabIndex = 2;
        buttonDelete.Text = "Delete";
        buttonDelete.UseVisualStyleBackColor = true;
        buttonDelete.Click += buttonDelete_Click;
        // 
        // buttonNew
        // 
        buttonNew.Location = new Point(11, 14);
        buttonNew.Name = "buttonNew";
        buttonNew.Size = new Size(75, 23);
        buttonNew.TabIndex = 0;
        buttonNew.Text = "New";
        buttonNew.UseVisualStyleBackColor = true;
        buttonNew.Click += buttonNew_Click;
        // 
        // buttonDetail
        // 
        buttonDetail.Location = new Point(92, 14);
        buttonDetail.Name = "buttonDetail";
        buttonDetail.Size = new Size(75, 23);
        buttonDetail.TabIndex = 1;
        buttonDetail.Text = "Detail";
        buttonDetail.UseVisualStyleBackColor = true;
        buttonDetail.Click += buttonDetail_Click;
        // 
        // multiLevelDataGridViewCurrency
        // 
        multiLevelDataGridViewCurrency.Config = tableConfig1;
        multiLevelDataGridViewCurrency.DataGridFiller = null;
        multiLevelDataGridViewCurrency.Dock = DockStyle.Fill;
        multiLevelDataGridViewCurrency.Location = new Point(0, 50);
        multiLevelDataGridViewCurrency.Name = "multiLevelDataGridViewCurrency";
        multiLevelDataGridViewCurrency.Size = new Size(659, 431);
        multiLevelDataGridViewCurrency.TabIndex = 1;
        multiLevelDataGridViewCurrency.RowDoubleClick += multiLevelDataGridViewCurrency_RowDoubleClick;
        multiLevelDataGridViewCurrency.SelectionChanged += multiLevelDataGridViewCurrency_SelectionChanged;
        multiLevelDataGridViewCurrency.ColumnWidthChanged += multiLevelDataGridViewCurrency_ColumnWidthChanged;
        // 
        // buttonGraph
        // 
        buttonGraph.Location = new Point(254, 14);
        buttonGraph.Name = "buttonGraph";
        buttonGraph.Size = new Size(85, 23);
        buttonGraph.TabIndex = 4;
        buttonGraph.Text = "Show graph";
        buttonGraph.UseVisualStyleBackColor = true;
        buttonGraph.Click += buttonGraph_Click;
        // 
        // CurrencyListScreen
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(multiLevelDataGridViewCurrency);
        Controls.Add(panelControls);
        Name = "CurrencyListScreen";
        Size = new Size(659, 481);
        panelControls.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
