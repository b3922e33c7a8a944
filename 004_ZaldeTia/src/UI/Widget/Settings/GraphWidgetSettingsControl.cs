/*
 * Lets the user pick one saved graph for a graph widget and writes that choice back as JSON. The
 * constructor parses the existing config. LoadDataAsync fills the combo box with graphs read under
 * a read lock behind a loading dialog, then preselects the configured graph. IsDataChanged,
 * ValidateData and Save all read the combo box's current selection, so LoadDataAsync has to run
 * before them.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.UI.Widget.Settings;

public partial class GraphWidgetSettingsControl : UserControl, IWidgetSettingsControl
{
    public UserControl UserControl => this;

    private GraphWidget.Config _config;
    
    private GraphWidgetSettingsControl()
    {
        InitializeComponent();
        _config = new();
    }

    public GraphWidgetSettingsControl(string config) : this()
    {
        // Malformed JSON already throws from Parse; this throw covers JSON that deserializes to
        // null.
        _config = JObject.Parse(config).ToObject<GraphWidget.Config>() ??
                  throw new ArgumentException("Argument config can not be parsed correctly.");
    }
    
    public async Task LoadDataAsync()
    {
        List<GraphEntity>? graphs = null;
        Exception? exception = null;
        // Exceptions are caught inside the callback and stored, so the error box is shown only
        // after ShowLoading has completed.
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.READ, () =>
                {
                    graphs = IZaldeTiaApp.Instance.DataManager.GetGraphList();
                });
            }
            catch (Exception ex)
            {
                exception = ex;
            }
        });
        
        if (exception != null)
        {
            ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
            return;
        }
        comboBoxGraph.DataSource = graphs;
        // FindIndex gives -1 when no graph has the saved id, which leaves nothing selected, so
        // ValidateData will then reject saving.
        comboBoxGraph.SelectedIndex = graphs!.FindIndex(g => (long)g.Id == _config.GraphId);
    }

    public bool IsDataChanged() => (long?)((GraphEntity?)comboBoxGraph.SelectedItem)?.Id != _config.GraphId;
    
    public void ValidateData()
    {
        if (comboBoxGraph.SelectedItem == null)
            throw new InvalidInputException("Graph has to be selected.");
    }

    public string Save()
    {
        // Relies on ValidateData having ensured a selection; with no selected item the cast yields
        // null and reading Id throws.
        var config = new GraphWidget.Config()
        {
            GraphId = (long)((GraphEntity)comboBoxGraph.SelectedItem!).Id
        };
        return JObject.FromObject(config).ToString();
    }
}
