namespace Downloader.StockDataOrg;

/// <summary>
/// Global settings for the plugin.
/// </summary>
internal class StockDataConfig
{
    /// <summary>
    /// An empty key makes every download and search throw before any request.
    /// </summary>
    public string ApiKey = "";

    /// <summary>
    /// Appended to a currency's symbol to form the pair.
    /// </summary>
    public string ReferenceCurrencySymbol = "";     // for currencies only
}
