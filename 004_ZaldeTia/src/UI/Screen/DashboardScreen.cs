/*
 * Loads the first stored dashboard and its widget records under a read lock, then builds a live
 * widget for each record on the widget holder. The user's create, move, resize and remove actions
 * are saved under a write lock and sent out as data-change notifications. Changes made elsewhere
 * arrive through a DataUpdateQueue and reach UpdateData, which rebuilds the affected widgets. A
 * private list of wrappers pairs each on-screen widget with its stored entity, and every handler
 * uses it for lookups. BaseForm must be set before LoadDataAsync runs.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component.Widget;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using ZaldeTia.UI.Widget;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZaldeTia.UI.Screen;

[ToolboxItem(false)]
public partial class DashboardScreen : UserControl, IScreen
{
    /// <summary>
    /// Host form. LoadDataAsync subscribes to its PreviewKeyUp, so this must be assigned before
    /// loading starts.
    /// </summary>
    public IFormBase BaseForm { get; set; } = null;

    public UserControl UserControl => this;

    /// <summary>
    /// Null until loading. After that it is either the first stored dashboard or a new, unsaved
    /// entity (IsNew) that is saved together with the first created widget.
    /// </summary>
    private DashboardEntity _dashboardEntity;
    /// <summary>
    /// Set only after a load finishes without error, so a failed load returns early and leaves this
    /// false.
    /// </summary>
    private bool _loaded = false;

    /// <summary>
    /// Each entry links a holder widget to its entity. Lookups compare references, not values.
    /// </summary>
    private readonly List<WidgetWrapper> _widgets = new();
    private readonly DataUpdateQueue _dataUpdateQueue;

    public DashboardScreen()
    {
        InitializeComponent();

        _dashboardEntity = null;

        // The queue hands change notifications from other sources to UpdateData.
        _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);

        // Context-menu actions offered on each widget in the holder; the holder calls back with
        // the clicked widget.
        widgetsHolderDashboard.WidgetActions.Add(new WidgetAction("Options", OptionsWidgetMenuItemClicked));
        widgetsHolderDashboard.WidgetActions.Add(new WidgetAction("Remove", RemoveWidgetMenuItemClicked));
    }

    public async Task LoadDataAsync()
    {
        if (_loaded) return;

        BaseForm.PreviewKeyUp += BaseForm_PreviewKeyUp;

        _dashboardEntity = null;

        Exception exception = null;
        // The work runs while the loading dialog is shown. Exceptions are stored in a local and
        // reported after the await instead of escaping the lambda.
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.READ, () =>
                {
                    // Asks for at most one dashboard. When none exists, a new entity is created in
                    // memory only and no widget records are read.
                    var dashboards = IZaldeTiaApp.Instance.DataManager.GetDashboardList(null, default, default, 1);
                    if (dashboards.Count == 0) _dashboardEntity = DashboardEntity.CreateNew();
                    else
                    {
                        _dashboardEntity = dashboards[0];

                        var widgets = IZaldeTiaApp.Instance.DataManager.GetWidgetList(new WidgetEntity.Filters
                        {
                            DashboardId = _dashboardEntity.Id
                        }, default, default, -1);
                        foreach (var widget in widgets)
                        {
                            _widgets.Add(new WidgetWrapper(widget));
                        }
                    }
                });
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Loading the dashboard");
        if (exception != null)
        {
            ScreenUtils.ShowErrorMessageBox("Loading of data failed: " + exception.Message);
            return;
        }

        // The column count comes from the dashboard's Width and is set before any widget is
        // placed.
        widgetsHolderDashboard.ChangeColumnCount(_dashboardEntity.Width);

        var widgetRegistry = WidgetTypeRegistry.Instance;
        foreach (var widgetWrapper in _widgets)
        {
            var widgetConfig = widgetWrapper.WidgetConfiguration;
            // Widgets are built outside the lock, from the wrappers filled in above.
            widgetWrapper.Widget = AddWidgetToHolder(widgetConfig);
        }

        _loaded = true;

        // Subscribed only after a successful load, so UpdateData never runs while _dashboardEntity
        // is null.
        IZaldeTiaApp.Instance.DataChanged += App_DataChanged;
    }

    private IWidget AddWidgetToHolder(WidgetEntity widgetEntity)
    {
        // An unregistered TypeId falls back to the blank type, so the record still takes up its
        // rectangle on the holder.
        var widgetType = WidgetTypeRegistry.Instance.GetValueOrDefault(widgetEntity.TypeId, WidgetTypes.BLANK);
        var widget = widgetType.CreateWidget(widgetEntity.ConfigJson);
        widgetsHolderDashboard.AddWidget(widget, widgetEntity.Rectangle, widgetEntity.Title);
        return widget;
    }

    private void toolStripButtonAdd_Click(object sender, EventArgs e)
    {
        widgetsHolderDashboard.EnterWidgetCreateMode();
    }

    private void toolStripButtonSettings_Click(object sender, EventArgs e)
    {
        var dialog = new DashboardSettingsDialog(_dashboardEntity, widgetsHolderDashboard.GetMinimalColumnCount());
        WindowManager.Instance.ShowAsDialog(dialog);

        // Runs after the modal dialog closes, however it was closed. The dialog's DisplayedEntity
        // replaces the local dashboard, and its Width is applied again.
        _dashboardEntity = dialog.DisplayedEntity;
        widgetsHolderDashboard.ChangeColumnCount(_dashboardEntity.Width);
    }

    /// <summary>
    /// When this fires, the widget is already on the holder; this handler builds and saves its
    /// record.
    /// </summary>
    private async void widgetsHolderDashboard_WidgetCreated(object sender, WidgetCreatedEventArgs e)
    {
        var editableWidgetConfig = WidgetEntity.CreateNew()
            .AsEditable()
            .SetTitle(e.Title)
            .SetRectangle(e.Rectangle)
            .SetTypeId(e.Widget.Type.Id)
            .SetDashboard(_dashboardEntity);

        Exception exception = null;
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.WRITE, () =>
                {
                    var args = new DataChangedEventArgs();
                    var dataManager = IZaldeTiaApp.Instance.DataManager;
                    // A dashboard created in memory at load time is saved here first, inside the
                    // same write lock, before the widget record that references it.
                    if (_dashboardEntity.IsNew)
                    {
                        _dashboardEntity.AsEditable().Save(dataManager);
                        args.AddChangedEntity(_dashboardEntity, DataChangeType.ADDITION);
                    }
                    editableWidgetConfig.Save(dataManager);
                    args.AddChangedEntity(editableWidgetConfig.BaseEntity, DataChangeType.ADDITION);
                    // Sent with this screen as sender. App_DataChanged drops self-sent events, so
                    // the widget just created is not added a second time.
                    this.NotifyDataChange(args);
                });
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Saving");
        if (exception != null)
        {
            ScreenUtils.ShowErrorMessageBox("An error occurred during saving: " + exception.Message);
            return;
        }

        _widgets.Add(new WidgetWrapper(e.Widget, editableWidgetConfig.BaseEntity));
    }

    private async void widgetsHolderDashboard_WidgetMovedOrResized(object sender, WidgetRectangleEventArgs e)
    {
        // Events for widgets that are not tracked are ignored.
        var widgetWrapper = _widgets.Find((wrapper) => wrapper.Widget == e.Widget);
        if (widgetWrapper == null) return;
        var editableWidgetConfig = widgetWrapper.WidgetConfiguration
            .AsEditable()
            .SetRectangle(e.Rectangle);

        Exception exception = null;
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.WRITE, () =>
                {
                    editableWidgetConfig.Save(IZaldeTiaApp.Instance.DataManager);
                    // Moves and resizes share this path; only the rectangle changes, and it is
                    // reported as a modification.
                    this.NotifyDataChange(editableWidgetConfig.BaseEntity, DataChangeType.MODIFICATION);
                });
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Saving");
        if (exception != null)
        {
            ScreenUtils.ShowErrorMessageBox("An error occurred during saving: " + exception.Message);
            return;
        }
    }


    private void OptionsWidgetMenuItemClicked(IWidget widget)
    {
        // A widget missing from the wrapper list is treated as an invalid state and throws.
        var widgetWrapper = _widgets.Find((wrapper) => wrapper.Widget == widget) ?? throw new InvalidOperationException("Widget does not exist.");

        // The dialog gets a callback that asks the holder whether a rectangle is empty, with this
        // widget passed along.
        var dialog = new WidgetSettingsDialog(widgetWrapper.WidgetConfiguration, (Rectangle rect) => widgetsHolderDashboard.IsPlaceEmpty(rect, widget));
        WindowManager.Instance.ShowAsDialog(dialog);
    }

    private async void RemoveWidgetMenuItemClicked(IWidget widget)
    {
        var widgetWrapper = _widgets.Find((wrapper) => wrapper.Widget == widget) ?? throw new InvalidOperationException("Widget does not exist.");
        var widgetConfig = widgetWrapper.WidgetConfiguration;

        var args = new DataChangedEventArgs();
        // The wrapper and the holder widget are removed only when DeleteEntityAsync returns true.
        if (!await ScreenUtils.DeleteEntityAsync(() =>
        {
            widgetConfig.Delete(IZaldeTiaApp.Instance.DataManager);
            args.AddChangedEntity(widgetConfig, DataChangeType.REMOVAL);
        }, this, args, "Widget", widgetConfig.Title)) return;

        _widgets.Remove(widgetWrapper);
        widgetsHolderDashboard.RemoveWidget(widget);
    }

    private void DashboardScreen_Resize(object sender, EventArgs e)
    {
        // Integer division makes the left side a whole number. For example, a width of 60 with 60
        // columns gives 1, which is below 1.1, so adding and drag-drop are turned off; 546 with 10
        // columns gives 54, which keeps them on.
        bool lowSpace = widgetsHolderDashboard.Width / widgetsHolderDashboard.ColumnCount < 1.1;
        toolStripButtonAdd.Enabled = !lowSpace;
        widgetsHolderDashboard.AllowDragDrop = !lowSpace;
    }

    private void BaseForm_PreviewKeyUp(object sender, KeyEventArgs e)
    {
        // Escape leaves create mode, and Handled keeps the key from being processed further.
        if (widgetsHolderDashboard.IsInCreateMode && e.KeyData == Keys.Escape)
        {
            e.Handled = true;
            widgetsHolderDashboard.LeaveWidgetCreateMode();
        }
    }

    private void App_DataChanged(object sender, DataChangedEventArgs e)
    {
        // Ignores this screen's own notifications and any that arrive before the control has a
        // window handle.
        if (sender == this || !IsHandleCreated) return;
        _dataUpdateQueue.Process(e);
    }

    private void UpdateData(DataChangedEventArgs e)
    {
        if (e.IsEntityTypeChanged<DashboardEntity>())
        {
            // Applies the Width of the locally held dashboard entity.
            widgetsHolderDashboard.ChangeColumnCount(_dashboardEntity.Width);
        }
        if (e.IsEntityTypeChanged<WidgetEntity>())
        {
            // Removals are matched by entity reference. Records that are not tracked are skipped.
            foreach (var widget in e.GetChangedEntities<WidgetEntity>(DataChangeType.REMOVAL))
            {
                var widgetWrapper = _widgets.Where((w) => w.WidgetConfiguration == widget).FirstOrDefault();
                if (widgetWrapper == null) continue;

                _widgets.Remove(widgetWrapper);
                if (widgetWrapper.Widget != null)
                {
                    widgetsHolderDashboard.RemoveWidget(widgetWrapper.Widget);
                }

            }
            foreach (var widgetConfig in e.GetChangedEntities<WidgetEntity>(DataChangeType.MODIFICATION))
            {
                var widgetWrapper = _widgets.Where((w) => w.WidgetConfiguration == widgetConfig).FirstOrDefault();
                // A modified record that is not tracked gets a new wrapper, so it appears on the
                // holder.
                if (widgetWrapper == null)
                {
                    widgetWrapper = new WidgetWrapper(widgetConfig);
                    _widgets.Add(widgetWrapper);
                }

                // The widget is rebuilt from scratch (remove, then add) so that a changed type,
                // configuration, title or rectangle all take effect.
                if (widgetWrapper.Widget != null)
                {
                    widgetsHolderDashboard.RemoveWidget(widgetWrapper.Widget);
                }
                widgetWrapper.Widget = AddWidgetToHolder(widgetConfig);
            }

            // Each added record gets a new widget and a new wrapper; nothing is looked up first.
            foreach (var widgetConfig in e.GetChangedEntities<WidgetEntity>(DataChangeType.ADDITION))
            {
                var widget = AddWidgetToHolder(widgetConfig);
                _widgets.Add(new WidgetWrapper(widget, widgetConfig));
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            // BaseForm may still be null if loading never ran.
            if (BaseForm != null) BaseForm.PreviewKeyUp -= BaseForm_PreviewKeyUp;
            _dataUpdateQueue.Dispose();
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The single-argument constructor leaves Widget null until a holder widget is created for the
    /// record.
    /// </summary>
    private class WidgetWrapper
    {
        public IWidget Widget;
        public WidgetEntity WidgetConfiguration;

        public WidgetWrapper(IWidget widget, WidgetEntity widgetConfiguration)
        {
            Widget = widget;
            WidgetConfiguration = widgetConfiguration;
        }

        public WidgetWrapper(WidgetEntity widgetConfiguration)
        {
            WidgetConfiguration = widgetConfiguration;
        }
    }
}
