/*
 * Sort direction values for ordering entities: ascending or descending.
 */
namespace ZaldeTia.API.Entity
{
    public enum EntityOrder
    {
        ASC,
        DESC,
    }
}
