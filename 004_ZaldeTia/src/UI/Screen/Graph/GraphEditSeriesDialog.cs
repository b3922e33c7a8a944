/*
 * Edits one graph series: its type and the line settings kept in its config JSON. LoadDataAsync
 * fills the controls from the stored JSON, and GetConfigJson builds new JSON from them, with
 * marker colours only for the marker type. IsDataChanged compares that against the stored JSON,
 * and Save publishes the result through ModifiedEntity for the caller to read once the form has
 * closed. Closing never prompts, so Cancel simply drops edits.
 */
using Newtonsoft.Json.Linq;
using OxyPlot;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Widget.Graph;

namespace ZaldeTia.UI.Screen.Graph;

public partial class GraphEditSeriesDialog : UserControl, IScreen, ICloseableScreen
{
    private readonly GraphSeriesEntity _entity;
    private readonly GraphType _graphType;
    public UserControl UserControl => this;
    public IFormBase? BaseForm { get; set; } = null;

    /// <summary>
    /// Set only by Save when something changed; null after Cancel. An already editable series is
    /// changed in place.
    /// </summary>
    internal EditableGraphSeriesEntity? ModifiedEntity { get; private set; }

    /// <summary>
    /// As a struct it gets field-by-field equality, so the new wrapper built in LoadDataAsync
    /// matches the item already in the list; ToString supplies the text shown in the combo box.
    /// </summary>
    private struct SeriesTypeWrapper
    {
        public GraphSeriesType Type;

        public SeriesTypeWrapper(GraphSeriesType type)
        {
            Type = type;
        }

        public override string ToString() => EnumUtils.GetDisplayName(Type);
    }

    private GraphEditSeriesDialog()
    {
        InitializeComponent();
        // This constructor has no entity; null! only satisfies the non-nullable field, and
        // LoadDataAsync would fail on such an instance.
        _entity = null!;
    }

    public GraphEditSeriesDialog(GraphSeriesEntity entity, GraphType graphType) : this()
    {
        _entity = entity;
        _graphType = graphType;
    }

    /// <summary>
    /// The stored JSON is read as the marker config, so a plain line series gets the default
    /// marker colour if it is switched to markers.
    /// </summary>
    public Task LoadDataAsync()
    {
        // ToObject can yield null, so a default config stands in.
        var config = JObject.Parse(_entity.ConfigJson).ToObject<LineWithMarkersSeriesConfig>() ?? new LineWithMarkersSeriesConfig();

        // Price graphs pass no transactions to their series, so markers are offered only in the
        // other graph types.
        comboBoxType.Items.Add(new SeriesTypeWrapper(GraphSeriesType.LINE));
        if (_graphType != GraphType.PRICE)
            comboBoxType.Items.Add(new SeriesTypeWrapper(GraphSeriesType.LINE_MARKERS));
        // A type not offered in the list, such as markers in a price graph, selects nothing, and
        // SelectedType then reads as LINE.
        comboBoxType.SelectedItem = new SeriesTypeWrapper(_entity.Type);

        foreach (var lineStyle in Enum.GetValues(typeof(LineStyle)))
            comboBoxLineStyle.Items.Add(lineStyle);
        comboBoxLineStyle.SelectedItem = config.LineStyle;

        buttonColor.BackColor = Color.FromArgb(config.ColorR, config.ColorG, config.ColorB);
        buttonMarkerColor.BackColor = Color.FromArgb(config.MarkerColorR, config.MarkerColorG, config.MarkerColorB);
        // NumericUpDown throws if the stored thickness falls outside its 0 to 20 range.
        numericUpDownThickness.Value = (decimal)config.Thickness;

        return Task.CompletedTask;
    }

    /// <summary>
    /// No selection counts as LINE.
    /// </summary>
    private GraphSeriesType SelectedType => ((SeriesTypeWrapper?)comboBoxType.SelectedItem)?.Type ?? GraphSeriesType.LINE;

    private string GetConfigJson()
    {
        Color color = buttonColor.BackColor;
        // Marker colours go into the JSON only for the marker type; a plain line gets the base
        // config.
        LineSeriesConfig config = SelectedType == GraphSeriesType.LINE_MARKERS
            ? new LineWithMarkersSeriesConfig
            {
                MarkerColorR = buttonMarkerColor.BackColor.R,
                MarkerColorG = buttonMarkerColor.BackColor.G,
                MarkerColorB = buttonMarkerColor.BackColor.B
            }
            : new LineSeriesConfig();
        config.ColorR = color.R;
        config.ColorG = color.G;
        config.ColorB = color.B;
        config.Thickness = (double)numericUpDownThickness.Value;
        // LoadDataAsync selects a line style before this can run, so the selection is not null
        // here.
        config.LineStyle = (LineStyle)comboBoxLineStyle.SelectedItem!;

        return JObject.FromObject(config).ToString();
    }

    /// <summary>
    /// Both sides are parsed and compared as JSON trees, so whitespace and formatting differences
    /// don't count as changes.
    /// </summary>
    private bool IsDataChanged() => SelectedType != _entity.Type ||
                                    !JToken.DeepEquals(JObject.Parse(GetConfigJson()), JObject.Parse(_entity.ConfigJson));

    public Task<bool> PrepareCloseAsync() => Task.FromResult(true);

    public void CloseScreen() => BaseForm!.CloseForm();

    /// <summary>
    /// The colour dialog keeps the user's custom colours in the local configuration.
    /// </summary>
    private void buttonColor_Click(object sender, EventArgs e)
    {
        // Both colour buttons share this handler; the sender is the one whose colour is edited.
        var button = (Button)sender;
        var configData = IZaldeTiaApp.Instance.Configuration.Data;
        using var colorDialog = new ColorDialog
        {
            Color = button.BackColor,
            FullOpen = true,
            CustomColors = configData.CustomColors
        };
        if (colorDialog.ShowDialog() != DialogResult.OK)
            return;

        button.BackColor = colorDialog.Color;
        // Custom colours are stored and saved only when the dialog ends with OK.
        configData.CustomColors = colorDialog.CustomColors;
        IZaldeTiaApp.Instance.Configuration.SaveConfig();
    }

    private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Marker colour controls are shown only for the marker type, matching what GetConfigJson
        // writes.
        labelMarkerColor.Visible = SelectedType == GraphSeriesType.LINE_MARKERS;
        buttonMarkerColor.Visible = SelectedType == GraphSeriesType.LINE_MARKERS;
    }

    private void buttonSave_Click(object sender, EventArgs e)
    {
        if (IsDataChanged())
        {
            // Type and config are both written even if only one of them changed.
            ModifiedEntity = (_entity as EditableGraphSeriesEntity ?? _entity.AsEditable())
                .SetType(SelectedType)
                .SetConfigJson(GetConfigJson());
        }

        CloseScreen();
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        CloseScreen();
    }
}
