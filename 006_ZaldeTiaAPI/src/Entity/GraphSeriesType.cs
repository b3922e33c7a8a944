/*
 * Series drawing styles: a plain line, or a line with markers.
 */
namespace ZaldeTia.API.Entity
{
    public enum GraphSeriesType
    {
        LINE,
        LINE_MARKERS,
    }
}
