/*
 * Lists markets in a multi-level grid and lets the user create, open or delete one. The first
 * LoadDataAsync fills the grid from the MarketDataGridFiller and subscribes to app-wide data
 * changes. Later calls only reselect the entity from the detail screen and refresh the buttons.
 * Market changes from other senders go through a DataUpdateQueue to UpdateData, which patches the
 * filler and redraws while keeping the selection.
 */
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using System.ComponentModel;
using ZaldeTia.UI.Updater;
using ZaldeTia.API.Entity;

namespace ZaldeTia.UI.Screen {
  [ToolboxItem(false)]
  public partial class MarketListScreen : UserControl, IScreen {
    public UserControl UserControl { get => this; }
    public IFormBase BaseForm { get; set; } = null;
    private bool _loaded = false; // auto-update with events when loaded

    private readonly MarketDataGridFiller _dataGridFiller;
    private readonly DataUpdateQueue _dataUpdateQueue;

    private IEntityScreen<MarketEntity> _detailScreen = null;

    public MarketListScreen() {
      InitializeComponent();

      _dataGridFiller = new MarketDataGridFiller();
      _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);

      ContextMenuActionUtils.AddActionsToList(multiLevelDataGridViewMarket.RowContextMenuActions, ContextMenuActionUtils.MarketActions);
    }

    public async Task LoadDataAsync() {
      BaseForm.ScreenTitle = "Markets";

      // Returning from a detail screen, or any call after a successful load, skips reloading,
      // because data-change events already keep the grid current.
      if (_detailScreen != null || _loaded) {
        ScreenUtils.ReselectEntity(multiLevelDataGridViewMarket, ref _detailScreen);
        UpdateControlsStates();
        return;
      }

      // On a failed load the screen switches away and _loaded stays false, so the next call tries
      // again.
      if (!await Utils.LoadDataGridFiller(_dataGridFiller)) {
        BaseForm.SwitchScreen(null, true, true);
        return;
      }

      _loaded = true;
      // Subscribed once, guarded by _loaded; Dispose removes the handler.
      IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

      multiLevelDataGridViewMarket.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(MARKET_TABLE_ID);
      multiLevelDataGridViewMarket.DataGridFiller = _dataGridFiller;

      UpdateControlsStates();
    }

    private void UpdateControlsStates() {
      // Zero or several selected rows disable both Detail and Delete.
      bool oneSelected = multiLevelDataGridViewMarket.SelectedIndices.Count == 1;
      buttonDetail.Enabled = oneSelected;
      buttonDelete.Enabled = oneSelected;
    }

    private void buttonNew_Click(object sender, EventArgs e) {
      _detailScreen = new MarketDetailScreen(MarketEntity.NEW_ENTITY_ID, false, this);
      BaseForm.SwitchScreen(_detailScreen, false, true);
    }

    private void buttonDetail_Click(object sender, EventArgs e) {
      ShowSelectedItemDetail();
    }

    private async void buttonDelete_Click(object sender, EventArgs e) {
      var market = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewMarket, _dataGridFiller);
      if (market == null)
        return;

      var dataChangedEventArgs = new DataChangedEventArgs();
      // If ScreenUtils.DeleteEntityAsync returns false, the filler and grid stay untouched.
      if (!await ScreenUtils.DeleteEntityAsync(() => EntityUtils.DeleteMarketAsync(market, dataChangedEventArgs).Wait(), this, dataChangedEventArgs, "Market", market.Name))
        return;

      _dataGridFiller.Remove(market);
      multiLevelDataGridViewMarket.RefreshData();

      UpdateControlsStates();
    }

    private void multiLevelDataGridViewMarket_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e) {
      UpdateControlsStates();
    }

    private void multiLevelDataGridViewMarket_RowDoubleClick(object sender, MultiLevelDataGridViewRowEventArgs e) {
      ShowSelectedItemDetail();
    }

    /// <summary>
    /// Stored under the same key that LoadDataAsync uses to read the grid config.
    /// </summary>
    private void multiLevelDataGridViewMarket_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
      IZaldeTiaApp.Instance.Configuration.SaveTableConfig(MARKET_TABLE_ID, multiLevelDataGridViewMarket.Config);
    }

    private void ShowSelectedItemDetail() {
      MarketEntity selectedMarket = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewMarket, _dataGridFiller);
      // Checking buttonDetail.Enabled makes double-click follow the same one-row rule as the
      // button.
      if (!buttonDetail.Enabled || selectedMarket == null)
        return;

      _detailScreen = new MarketDetailScreen(selectedMarket, this);
      BaseForm.SwitchScreen(_detailScreen, false, true);
    }

    private void App_DataChanged(object sender, DataChangedEventArgs e) {
      // Events sent by this screen itself are skipped, and so are events before the window handle
      // exists.
      if (sender != this && e.IsEntityTypeChanged<MarketEntity>()) {
        if (IsHandleCreated)
          _dataUpdateQueue.Process(e);
      }
    }

    private async Task UpdateData(DataChangedEventArgs e) {
      // important: create snapshot before init/refresh (we need the list of selected rows)
      var selectionSnapshot = multiLevelDataGridViewMarket.MakeSelectionSnapshot();

      ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);

      // maybe whole data tree changed (with init)
      await multiLevelDataGridViewMarket.RefreshDataAsync(selectionSnapshot);

      UpdateControlsStates();
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        // Unhooking the app event keeps the long-lived app instance from calling into a disposed
        // control.
        IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
        _dataUpdateQueue.Dispose();
        components?.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
