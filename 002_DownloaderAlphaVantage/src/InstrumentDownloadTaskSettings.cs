/*
 * Settings control for an instrument download task. It shows the stored ticker, warns when the
 * global API key is blank, lets the user search for a ticker and saves the trimmed ticker as task
 * configuration.
 */
using System.Windows.Forms;
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;

namespace Downloader.AlphaVantage;

partial class InstrumentDownloadTaskSettings : UserControl, IPluginSettingsControl
{
	private readonly IPlugin _plugin;
	private readonly IConfig _config;
	private readonly IConfig _globalConfig;
	private readonly AlphaVantageConfig _pluginConfig;
	private readonly AlphaVantageTaskConfig _taskConfig;

	public UserControl UserControl => this;

	/// <summary>
	/// Runs InitializeComponent for the designer and, through this(), for the public constructor
	/// before its fields and controls are set.
	/// </summary>
	private InstrumentDownloadTaskSettings()
	{
		InitializeComponent();

		_plugin = null!;
		_config = null!;
		_globalConfig = null!;
		_pluginConfig = null!;
		_taskConfig = null!;
	}

	public InstrumentDownloadTaskSettings(IPlugin plugin, IConfig config, IConfig globalConfig) : this()
	{
		_plugin = plugin;
		_config = config;
		_globalConfig = globalConfig;
		_taskConfig = CommonUtils.ParseConfig<AlphaVantageTaskConfig>(plugin, config);
		_pluginConfig = CommonUtils.ParseConfig<AlphaVantageConfig>(plugin, globalConfig);

		textBoxStockName.Text = _taskConfig.Symbol;

		if (string.IsNullOrWhiteSpace(_pluginConfig.ApiKey))
			labelWarningApiKey.Visible = true;
	}

	public bool IsDataChanged()
	{
		// Raw text is compared, so surrounding spaces register as a change although Save trims
		// them.
		return textBoxStockName.Text != _taskConfig.Symbol;
	}

	public void ValidateData()
	{
		// Blank or whitespace-only input is rejected with InvalidInputException.
		if (string.IsNullOrWhiteSpace(textBoxStockName.Text))
		{
			throw new InvalidInputException("Instrument's name can not be empty");
		}
	}

	public void Save()
	{
		var config = new AlphaVantageTaskConfig
		{
			Symbol = textBoxStockName.Text.Trim(),
		};

		// The saved object holds only the trimmed Symbol.
		_config.SavePluginConfig(_plugin, JObject.FromObject(config));
	}

	/// <summary>
	/// The current text is the search input, and it is overwritten with the search result once the
	/// async search finishes.
	/// </summary>
	private async void buttonSearch_ClickAsync(object sender, EventArgs e)
	{
		var search = new InstrumentSearch(_plugin, _globalConfig);
		textBoxStockName.Text = await search.FindInstrumentAsync(textBoxStockName.Text);
	}
}
