/*
 * Origin of a history value: manual entry, transaction or download.
 */
namespace ZaldeTia.API.Entity
{
    public enum HistorySource
    {
        MANUAL,
        TRANSACTION,
        DOWNLOAD
    }
}
