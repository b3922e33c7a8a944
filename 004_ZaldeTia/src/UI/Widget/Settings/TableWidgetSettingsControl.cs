/*
 * Edits a table widget's config: which table type it shows and, for types that need one, which
 * parent entity it belongs to. LoadDataAsync fills the type combo box. Selecting a type creates
 * that type's handler, which decides whether the parent row is visible and supplies its choices.
 * Save serializes the current selections back to JSON, using Entity.NEW_ENTITY_ID as the entity id
 * when the parent row is hidden.
 */
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Dialog;
using ZaldeTia.API;
using ZaldeTia.UI.Widget.Table;

namespace ZaldeTia.UI.Widget.Settings;

[ToolboxItem(false)]
public partial class TableWidgetSettingsControl : UserControl, IWidgetSettingsControl
{
    public UserControl UserControl => this;
    
    private readonly TableWidgetConfig _config;
    /// <summary>
    /// Remembers the last handled type so the selection handler ignores a repeat of the same type
    /// and does not rebuild the handler or parent list.
    /// </summary>
    private TableWidgetType? _selectedType;
    private TableWidgetHandler? _handler;
    
    private TableWidgetSettingsControl()
    {
        InitializeComponent();
        _config = new();
    }

    public TableWidgetSettingsControl(string config) : this()
    {
        _config = JObject.Parse(config).ToObject<TableWidgetConfig>() ??
                  throw new ArgumentException("Argument config can not be parsed correctly.");
    }
    
    public Task LoadDataAsync()
    {
        TableWidgetType? toSelect = null;
        // The first type becomes the default, and a later type replaces it only when its id equals
        // the saved TypeId; an unknown saved id keeps the first type.
        foreach (var type in TableWidgetType.Values)
        {
            if (toSelect == null || type.Id == _config.TypeId)
                toSelect = type;
            comboBoxType.Items.Add(type);
        }
        // Setting SelectedItem raises SelectedIndexChanged, which creates the handler and loads
        // the parent choices.
        comboBoxType.SelectedItem = toSelect;
        
        return Task.CompletedTask;
    }

    public bool IsDataChanged() => ((TableWidgetType?)comboBoxType.SelectedItem)?.Id != _config.TypeId ||
                                   (long?)((Entity?)comboBoxParent.SelectedItem)?.Id != (long)_config.EntityId;

    public void ValidateData()
    {
        // The parent is only required while its row is visible, which is the case when the current
        // handler has a parent entity.
        if (comboBoxParent.Visible && comboBoxParent.SelectedItem == null)
            throw new InvalidInputException("Parent has to be set for this type of table.");
    }

    public string Save()
    {
        var config = new TableWidgetConfig()
        {
            TypeId = ((TableWidgetType)comboBoxType.SelectedItem!).Id,
            EntityId = comboBoxParent.Visible ? ((Entity)comboBoxParent.SelectedItem!).Id : Entity.NEW_ENTITY_ID
        };
        return JObject.FromObject(config).ToString();
    }

    private async void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (comboBoxType.SelectedItem is not TableWidgetType type || type == _selectedType)
            return;
        
        _selectedType = type;
        // The handler is built from the saved config, so detail handlers receive the saved entity
        // id even after the user switches type.
        _handler = type.CreateHandler(_config);
        
        labelParent.Visible = _handler.HasParentEntity;
        comboBoxParent.Visible = _handler.HasParentEntity;

        if (_handler.HasParentEntity)
        {
            comboBoxParent.DataSource = await _handler.GetPossibleParentEntitiesAsync();
            // The saved parent is restored only when the chosen type is the stored type; otherwise
            // the selection made by binding the data source stays.
            if (_config.TypeId == type.Id)
                comboBoxParent.SelectedItem = await _handler.GetSelectedParentEntityAsync();
        }
    }
}
