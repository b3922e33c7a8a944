namespace Downloader.StockDataOrg;

/// <summary>
/// Configuration for download task.
/// </summary>
internal class StockDataTaskConfig
{
    /// <summary>
    /// Symbol for stock market.
    /// </summary>
    public string Symbol = "";
}
