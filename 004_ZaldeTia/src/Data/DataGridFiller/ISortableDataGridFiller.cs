/*
 * A grid filler whose rows can be reordered through a sorter.
 */
namespace ZaldeTia.Data.DataGridFiller
{
    public interface ISortableDataGridFiller : IDataGridFiller
    {
        IDataGridFillerSorter Sorter { get; }
    }
}
