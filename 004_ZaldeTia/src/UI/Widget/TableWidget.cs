using Newtonsoft.Json.Linq;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using ZaldeTia.UI.Widget;
using ZaldeTia.UI.Widget.Settings;
using ZaldeTia.UI.Widget.Table;
using System.ComponentModel;

namespace ZaldeTia.UI.Widget {
    /// <summary>
    /// A widget displaying a tabular data.
    /// </summary>
    [ToolboxItem(false)]
    public class TableWidget : UserControl, IWidget {
        private readonly string _configJson;

        private readonly TableWidgetConfig? _config;

        private readonly TableWidgetType? _tableType;

        private TableWidgetHandler? _handler;

        private readonly DataUpdateQueue _dataUpdateQueue;

        private MultiLevelDataGridView multiLevelDataGridView;

        /// <summary>
        /// Underlying user control to host in the UI.
        /// </summary>
        public UserControl UserControl { get => this; }

        /// <summary>
        /// Type of the widget.
        /// </summary>
        public WidgetType Type { get => WidgetTypes.TABLE; }

        /// <summary>
        /// Configuration JSON of the widget.
        /// </summary>
        public string ConfigJson { get => _configJson; }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        /// <summary>
        /// Basic initialization for a widget.
        /// </summary>
        private TableWidget() {
            InitializeComponent();

            // The parameterless constructor is only chained from the public one, which replaces
            // these placeholders.
            _configJson = null!;
            _config = null!;
            _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);
        }

        /// <summary>
        /// Create a widget displaying a tabular data.
        /// </summary>
        /// <param name="config">Tabular widget configuration JSON</param>
        /// <exception cref="ArgumentNullException"></exception>
        public TableWidget(string config) : this() {
            if (config is null) throw new ArgumentNullException(nameof(config));

            _configJson = config;
            // Parsing throws for malformed JSON; a null result is turned into an
            // ArgumentException.
            _config = JObject.Parse(config).ToObject<TableWidgetConfig>()
                ?? throw new ArgumentException($"Argument {nameof(config)} can not be parsed correctly.");
            // The result may be null for an unknown id; LoadDataAsync then leaves the widget
            // blank.
            _tableType = TableWidgetType.GetTypeById(_config.TypeId);
        }

        /// <summary>
        /// Load all widget's data asynchronously.
        /// </summary>
        /// <returns>Nothing.</returns>
        public async Task LoadDataAsync() {
            // With an unrecognized type id the widget stays an empty grid and never subscribes to
            // data changes, so it will not refresh later either.
            if (_tableType == null) {
                // unrecognized type - display a dummy widget
                return;
            }

            _handler = _tableType.CreateHandler(_config!);
            // A handler that needs a parent entity but still has the placeholder id shows nothing
            // until the entity is chosen; no subscription is made here.
            if (_handler == null || (_handler.HasParentEntity && _config!.EntityId == Entity.NEW_ENTITY_ID)) {
                // nothing selected or not implemented (dummy tabular widget)
                return;
            }

            IDataGridFiller? filler = await _handler.GetDataGridFillerAsync();
            // A null filler means the parent entity was not found; the widget stays empty and
            // unsubscribed.
            if (filler == null) {
                // parent entity does not exists - leave widget empty
                return;
            }

            await Utils.LoadDataGridFiller(filler);
            // Unsubscribing first keeps exactly one handler attached, because this method runs
            // again after every failed update or reload.
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;
            multiLevelDataGridView.DataGridFiller = filler;
            // Actions from an earlier load are cleared so reloading does not add the same row
            // actions twice.
            multiLevelDataGridView.RowContextMenuActions.Clear();
            _handler.SetupContextMenuActions(multiLevelDataGridView);
        }

        private void App_DataChanged(object? sender, DataChangedEventArgs e) {
            // Changes raised by this widget itself are ignored, and nothing is queued before the
            // window handle exists, since the queue works through this control.
            if (sender == this || !IsHandleCreated || _tableType?.ShouldRefreshData(e) != true) {
                // no need to update widget
                return;
            }
            _dataUpdateQueue.Process(e);
        }

        private async Task UpdateData(DataChangedEventArgs e) {
            if (_handler != null) {
                try {
                    // The selection is captured before the handler mutates the filler so the
                    // refresh can restore it afterwards.
                    ISelectionSnapshot snapshot = multiLevelDataGridView.MakeSelectionSnapshot();
                    bool needRefresh = await _handler.UpdateData(e);
                    if (needRefresh) {
                        await multiLevelDataGridView.RefreshDataAsync(snapshot);
                    }
                }
                catch {
                    // exception occured during data update - delete all data and reload
                    await LoadDataAsync();
                    // Pending changes are dropped after a full reload, because the reloaded data
                    // already reflects them.
                    _dataUpdateQueue.Clear();
                }
            }
            else {
                // no filler loaded - load it again (e.g. entity has been created)
                await LoadDataAsync();
                // With no handler yet, a change such as creating the parent entity may now make
                // the widget loadable, so a full load is attempted.
                _dataUpdateQueue.Clear();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // The app-wide event holds a reference to this control; detaching here lets a
                // disposed widget be collected and stop receiving updates.
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
                _dataUpdateQueue.Dispose();
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Code generated by the designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            multiLevelDataGridView = new MultiLevelDataGridView();
            SuspendLayout();
            // 
            // multiLevelDataGridView
            // 
            multiLevelDataGridView.DataGridFiller = null;
            multiLevelDataGridView.Dock = DockStyle.Fill;
            multiLevelDataGridView.Location = new Point(0, 0);
            multiLevelDataGridView.Name = "multiLevelDataGridView";
            multiLevelDataGridView.Size = new Size(495, 349);
            multiLevelDataGridView.TabIndex = 0;
            // 
            // TableWidget
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(multiLevelDataGridView);
            Name = "TableWidget";
            Size = new Size(495, 349);
            ResumeLayout(false);
        }

        #endregion
    }
}
