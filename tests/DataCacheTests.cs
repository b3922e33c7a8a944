/*
 * Checks that DataCache keeps one open and one close value per time, that adding the same time
 * again replaces both, that a time never added is reported as missing, and that a TIME lookup
 * gives the second of the two values stored.
 */
using Downloader.Commons;
using Xunit;
using ZaldeTia.API.Entity;

namespace Tests
{
    public class DataCacheTests
    {
        [Fact]
        public void KeepsOpenAndCloseOfEachTimeAndReplacesChangedValues()
        {
            var cache = new DataCache("AAPL");
            var day = new DateTime(2024, 1, 5);
            cache.AddToCache(day, 10m, 11m);
            // Same day as the line above, so 12 and 13 are expected to take the place of 10 and 11
            // rather than sit beside them.
            cache.AddToCache(day, 12m, 13m);

            Assert.True(cache.TryGetValue(day, DownloadType.OPEN, out decimal open));
            Assert.True(cache.TryGetValue(day, DownloadType.CLOSE, out decimal close));
            Assert.Equal((12m, 13m), (open, close));
            Assert.False(cache.TryGetValue(day.AddDays(1), DownloadType.CLOSE, out _));
        }

        [Fact]
        public void TimeLookupGivesTheCloseOfTheBar()
        {
            var cache = new DataCache("AAPL");
            var time = new DateTime(2024, 1, 5, 10, 55, 0);
            cache.AddToCache(time, 10m, 11m);

            Assert.True(cache.TryGetValue(time, DownloadType.TIME, out decimal value));
            Assert.Equal(11m, value);
        }
    }
}
