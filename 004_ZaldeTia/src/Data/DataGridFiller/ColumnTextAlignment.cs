/*
 * Horizontal alignment of a grid column's text: left, center or right.
 */
namespace ZaldeTia.Data.DataGridFiller
{
    public enum ColumnTextAlignment
    {
        Left, Center, Right
    }
}
