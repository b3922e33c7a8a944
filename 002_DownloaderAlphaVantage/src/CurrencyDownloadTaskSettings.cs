/*
 * Settings control for a currency download task. It shows the stored currency code and warns when
 * the API key or the reference currency is missing from the global settings. It saves the edited
 * code back as task configuration.
 */
using System.Windows.Forms;
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;

namespace Downloader.AlphaVantage;

public partial class CurrencyDownloadTaskSettings : UserControl, IPluginSettingsControl
{
	private readonly IPlugin _plugin;
	private readonly IConfig _config;
	private readonly IConfig _globalConfig;
	private readonly AlphaVantageConfig _pluginConfig;
	private readonly AlphaVantageTaskConfig _taskConfig;

	public UserControl UserControl => this;

	/// <summary>
	/// Used by the designer, and by the public constructor through this(), so controls exist before
	/// the fields fill them; the null! values are replaced there.
	/// </summary>
	private CurrencyDownloadTaskSettings()
	{
		InitializeComponent();

		_plugin = null!;
		_config = null! ;
		_globalConfig = null!;
		_pluginConfig = null!;
		_taskConfig = null!;
	}

	public CurrencyDownloadTaskSettings(IPlugin plugin, IConfig config, IConfig globalConfig) : this()
	{
		_plugin = plugin;
		_config = config;
		_globalConfig = globalConfig;
		_taskConfig = CommonUtils.ParseConfig<AlphaVantageTaskConfig>(plugin, config);
		_pluginConfig = CommonUtils.ParseConfig<AlphaVantageConfig>(plugin, globalConfig);

		textBoxCurrencyShortName.Text = _taskConfig.Symbol;

		// Each warning label starts hidden and is shown only when its global setting is blank.
		if (string.IsNullOrWhiteSpace(_pluginConfig.ApiKey))
			labelWarningApiKey.Visible = true;

		if (string.IsNullOrWhiteSpace(_pluginConfig.ReferenceCurrencySymbol))
			labelWarningReferenceCurrency.Visible = true;
	}

	public bool IsDataChanged()
	{
		// Compares raw text, so added spaces count as a change even though Save trims them.
		return textBoxCurrencyShortName.Text != _taskConfig.Symbol;
	}

	public void ValidateData()
	{
		if (string.IsNullOrWhiteSpace(textBoxCurrencyShortName.Text))
		{
			throw new InvalidInputException("Currency's short name can not be empty");
		}
	}

	public void Save()
	{
		// A new config object is built, so the saved task configuration holds only the trimmed
		// symbol.
		var config = new AlphaVantageTaskConfig()
		{
			Symbol = textBoxCurrencyShortName.Text.Trim(),
		};

		_config.SavePluginConfig(_plugin, JObject.FromObject(config));
	}

	/// <summary>
	/// Async void because it is an event handler; the text box is overwritten with whatever the
	/// lookup returns.
	/// </summary>
	private async void buttonSearch_Click(object sender, EventArgs e)
	{
		var shortName = await Utils.FindCurrencyAsync(textBoxCurrencyShortName.Text);
		textBoxCurrencyShortName.Text = shortName;
	}
}
