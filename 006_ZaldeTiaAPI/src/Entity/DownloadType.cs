/*
 * Kinds of value a download requests: time, open, close, or close scaled by cash.
 */
namespace ZaldeTia.API.Entity
{
    public enum DownloadType
    {
        TIME,
        OPEN,
        CLOSE,
        CLOSE_SCALED_BY_CASH,
    }
}
