/*
 * Sorts a list owned by a data grid filler in place, by one sortable column with a second column
 * as tie-breaker. Descending order is the ascending order reversed. The list is shared by
 * reference with the caller, so each Sort reorders the caller's rows directly. Setting
 * ColumnIndex, FallbackColumnIndex or Order to a new value sorts at once unless SuspendSorting has
 * switched sorting off, and Sort(true) ignores that switch. The two-type form converts each item
 * to the value the columns compare, while the one-type form compares items as they are.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.DataGridFiller
{

    /// <summary>
    /// Column indexes are positions in the shared columns list. -1 means no column is chosen, and
    /// Sort does nothing while ColumnIndex is -1.
    /// </summary>
    internal class DataGridFillerSorter<TContainerItem, TCompareItem> : IDataGridFillerSorter
    {

        public int ColumnIndex
        {

            get => this._columnIndex;
            // Only sortable columns may be chosen. The sort runs before the fallback moves, so it
            // breaks ties with the fallback held before this call. Afterwards the old column
            // becomes the fallback, or the new column on first use. Example: from -1, setting 0
            // gives fallback 0; then 2 gives fallback 0; then 3 gives fallback 2. Setting the
            // current column again makes the fallback equal to it, and Sort then drops it as a
            // tie-breaker.
            set
            {
                if (IsColumnIndexOutOfBounds(value))
                {
                    throw new IndexOutOfRangeException("There is no column with this index.");
                }

                if (this._columns[value] is not SortableColumn<TCompareItem>)
                {
                    throw new InvalidOperationException("Column on the given index is not sortable");
                }

                int previousIndex = this._columnIndex;
                this._columnIndex = value;

                if (this._columnIndex != previousIndex)
                {
                    Sort();
                }

                if (this._fallBackColumnIndex == -1)
                {
                    this._fallBackColumnIndex = this._columnIndex;
                }
                else
                {
                    this._fallBackColumnIndex = previousIndex;
                }
            }
        }

        public int FallbackColumnIndex
        {
            get => this._fallBackColumnIndex;
            // Has the same checks as ColumnIndex and sorts only when the value actually changes.
            set
            {
                if (IsColumnIndexOutOfBounds(value))
                {
                    throw new IndexOutOfRangeException("There is no column with this index.");
                }

                if (this._columns[value] is not SortableColumn<TCompareItem>)
                {
                    throw new InvalidOperationException("Column on the given index is not sortable");
                }

                int previousIndex = this._fallBackColumnIndex;
                this._fallBackColumnIndex = value;

                if (this._fallBackColumnIndex != previousIndex)
                {
                    Sort();
                }
            }
        }

        public EntityOrder Order {
            get => this._order;
            set
            {
                // Sorts only on a real change. DESC is applied in Sort by reversing the ascending
                // result.
                if (value != this._order)
                {
                    this._order = value;
                    Sort();
                }
            }
        }

        /// <summary>
        /// Starts true, so sorting stays active until SuspendSorting is called.
        /// </summary>
        private bool _sorting = true;
        private int _columnIndex = -1;
        private int _fallBackColumnIndex = -1;
        private EntityOrder _order = EntityOrder.ASC;

        protected readonly List<TContainerItem> _container;
        private readonly IReadOnlyList<Column<TCompareItem>> _columns;
        private readonly Func<TContainerItem, TCompareItem> _converter;

        public DataGridFillerSorter(List<TContainerItem> container, IReadOnlyList<Column<TCompareItem>> columns, Func<TContainerItem, TCompareItem> converter)
        {

            this._container = container;
            this._columns = columns;
            this._converter = converter;
        }

        /// <summary>
        /// Returns the previous state so that nested suspend and restore pairs can hand it back to
        /// RestoreSorting without switching sorting on too early.
        /// </summary>
        public bool SuspendSorting()
        {
            bool previousState = this._sorting;
            this._sorting = false;
            return previousState;
        }

        /// <summary>
        /// Sorts immediately only if the restored state enables sorting.
        /// </summary>
        public void RestoreSorting(bool previousState)
        {
            this._sorting = previousState;

            if (this._sorting)
            {
                Sort();
            }
        }

        public void ResumeSorting()
            => ResumeSorting(true);

        /// <summary>
        /// Passing false leaves sorting off. The Sort call below then returns at once, because it
        /// is not forced.
        /// </summary>
        public void ResumeSorting(bool sortNow)
        {
            this._sorting = sortNow;
            Sort();
        }

        public void Sort()
            => Sort(false);

        /// <summary>
        /// force bypasses a suspended state, but not an unset or unsortable column. A fallback
        /// equal to the main column is dropped, since it can never break a tie.
        /// </summary>
        public void Sort(bool force)
        {
            if (IsColumnIndexOutOfBounds(this._columnIndex) || !IsSortingEnabledOrForced(force))
            {
                return;
            }

            SortableColumn<TCompareItem>? sortByColumn = this._columns[this._columnIndex] as SortableColumn<TCompareItem>;
            if (sortByColumn == null)
            {
                return;
            }

            SortableColumn<TCompareItem>? thenByColumn = null;
            if (!IsColumnIndexOutOfBounds(this._fallBackColumnIndex))
            {
                thenByColumn = this._columns[this._fallBackColumnIndex] as SortableColumn<TCompareItem>;
                if (sortByColumn == thenByColumn)
                    thenByColumn = null;
            }

            SortByColumnAscending(sortByColumn, thenByColumn);
            // Reversing the ascending result also reverses the order among rows that tie on both
            // columns.
            if (Order == EntityOrder.DESC)
            {
                this._container.Reverse();
            }
        }

        public bool IsSortableByColumn(int index)
        {
            return !IsColumnIndexOutOfBounds(index) && this._columns[index] is SortableColumn<TCompareItem>;
        }

        /// <summary>
        /// Each comparison runs the converter on both items before calling the column comparator.
        /// With no fallback, the tie-breaker returns 0.
        /// </summary>
        protected virtual void SortByColumnAscending(SortableColumn<TCompareItem> column, SortableColumn<TCompareItem>? fallbackColumn)
        {

            this._container.Sort(GetSortByThenByComparer((a, b) => column.ValueComparator(this._converter(a), this._converter(b)),
                                                         (a, b) => fallbackColumn?.ValueComparator(this._converter(a), this._converter(b)) ?? 0));
        }

        /// <summary>
        /// Combines two comparisons. The second is consulted only when the first reports equality
        /// (0).
        /// </summary>
        protected static Comparison<TContainerItem> GetSortByThenByComparer(Comparison<TContainerItem> comparerSortBy, Comparison<TContainerItem> comparerThenBy)
        {
            return new Comparison<TContainerItem>((a, b) =>
            {
                int result = comparerSortBy(a, b);
                if (result == 0)
                {
                    result = comparerThenBy(a, b);
                }
                return result;
            });
        }

        private bool IsColumnIndexOutOfBounds(int index)
        {
            return index < 0 || index >= this._columns.Count;
        }

        private bool IsSortingEnabledOrForced(bool force)
        {
            return force || this._sorting;
        }

    }

    /// <summary>
    /// Compares items as they are. The converter is the identity, and the override passes the
    /// column comparators straight to List.Sort instead of wrapping them in converter calls.
    /// </summary>
    internal class DataGridFillerSorter<T> : DataGridFillerSorter<T, T>
    {

        public DataGridFillerSorter(List<T> container, IReadOnlyList<Column<T>> columns) : base(container, columns, (i) => i)
        {
        }

        protected override void SortByColumnAscending(SortableColumn<T> column, SortableColumn<T>? fallbackColumn)
        {
            this._container.Sort(GetSortByThenByComparer(column.ValueComparator, fallbackColumn?.ValueComparator ?? ((a, b) => 0)));
        }
        
    }

}
