/*
 * Download resolution options: values at an exact time or daily.
 */
namespace ZaldeTia.API.Entity
{
    public enum DownloadResolution
    {
        EXACT_TIME,
        DAILY,
    }
}
