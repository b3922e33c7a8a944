/*
 * Lists holiday groups in a multi-level grid whose rows can open sub-grids of each group's
 * holidays. The first successful LoadDataAsync loads the filler, subscribes to the app-wide
 * DataChanged event and binds the saved table config and the filler. Later calls only reselect the
 * entity from the last detail screen. The New, Detail and Delete buttons and row double-clicks
 * open HolidayGroupDetailScreen through BaseForm or delete a group. Outside changes go through a
 * DataUpdateQueue into UpdateData, which patches the fillers and restores the selection.
 */
using System.ComponentModel;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Screen;

/// <summary>
/// Screen for displaying the list of holiday groups.
/// </summary>
[ToolboxItem(false)]
public class HolidayGroupListScreen : UserControl, IScreen {
	public HolidayGroupListScreen() {
		InitializeComponent();

		// Enabling sub-grids is why UpdateData also walks each row's sub-filler.
		_dataGridFiller = new HolidayGroupDataGridFiller { CanShowSubDataGrid = true };
		_dataUpdateQueue = new DataUpdateQueue(this, UpdateData);

		ContextMenuActionUtils.AddActionsToList(multiLevelDataGridViewHolidayGroup.RowContextMenuActions,
			ContextMenuActionUtils.HolidayGroupActions);
	}

	public UserControl UserControl => this;

	private bool _loaded = false;

	public IFormBase BaseForm { get; set; } = null;

	public async Task LoadDataAsync() {
		BaseForm.ScreenTitle = "Holidays";
		// A screen that is already loaded or returning from a detail screen skips reloading, which
		// also prevents a second DataChanged subscription.
		if (_detailScreen != null || _loaded) {
			ScreenUtils.ReselectEntity(multiLevelDataGridViewHolidayGroup, ref _detailScreen);
			UpdateControlsStates();
			return;
		}

		// On a failed load the form switches away and _loaded stays false, so the next call tries
		// again.
		if (!await Utils.LoadDataGridFiller(_dataGridFiller)) {
			BaseForm.SwitchScreen(null, true);
			return;
		}

		_loaded = true;
		IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

		multiLevelDataGridViewHolidayGroup.Config =
			IZaldeTiaApp.Instance.Configuration.GetTableConfig(HOLIDAY_GROUP_TABLE_ID);
		multiLevelDataGridViewHolidayGroup.DataGridFiller = _dataGridFiller;
		UpdateControlsStates();
	}

	private void UpdateControlsStates() {
		// Detail and Delete act on exactly one group, so zero or several selected rows disable
		// both.
		var singleSelection = multiLevelDataGridViewHolidayGroup.SelectedIndices.Count == 1;
		buttonDetail.Enabled = singleSelection;
		buttonDelete.Enabled = singleSelection;
	}

	#region Button click

	private void buttonNew_Click(object sender, EventArgs e) {
		_detailScreen = new HolidayGroupDetailScreen(Entity.NEW_ENTITY_ID, false, this);
		BaseForm.SwitchScreen(_detailScreen, false);
	}

	private void buttonDetail_Click(object sender, EventArgs e) {
		ShowSelectedItemDetail();
	}

	private async void buttonDelete_Click(object sender, EventArgs e) {
		var group = ScreenUtils.GetSingleSelectedItem<HolidayGroupEntity>(multiLevelDataGridViewHolidayGroup,
			_dataGridFiller);
		if (group == null) return;

		var args = new DataChangedEventArgs();

		if (!await ScreenUtils.DeleteEntityAsync(
			() => EntityUtils.DeleteHolidayGroupAsync(group, args).Wait(), this,
			args, "Holiday group", group.Name)) return;

		// After a successful delete the group is removed from the local filler rather than
		// reloaded.
		_dataGridFiller.Remove(group);
		multiLevelDataGridViewHolidayGroup.RefreshData();
		UpdateControlsStates();
	}

	#endregion

	#region Screen control

	private void multiLevelDataGridViewHolidayGroup_SelectionChanged(object sender,
		MultiLevelDataGridViewMultipleRowEventArgs e) {
		UpdateControlsStates();
	}

	private void multiLevelDataGridViewHolidayGroup_RowDoubleClick(object sender,
		MultiLevelDataGridViewRowEventArgs e) {
		ShowSelectedItemDetail();
	}

	private void multiLevelDataGridViewHolidayGroup_ColumnWidthChanged(object? sender,
		DataGridViewColumnEventArgs e) {
		IZaldeTiaApp.Instance.Configuration.SaveTableConfig(HOLIDAY_GROUP_TABLE_ID,
			multiLevelDataGridViewHolidayGroup.Config);
	}

	private void ShowSelectedItemDetail() {
		var item = ScreenUtils.GetSingleSelectedItem<HolidayGroupEntity>(multiLevelDataGridViewHolidayGroup,
			_dataGridFiller);
		// Checking Enabled makes double-click follow the Detail button's single-selection rule.
		if (!buttonDetail.Enabled || item == null) return;
		_detailScreen = new HolidayGroupDetailScreen(item, this);
		BaseForm.SwitchScreen(_detailScreen, false);
	}

