/*
 * Edits a performance graph's config, which is JSON holding an IntervalDiff flag. The public
 * constructor parses the JSON, LoadDataAsync copies the flag into the checkbox, IsDataChanged
 * compares the two, and Save writes a fresh config from the checkbox.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Widget.Graph;

namespace ZaldeTia.UI.Screen.Graph;

public partial class GraphPerformanceSettingsControl : UserControl, IGraphSettingsControl
{
    private readonly PerformanceGraphConfig _config;
    public UserControl UserControl => this;

    private GraphPerformanceSettingsControl()
    {
        InitializeComponent();
        _config = new PerformanceGraphConfig();
    }

    /// <summary>
    /// Chains to the private constructor so the designer controls exist before the parsed config
    /// replaces the default one; a deserialization that yields null throws ArgumentException.
    /// </summary>
    public GraphPerformanceSettingsControl(string configJson) : this()
    {
        if (configJson is null) throw new ArgumentNullException(nameof(configJson));

        _config = JObject.Parse(configJson).ToObject<PerformanceGraphConfig>() ??
                  throw new ArgumentException("Argument configJson can not be parsed correctly.");
    }

    public Task LoadDataAsync()
    {
        checkBoxIntervalDiff.Checked = _config.IntervalDiff;
        return Task.CompletedTask;
    }

    public bool IsDataChanged() => _config.IntervalDiff != checkBoxIntervalDiff.Checked;

    /// <summary>
    /// A checkbox is always valid.
    /// </summary>
    public void ValidateData()
    {
    }

    public string Save()
    {
        PerformanceGraphConfig config = new()
        {
            IntervalDiff = checkBoxIntervalDiff.Checked
        };

        return JObject.FromObject(config).ToString();
    }
}
