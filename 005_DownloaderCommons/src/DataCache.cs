using ZaldeTia.API.Entity;

namespace Downloader.Commons;

/// <summary>
/// A simple symbol-specific value cache for consumption by downloader plugins
/// </summary>
public class DataCache
{
    /// <summary>
    /// Keys are exact DateTime values, so two times differing by any tick are separate entries.
    /// Different DateTimeKind values with equal ticks count as the same key.
    /// </summary>
    private readonly Dictionary<DateTime, DataLine> _cache = new();

    public string Symbol { get; }
    private DateTime _mostRecentCacheDate = DateTime.MinValue;

    private struct DataLine
    {
        public decimal Open;
        public decimal Close;
    }

    public DataCache(string symbol)
    {
        this.Symbol = symbol;
    }

    /// <summary>
    /// Adds to the cache in case the values are not already there
    /// </summary>
    /// <param name="dateTime">the point in time (symbol timezone)</param>
    /// <param name="openValue">the open value</param>
    /// <param name="closeValue">the close value</param>
    public void AddToCache(DateTime dateTime, decimal openValue, decimal closeValue)
    {
        // If the same open and close values are already stored, nothing is written. Different
        // values for an existing date replace the old ones.
        if (_cache.TryGetValue(dateTime, out DataLine dataLine)
            && dataLine.Open == openValue
            && dataLine.Close == closeValue
            )
        {
            return;
        }

        _cache[dateTime] = new DataLine 
        {
            Open = openValue,
            Close = closeValue
        };

        // MostRecentDateTime only moves forward, and starts at DateTime.MinValue while the cache
        // is empty. Overwriting an older date leaves it unchanged.
        if(dateTime > _mostRecentCacheDate)
        {
            _mostRecentCacheDate = dateTime;
        }
    }

    /// <summary>
    /// Tries to get the value stored in the cache for the exact date/time
    /// </summary>
    /// <param name="dateTime">the date/time</param>
    /// <param name="downloadType">the type of value to retrieve</param>
    /// <param name="value">the value, or the default if not available</param>
    /// <returns>true if the value was found, otherwise false</returns>
    public bool TryGetValue(DateTime dateTime, DownloadType downloadType, out decimal value)
    {
        if (_cache.TryGetValue(dateTime, out DataLine dataLine))
        {
            // The cache keeps no cash-scaling factor, so CLOSE_SCALED_BY_CASH returns the raw
            // close value. TIME takes the close of the bar at that time.
            value = downloadType switch
            {
                DownloadType.TIME => dataLine.Close,
                DownloadType.OPEN => dataLine.Open,
                DownloadType.CLOSE => dataLine.Close,
                DownloadType.CLOSE_SCALED_BY_CASH => dataLine.Close,

                _ => throw new InvalidOperationException("Unknown DownloadType was used!"),
            };

            return true;
        }

        // A miss sets value to 0, which a caller cannot tell apart from a stored zero without
        // checking the return value.
        value = default;

        return false;
    }

    /// <summary>
    /// Gets the most recent date on the cache
    /// </summary>
    public DateTime MostRecentDateTime => _mostRecentCacheDate;
    
    /// <summary>
    /// Gets the amount of items in the cache
    /// </summary>
    public int Count => _cache.Count;

}
