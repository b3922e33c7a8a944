/*
 * Shows the downloader tasks that belong to one owner, given by an id and an entity type, in a
 * multi-level grid. It lets the user open, create, delete or run at once a single selected task.
 * LoadDataAsync fills and binds the grid on first show; when the list is shown again after a
 * detail screen, it only reselects the entity. App-wide DataChanged events from other senders are
 * filtered to this owner's tasks and passed to a DataUpdateQueue. The queue calls UpdateData,
 * which patches the filler and refreshes the grid while keeping the selection.
 */
using System.ComponentModel;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Component;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Dialog
{
    [ToolboxItem(false)]
    public class DownloaderTaskListDialog : UserControl, IScreen, ICloseableScreen
    {
        /// <summary>
        /// Key under which the grid's column layout is read from and saved to the app
        /// configuration.
        /// </summary>
        private static readonly string TASKS_TABLE_ID = "tasks-list";

        private readonly DownloaderTaskDataGridFiller _dataGridFiller;
        private readonly DataUpdateQueue _dataUpdateQueue;
        /// <summary>
        /// Stays -1, with a null filler, when only the private constructor runs; the public
        /// constructor sets both.
        /// </summary>
        private readonly long _entityId = -1L;
        private readonly ZaldeTia.API.Entity.EntityType _entityType;

        /// <summary>
        /// Set whenever a detail screen is opened; non-null tells LoadDataAsync that this is a
        /// return from that screen, not a first load.
        /// </summary>
        private IEntityScreen<ZaldeTia.API.Entity.DownloaderTaskEntity> _detailScreen = null;

        private Panel panelControls;
        private MultiLevelDataGridView multiLevelDataGridViewTasks;
        private Button buttonDetail;
        private Button buttonNew;
        private Button buttonDelete;
        private Button buttonRunNow;
        private IContainer components = null;

        public System.Windows.Forms.UserControl UserControl => this;

        public IFormBase BaseForm { get; set; } = null;

        /// <summary>
        /// Builds the controls and the update queue, which is given UpdateData as the work to run
        /// for each queued change.
        /// </summary>
        private DownloaderTaskListDialog()
        {
            InitializeComponent();
            _dataGridFiller = null;
            _dataUpdateQueue = new(this, UpdateData);
        }

        public DownloaderTaskListDialog(long Id, EntityType type) : this()
        {
            _entityId = Id;
            _entityType = type;
            _dataGridFiller = new(_entityId, _entityType);
        }

        public async Task LoadDataAsync()
        {
            this.BaseForm.FormMode = FormMode.BASIC;
            this.BaseForm.ScreenTitle = $"Downloader tasks";

            // The grid is already bound and subscribed here, so only the selection is restored;
            // the field is passed by ref to ReselectEntity.
            if (_detailScreen != null)
            {
                ScreenUtils.ReselectEntity<ZaldeTia.API.Entity.DownloaderTaskEntity>(multiLevelDataGridViewTasks, ref _detailScreen);
                UpdateControlsStates();
                return;
            }

            // A failed load closes the screen before DataChanged is subscribed or the grid is
            // bound.
            if (!await Utils.LoadDataGridFiller(_dataGridFiller))
            {
                CloseScreen();
                return;
            }

            // Reached only on the first load, so the handler is added once; Dispose removes it.
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

            multiLevelDataGridViewTasks.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(TASKS_TABLE_ID);
            multiLevelDataGridViewTasks.DataGridFiller = _dataGridFiller;

            UpdateControlsStates();
        }

        public Task<bool> PrepareCloseAsync() => Task.FromResult(true);

        public void CloseScreen() => BaseForm.CloseForm();

        private void UpdateControlsStates()
        {
            // Detail, Delete and Run now need exactly one row; zero or several selected rows
            // disable all three, and New is never disabled here.
            bool single = multiLevelDataGridViewTasks.SelectedIndices.Count == 1;
            buttonDetail.Enabled = single;
            buttonDelete.Enabled = single;
            buttonRunNow.Enabled = single;
        }

        private void ShowSelectedItemDetail()
        {
            var task = ScreenUtils.GetSingleSelectedItem<ZaldeTia.API.Entity.DownloaderTaskEntity>(multiLevelDataGridViewTasks, _dataGridFiller);
            if (task == null) return;

            _detailScreen = new Screen.DownloaderTaskDetailScreen(task, this);
            BaseForm.SwitchScreen(_detailScreen, false, true);
        }

        private void buttonDetail_Click(object sender, EventArgs e)
        {
            ShowSelectedItemDetail();
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            // A new task is opened with NEW_ENTITY_ID under the same owner id and type this list
            // was built for.
            _detailScreen = new Screen.DownloaderTaskDetailScreen(Entity.NEW_ENTITY_ID, _entityId, _entityType, false, this);
            BaseForm.SwitchScreen(_detailScreen, false, true);
        }

        private async void buttonDelete_Click(object sender, EventArgs e)
        {
            var task = ScreenUtils.GetSingleSelectedItem<ZaldeTia.API.Entity.DownloaderTaskEntity>(multiLevelDataGridViewTasks, _dataGridFiller);
            if (task == null) return;

            var dataChangedEventArgs = new DataChangedEventArgs();

            // The delete work and the REMOVAL record go in as one lambda; if DeleteEntityAsync
            // returns false, the grid is left as it was.
            if (!await ScreenUtils.DeleteEntityAsync(() =>
            {
                task.Delete(IZaldeTiaApp.Instance.DataManager);
                dataChangedEventArgs.AddChangedEntity<DownloaderTaskEntity>(task, DataChangeType.REMOVAL);
            }, this, dataChangedEventArgs, "Task", task.Name))
                return;

            _dataGridFiller.Remove(task);

            multiLevelDataGridViewTasks.RefreshData();
            UpdateControlsStates();
        }

        private async void buttonRunNow_Click(object sender, EventArgs e)
        {
            var task = ScreenUtils.GetSingleSelectedItem<ZaldeTia.API.Entity.DownloaderTaskEntity>(multiLevelDataGridViewTasks, _dataGridFiller);
            if (task == null) return;

            // Taken before the save so the same row can be reselected after the re-sort below.
            ISelectionSnapshot selectionSnapshot = multiLevelDataGridViewTasks.MakeSelectionSnapshot();
            // The last run is set to DateTime.MinValue on an editable copy, which is then saved
            // under a write lock behind a loading dialog.
            EditableDownloaderTaskEntity editableTask = task.AsEditable().SetLastRun(DateTime.MinValue);
            await LoadingDialog.ShowLoading(() => Utils.ExecuteInLock(LockType.WRITE, () =>
            {
                editableTask.Save(IZaldeTiaApp.Instance.DataManager);
                EntityUtils.NotifyDataChange(this, task, DataChangeType.MODIFICATION);
            }),
                "Starting task"
            );

            // Sorted again because the changed last-run value can move the row; only then is the
            // grid refreshed.
            _dataGridFiller.Sorter.Sort();

            await multiLevelDataGridViewTasks.RefreshDataAsync(selectionSnapshot);
            UpdateControlsStates();

            // The downloader is started only after the save and the refresh are done.
            AsyncDataDownloader.Instance.Start();
        }

        private void multiLevelDataGridViewTasks_RowDoubleClick(object sender, MultiLevelDataGridViewRowEventArgs e)
        {
            ShowSelectedItemDetail();
        }

        private void multiLevelDataGridViewTasks_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
        {
            UpdateControlsStates();
        }

        private void multiLevelDataGridViewTasks_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Each width change writes the whole grid config back under TASKS_TABLE_ID.
            IZaldeTiaApp.Instance.Configuration.SaveTableConfig(TASKS_TABLE_ID, multiLevelDataGridViewTasks.Config);
        }

        private void App_DataChanged(object sender, DataChangedEventArgs e)
        {
            // Ignores events this screen raised itself and those that arrive before the control's
            // handle exists.
            if (sender == this) return;
            if (!this.IsHandleCreated) return;

            // Where is lazy, so IsDownloaderTaskEntityRelevant runs when Any is called; the event
            // is dropped if no task belongs to this owner.
            var changed = e.GetChangedEntities<DownloaderTaskEntity>().Where(IsDownloaderTaskEntityRelevant);
            if (!changed.Any()) return;
            if (!this.IsHandleCreated) return;

            _dataUpdateQueue.Process(e);
        }

        private async Task UpdateData(DataChangedEventArgs e)
        {
            // Run through the queue; the snapshot keeps the user's selection across the refresh.
            var selectionSnapshot = multiLevelDataGridViewTasks.MakeSelectionSnapshot();

            ScreenUtils.UpdateDataGridFillerAfterDataChange<DownloaderTaskEntity>(_dataGridFiller, e, IsDownloaderTaskEntityRelevant);
            await multiLevelDataGridViewTasks.RefreshDataAsync(selectionSnapshot);

            UpdateControlsStates();
        }

        private bool IsDownloaderTaskEntityRelevant(DownloaderTaskEntity entity)
        {
            // Both must match: for example, a task with the same type but EntityId 7 is not
            // relevant to a list built for id 5.
            return entity.EntityType == _entityType && (long)entity.EntityId == _entityId;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handler keeps the app-wide event from calling into this control
                // after disposal.
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
                _dataUpdateQueue.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the buttons New, Detail, Delete and Run now in a panel docked at the top and fills
        /// the rest with the grid. The grid's events are wired here, and its filler stays null
        /// until LoadDataAsync sets it.
        /// </summary>
        private void InitializeComponent()
        {
            panelControls = new Panel();
            buttonNew = new Button();
            buttonDetail = new Button();
            multiLevelDataGridViewTasks = new MultiLevelDataGridView();
            buttonDelete = new Button();
            buttonRunNow = new Button();
            panelControls.SuspendLayout();
            SuspendLayout();
            panelControls.Controls.Add(buttonNew);
            panelControls.Controls.Add(buttonRunNow);
            panelControls.Controls.Add(buttonDelete);
            panelControls.Controls.Add(buttonDetail);
            panelControls.Dock = DockStyle.Top;
            panelControls.Location = new Point(0, 0);
            panelControls.Name = "panelControls";
            panelControls.Size = new Size(659, 50);
            panelControls.TabIndex = 0;
            buttonNew.Location = new Point(11, 14);
            buttonNew.Name = "buttonNew";
            buttonNew.Size = new Size(75, 23);
            buttonNew.TabIndex = 0;
            buttonNew.Text = "New";
            buttonNew.UseVisualStyleBackColor = true;
            buttonNew.Click += buttonNew_Click;
            buttonDetail.Location = new Point(92, 14);
            buttonDetail.Name = "buttonDetail";
            buttonDetail.Size = new Size(75, 23);
            buttonDetail.TabIndex = 1;
            buttonDetail.Text = "Detail";
            buttonDetail.UseVisualStyleBackColor = true;
            buttonDetail.Click += buttonDetail_Click;
            multiLevelDataGridViewTasks.DataGridFiller = null;
            multiLevelDataGridViewTasks.Dock = DockStyle.Fill;
            multiLevelDataGridViewTasks.Location = new Point(0, 50);
            multiLevelDataGridViewTasks.Name = "multiLevelDataGridViewTasks";
            multiLevelDataGridViewTasks.Size = new Size(659, 431);
            multiLevelDataGridViewTasks.TabIndex = 1;
            multiLevelDataGridViewTasks.RowDoubleClick += multiLevelDataGridViewTasks_RowDoubleClick;
            multiLevelDataGridViewTasks.SelectionChanged += multiLevelDataGridViewTasks_SelectionChanged;
            multiLevelDataGridViewTasks.ColumnWidthChanged += multiLevelDataGridViewTasks_ColumnWidthChanged;
            buttonDelete.Location = new Point(173, 14);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new Size(75, 23);
            buttonDelete.TabIndex = 1;
            buttonDelete.Text = "Delete";
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += buttonDelete_Click;
            buttonRunNow.Location = new Point(254, 14);
            buttonRunNow.Name = "buttonRunNow";
            buttonRunNow.Size = new Size(75, 23);
            buttonRunNow.TabIndex = 1;
            buttonRunNow.Text = "Run now";
            buttonRunNow.UseVisualStyleBackColor = true;
            buttonRunNow.Click += buttonRunNow_Click;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(multiLevelDataGridViewTasks);
            Controls.Add(panelControls);
            Name = "DownloaderTaskListDialog";
            Size = new Size(659, 481);
            panelControls.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
