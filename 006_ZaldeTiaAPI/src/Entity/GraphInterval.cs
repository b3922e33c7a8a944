/*
 * Time steps for graphs, ranging from minute up to year.
 */
namespace ZaldeTia.API.Entity
{
    public enum GraphInterval
    {
        MINUTE,
        HOUR,
        DAY,
        WEEK,
        MONTH,
        YEAR,
    }
}
