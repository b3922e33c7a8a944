/*
 * Kinds of graph: price, earnings or performance.
 */
namespace ZaldeTia.API.Entity
{
    public enum GraphType
    {
        PRICE,
        EARNINGS,
        PERFORMANCE
    }
}