	#endregion

	#region Data update

	private void App_DataChanged(object sender, DataChangedEventArgs e) {
		// Skips changes raised by this screen, changes not involving holiday groups, and events
		// that arrive before the window handle exists.
		if (sender == this || !e.IsEntityTypeChanged<HolidayGroupEntity>() || !IsHandleCreated) return;

		_dataUpdateQueue.Process(e);
	}

	private async Task UpdateData(DataChangedEventArgs e) {
		// Taken before the fillers change, so the same rows can be reselected after the refresh.
		var selectionSnapshot = multiLevelDataGridViewHolidayGroup.MakeSelectionSnapshot();

		// Captured before the top-level filler applies the change.
		var addedGroups = e.GetChangedEntities<HolidayGroupEntity>(DataChangeType.ADDITION).ToList();
		ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);
		for (var index = 0; index < _dataGridFiller.RowCount; index++) {
			// Rows without a sub-filler are skipped, holiday count included.
			var filler = await _dataGridFiller.GetSubDataGridFillerAsync(index);
			if (filler == null) continue;

			// Only the group's own holidays; a group added by this change has just loaded them.
			var group = _dataGridFiller.GetSourceEntity(index)!;
			if (!addedGroups.Contains(group))
				ScreenUtils.UpdateDataGridFillerAfterDataChange(filler, e, h => h.Group.Id == group.Id);
			await _dataGridFiller.RefreshHolidaysCountAsync(index);
		}

		await multiLevelDataGridViewHolidayGroup.RefreshDataAsync(selectionSnapshot);
		UpdateControlsStates();
	}

	#endregion

	#region Clean-up

	protected override void Dispose(bool disposing) {
		if (disposing) {
			// Unsubscribing stops the app-wide event from reaching this disposed control.
			IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
			_dataUpdateQueue.Dispose();

			if (components != null) {
				components.Dispose();
			}
		}

		base.Dispose(disposing);
	}

	#endregion

	#region Component Designer generated code

	private void InitializeComponent() {
		var tableConfig = new TableConfig();
		panelControls = new Panel();
		buttonNew = new Button();
		buttonDetail = new Button();
		multiLevelDataGridViewHolidayGroup = new MultiLevelDataGridView();
		buttonDelete = new Button();
		panelControls.SuspendLayout();
		SuspendLayout();
		// 
		// panelControls
		// 
		panelControls.Controls.Add(buttonDelete);
		panelControls.Controls.Add(buttonNew);
		panelControls.Controls.Add(buttonDetail);
		panelControls.Dock = DockStyle.Top;
		panelControls.Location = new Point(0, 0);
		panelControls.Name = "panelControls";
		panelControls.Size = new Size(659, 50);
		panelControls.TabIndex = 0;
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
		// multiLevelDataGridViewHolidayGroup
		// 
		multiLevelDataGridViewHolidayGroup.Config = tableConfig;
		multiLevelDataGridViewHolidayGroup.DataGridFiller = null;
		multiLevelDataGridViewHolidayGroup.Dock = DockStyle.Fill;
		multiLevelDataGridViewHolidayGroup.Location = new Point(0, 50);
		multiLevelDataGridViewHolidayGroup.Name = "multiLevelDataGridViewHolidayGroup";
		multiLevelDataGridViewHolidayGroup.Size = new Size(659, 431);
		multiLevelDataGridViewHolidayGroup.TabIndex = 1;
		multiLevelDataGridViewHolidayGroup.RowDoubleClick += multiLevelDataGridViewHolidayGroup_RowDoubleClick;
		multiLevelDataGridViewHolidayGroup.SelectionChanged += multiLevelDataGridViewHolidayGroup_SelectionChanged;
		multiLevelDataGridViewHolidayGroup.ColumnWidthChanged += multiLevelDataGridViewHolidayGroup_ColumnWidthChanged;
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
		// HolidayGroupListScreen
		// 
		AutoScaleDimensions = new SizeF(7F, 15F);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(multiLevelDataGridViewHolidayGroup);
		Controls.Add(panelControls);
		Name = "HolidayGroupListScreen";
		Size = new Size(659, 481);
		panelControls.ResumeLayout(false);
		ResumeLayout(false);
	}

	#endregion

	/// <summary>
	/// Key for the column layout, which is loaded on first load and saved on each column width
	/// change.
	/// </summary>
	private static readonly string HOLIDAY_GROUP_TABLE_ID = "holiday-group-list";

	private readonly HolidayGroupDataGridFiller _dataGridFiller;
	private readonly DataUpdateQueue _dataUpdateQueue;

	/// <summary>
	/// The last detail screen opened; LoadDataAsync uses it to reselect its entity.
	/// </summary>
	private IEntityScreen<HolidayGroupEntity> _detailScreen = null;

	private IContainer components = null;

	private Panel panelControls;
	private MultiLevelDataGridView multiLevelDataGridViewHolidayGroup;
	private Button buttonDetail;
	private Button buttonNew;
	private Button buttonDelete;
}
