/*
 * Controls how a filler's rows are ordered: a sort column, a fallback column, a direction, and
 * calls to suspend, restore and resume sorting around batches of changes.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.DataGridFiller
{
    public interface IDataGridFillerSorter
    {
        int ColumnIndex { get; set; }
        int FallbackColumnIndex { get; set; }
        EntityOrder Order { get; set; }
        bool SuspendSorting();
        void RestoreSorting(bool previousState);
        void ResumeSorting();
        void ResumeSorting(bool sortNow);
        void Sort();
        void Sort(bool force);
        bool IsSortableByColumn(int index);
    }
}
