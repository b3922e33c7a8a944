/*
 * Shows portfolios in a multi-level grid whose sub-grids list positions, with New, Detail and
 * Delete buttons acting on a single selected row. LoadDataAsync fills the grid through a
 * PortfolioDataGridFiller once. On later calls it only reselects the entity the detail screen came
 * back with. After the first successful load the screen subscribes to the application's
 * DataChanged event. Changes raised by other senders pass through a DataUpdateQueue to UpdateData,
 * which patches the filler and refreshes the grid while keeping the selection. Column widths of
 * the main grid and of the position sub-grids are saved to the configuration under two table ids.
 */
using System.ComponentModel;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Screen
{
    [ToolboxItem(false)]
    public class PortfolioListScreen : UserControl, IScreen
    {
        /// <summary>
        /// Configuration key for the main grid's layout; the position key below is shared by every
        /// sub-grid, so all of them use one layout.
        /// </summary>
        private static readonly string PORTFOLIO_TABLE_ID = "portfolio-list";
        private static readonly string POSITION_TABLE_ID = "portfolio-list-position";

        private readonly PortfolioDataGridFiller _portfolioDataGridFiller;
        private readonly DataUpdateQueue _dataUpdateQueue;

        private bool _loaded = false;
        /// <summary>
        /// Set whenever a detail screen is opened; LoadDataAsync uses it on return to reselect the
        /// entity instead of reloading.
        /// </summary>
        private IEntityScreen<PortfolioEntity>? _detailScreen = null;
        /// <summary>
        /// Re-entry guard: setting widths on sibling sub-grids raises their own ColumnWidthChanged,
        /// which would otherwise start the same propagation again.
        /// </summary>
        private bool _ignoreColumnWidthChangedEvent = false;

        public PortfolioListScreen()
        {
            InitializeComponent();
            _portfolioDataGridFiller = new PortfolioDataGridFiller();
            // The queue is bound to this control and hands each processed change to UpdateData.
            _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);

            ContextMenuActionUtils.AddActionsToList(multiLevelDataGridViewPortfolio.RowContextMenuActions, ContextMenuActionUtils.PortfolioActions);
        }

        // IScreen

        public UserControl UserControl { get => this; }

        public IFormBase? BaseForm { get; set; } = null;

        public async Task LoadDataAsync()
        {
            // BaseForm is dereferenced without a check, so it must be assigned before this is
            // called.
            BaseForm!.ScreenTitle = "Portfolio";

            // A return from a detail screen or a repeat visit skips reloading; only the selection
            // and button states are refreshed.
            if (_detailScreen != null || _loaded)
            {
                ScreenUtils.ReselectEntity(multiLevelDataGridViewPortfolio, ref _detailScreen);
                UpdateControlsStates();
                return;
            }

            // On a failed load the form is switched away and _loaded stays false, so the next call
            // tries the full load again.
            if (!await Utils.LoadDataGridFiller(_portfolioDataGridFiller))
            {
                BaseForm.SwitchScreen(null, true, true);
                return;
            }

            _loaded = true;

            // Removing before adding keeps a single subscription when a failed partial update
            // forces this path to run again.
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

            multiLevelDataGridViewPortfolio.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(PORTFOLIO_TABLE_ID);
            multiLevelDataGridViewPortfolio.DataGridFiller = _portfolioDataGridFiller;

            UpdateControlsStates();
        }

        // Controls

        private void UpdateControlsStates()
        {
            // Detail and Delete act on exactly one portfolio, so zero or several selected rows
            // disable both.
            var singleSelected = multiLevelDataGridViewPortfolio.SelectedIndices.Count == 1;

            buttonDetail.Enabled = singleSelected;
            buttonDelete.Enabled = singleSelected;
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            _detailScreen = new PortfolioDetailScreen(Entity.NEW_ENTITY_ID, false, this);
            BaseForm!.SwitchScreen(_detailScreen, false, true);
        }

        private void buttonDetail_Click(object sender, EventArgs e)
        {
            ShowSelectedItemDetail();
        }

        private async void buttonDelete_Click(object sender, EventArgs e)
        {
            var portfolio = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewPortfolio, _portfolioDataGridFiller);
            if (portfolio == null)
                return;

            var dataChangedEventArgs = new DataChangedEventArgs();

            // When DeleteEntityAsync reports false the grid is left as is; otherwise the portfolio
            // is removed from the filler locally rather than reloaded.
            if (!await ScreenUtils.DeleteEntityAsync(() => EntityUtils.DeletePortfolioAsync(portfolio, dataChangedEventArgs).Wait(), this, dataChangedEventArgs, "Portfolio", portfolio.Name))
                return;

            _portfolioDataGridFiller.Remove(portfolio);
            multiLevelDataGridViewPortfolio.RefreshData();
            UpdateControlsStates();
        }

        private void multiLevelDataGridViewPortfolio_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
        {
            UpdateControlsStates();
        }

        private void multiLevelDataGridViewPortfolio_RowDoubleClick(object sender, MultiLevelDataGridViewRowEventArgs e)
        {
            ShowSelectedItemDetail();
        }

        private void multiLevelDataGridViewPortfolio_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            IZaldeTiaApp.Instance.Configuration.SaveTableConfig(PORTFOLIO_TABLE_ID, multiLevelDataGridViewPortfolio.Config);
        }

        private void multiLevelDataGridViewPortfolio_SubGridCreated(object? sender, SubGridEventArgs e)
        {
            // Each new sub-grid gets the shared position layout and the width handler that keeps
            // all sub-grids in step.
            e.SubGridView.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(POSITION_TABLE_ID);
            e.SubGridView.ColumnWidthChanged += subDataGridView_ColumnWidthChanged;

            ContextMenuActionUtils.AddActionsToList(e.SubGridView.RowContextMenuActions, ContextMenuActionUtils.PositionActions);
        }

        private void subDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (_ignoreColumnWidthChangedEvent || sender == null)
                return;

            _ignoreColumnWidthChangedEvent = true;

            // Example: widening column 2 of one sub-grid to 120 sets column 2 of every other
            // sub-grid to 120; grids already at that width, including the sender, are skipped.
            foreach (var subGrid in multiLevelDataGridViewPortfolio.SubGrids)
            {
                if (subGrid.Columns[e.Column.Index].Width != e.Column.Width)
                {
                    subGrid.Columns[e.Column.Index].Width = e.Column.Width;
                }
            }

            var changedGrid = (IMultiLevelDataGridView)sender;
            IZaldeTiaApp.Instance.Configuration.SaveTableConfig(POSITION_TABLE_ID, changedGrid.Config);

            _ignoreColumnWidthChangedEvent = false;
        }

        private void ShowSelectedItemDetail()
        {
            var portfolio = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewPortfolio, _portfolioDataGridFiller);
            // Checking the button state makes a double-click follow the same single-selection rule
            // as the Detail button.
            if (!buttonDetail.Enabled || portfolio == null)
                return;

            _detailScreen = new PortfolioDetailScreen(portfolio, this);
            BaseForm!.SwitchScreen(_detailScreen, false, true);
        }

        // Data Change Event Handler

        private void App_DataChanged(object? sender, DataChangedEventArgs e)
        {
            // Changes this screen raised itself are ignored, and events arriving before the window
            // handle exists are dropped.
            if (sender == this || !IsHandleCreated)
                return;

            _dataUpdateQueue.Process(e);
        }

        private async Task UpdateData(DataChangedEventArgs e)
        {
            try
            {
                // Taken before the filler changes so the refreshed grid can restore what the user
                // had selected.
                var selectionSnapshot = multiLevelDataGridViewPortfolio.MakeSelectionSnapshot();

                var needRefresh = await PortfolioListUpdater.UpdateDataGridFillerAsync(_portfolioDataGridFiller, e);

                // The grid is redrawn only when the updater reports that the filler changed.
                if (needRefresh)
                {
                    await multiLevelDataGridViewPortfolio.RefreshDataAsync(selectionSnapshot);
                    UpdateControlsStates();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occured during the attempt to do partial reload of the screen. Screen will be fully reloaded.\n{ex.Message}", "Error during partial reload", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Clearing _loaded forces LoadDataAsync past its early return into a full reload,
                // and pending queued changes are discarded after it.
                _loaded = false;
                await LoadDataAsync();
                _dataUpdateQueue.Clear();
            }
        }

        // Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the app-wide event from reaching this control after
                // disposal.
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
                _dataUpdateQueue.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private IContainer? components = null;

        private void InitializeComponent()
        {
            TableConfig tableConfig1 = new TableConfig();
            multiLevelDataGridViewPortfolio = new MultiLevelDataGridView();
            panel1 = new Panel();
            buttonNew = new Button();
            buttonDetail = new Button();
            buttonDelete = new Button();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // multiLevelDataGridViewPortfolio
            // 
            multiLevelDataGridViewPortfolio.Config = tableConfig1;
            multiLevelDataGridViewPortfolio.DataGridFiller = null;
            multiLevelDataGridViewPortfolio.Dock = DockStyle.Fill;
            multiLevelDataGridViewPortfolio.Location = new Point(0, 50);
            multiLevelDataGridViewPortfolio.Name = "multiLevelDataGridViewPortfolio";
            multiLevelDataGridViewPortfolio.Size = new Size(655, 355);
            multiLevelDataGridViewPortfolio.TabIndex = 1;
            multiLevelDataGridViewPortfolio.RowDoubleClick += multiLevelDataGridViewPortfolio_RowDoubleClick;
            multiLevelDataGridViewPortfolio.SelectionChanged += multiLevelDataGridViewPortfolio_SelectionChanged;
            multiLevelDataGridViewPortfolio.SubGridCreated += multiLevelDataGridViewPortfolio_SubGridCreated;
            multiLevelDataGridViewPortfolio.ColumnWidthChanged += multiLevelDataGridViewPortfolio_ColumnWidthChanged;
            // 
            // panel1
            // 
            panel1.Controls.Add(buttonDelete);
            panel1.Controls.Add(buttonNew);
            panel1.Controls.Add(buttonDetail);
            panel1.Dock = DockStyle.Top;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(655, 50);
            panel1.TabIndex = 0;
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
            // PortfolioListScreen
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(multiLevelDataGridViewPortfolio);
            Controls.Add(panel1);
            Name = "PortfolioListScreen";
            Size = new Size(655, 405);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        private MultiLevelDataGridView multiLevelDataGridViewPortfolio;
        private Panel panel1;
        private Button buttonNew;
        private Button buttonDetail;
        private Button buttonDelete;
    }
    #endregion
}
