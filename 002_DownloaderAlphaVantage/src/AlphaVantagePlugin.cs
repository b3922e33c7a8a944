/*
 * Declares the plugin's identity and its two configuration shapes, and acts as factory for its
 * settings controls, downloaders and instrument importer. It picks the instrument or currency
 * variant by entity type. Both config classes are converted to and from JSON by their public field
 * names, so renaming a field changes the stored keys.
 */
using System.Collections.ObjectModel;
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Downloader.AlphaVantage;

class AlphaVantageConfig
{
	/// <summary>
	/// Global settings: the key is sent with every request, and the reference currency is the
	/// to_symbol of every currency rate request.
	/// </summary>
	public string ApiKey = "";
	public string ReferenceCurrencySymbol = "";
}

class AlphaVantageTaskConfig
{
	/// <summary>
	/// Per-task setting: the ticker or currency code passed to the API.
	/// </summary>
	public string Symbol = "";
}

public class AlphaVantagePlugin : IDownloaderPlugin, IInstrumentImporterProvider
{
	public string Id => "alphavantage";
	public string Name => "Alpha Vantage";

	/// <summary>
	/// Lists exactly the two types the factory switches below accept; any other type makes them
	/// throw ArgumentException.
	/// </summary>
	public ReadOnlyCollection<EntityType> SupportedEntityTypes { get; } = new List<EntityType>() { EntityType.INSTRUMENT, EntityType.CURRENCY }.AsReadOnly();

	public IPluginSettingsControl GetDownloadTaskSettingsControl(IConfig config, IConfig globalConfig, EntityType entityType)
	{
		return entityType switch
		{
			EntityType.INSTRUMENT => new InstrumentDownloadTaskSettings(this, config, globalConfig),
			EntityType.CURRENCY => new CurrencyDownloadTaskSettings(this, config, globalConfig),
			_ => throw new ArgumentException("Specied type of the entity is not supported by this plugin", nameof(entityType)),
		};
	}

	public IPluginSettingsControl GetPluginGlobalSettingsControl(IConfig config)
	{
		return new GlobalSettingsControl(this, config);
	}

	public IDataDownloader GetDataDownloader(IConfig globalConfig, EntityType entityType)
	{
		return entityType switch
		{
			EntityType.INSTRUMENT => new InstrumentDataDownloader(this, globalConfig),
			EntityType.CURRENCY => new CurrencyDataDownloader(this, globalConfig),
			_ => throw new ArgumentException("Specied type of the entity is not supported by this plugin", nameof(entityType)),
		};
	}

	public IInstrumentImporter GetInstrumentImporter(IConfig globalConfig)
	{
		return new AlphaVantageInstrumentImporter(this, globalConfig);
	}
}
