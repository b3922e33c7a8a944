/*
 * The kinds of data change: an addition, a modification or a removal.
 */
namespace ZaldeTia
{
    public enum DataChangeType
    {
        ADDITION, MODIFICATION, REMOVAL
    }
}
