/*
 * Supplies a data grid with the transactions of one position: four fixed columns of formatted text
 * over a list of entities loaded through the data manager, with a sorter bound to that same list.
 * LoadAsync fills the list under a read lock behind a loading dialog, then sorts. Add, Update and
 * AddRange change the list and sort again, so the indices they return follow the current sort
 * order. A read-only view of the list also goes to an instrument value provider, so the provider
 * sees every later change. No sub-grid is offered for any row.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.ValueProvider;
using ZaldeTia.UI.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZaldeTia.Data.DataGridFiller
{
    internal class TransactionDataGridFiller : IRangeEditableDataGridFiller<TransactionEntity>, IBrowsableDataGridFiller<TransactionEntity>, ISortableDataGridFiller
    {
        #region Constants
        /// <summary>
        /// The order of this list fixes the cell index used by GetCellValue and by the sorter's
        /// column index: 0 Date, 1 Amount, 2 Price, 3 Note.
        /// </summary>
        private static readonly IReadOnlyList<SortableColumn<TransactionEntity>> s_columns;
        private static readonly SortableColumn<TransactionEntity> COLUMN_DATE;
        private static readonly SortableColumn<TransactionEntity> COLUMN_AMOUNT;
        private static readonly SortableColumn<TransactionEntity> COLUMN_PRICE;
        private static readonly SortableColumn<TransactionEntity> COLUMN_NOTE;
        #endregion

        #region Constructors
        static TransactionDataGridFiller()
        {
            COLUMN_DATE = new()
            {
                Name = "Date",
                ValueGetter = t => t.Date.ToString("g"),
                ValueComparator = (a, b) => DateTime.Compare(a.Date, b.Date)
            };
            COLUMN_AMOUNT = new()
            {
                Name = "Amount",
                TextAlignment = ColumnTextAlignment.Right,
                ValueGetter = t => t.Amount.ToString("N"),
                ValueComparator = (a, b) => decimal.Compare(a.Amount, b.Amount)
            };
            // The price text is the price with two decimals followed by the short name of the
            // currency of the position's instrument, e.g. 12.5 becomes "12.50" and then the name.
            // Sorting compares only the number and ignores the currency.
            COLUMN_PRICE = new()
            {
                Name = "Price",
                TextAlignment = ColumnTextAlignment.Right,
                ValueGetter = t => $"{t.Price:N2} {t.Position.Instrument.Currency.ShortName}",
                ValueComparator = (a, b) => decimal.Compare(a.Price, b.Price)
            };
            // Notes sort case-insensitively under the current culture.
            COLUMN_NOTE = new()
            {
                Name = "Note",
                ValueGetter = t => t.Note,
                ValueComparator = (a, b) => string.Compare(a.Note, b.Note, StringComparison.CurrentCultureIgnoreCase)
            };

            s_columns = new List<SortableColumn<TransactionEntity>>()
            {
                COLUMN_DATE,
                COLUMN_AMOUNT,
                COLUMN_PRICE,
                COLUMN_NOTE
            }.AsReadOnly();
        }
        #endregion

        #region Instance variables
        /// <summary>
        /// The single backing list: its order is the row order, and the sorter and the value
        /// provider both work on it.
        /// </summary>
        private readonly List<TransactionEntity> _entities = new();
        private readonly IInstrumentValueProvider _instrumentValueProvider;
        private readonly DataGridFillerSorter<TransactionEntity> _sorter;
        private readonly PositionEntity _position;
        #endregion

        #region Properties

        public IReadOnlyList<Column> Columns => s_columns;
        public bool CanShowSubDataGrid { get; set; } = false;
        public IReadOnlyList<TransactionEntity> Entities => _entities.AsReadOnly();
        public IInstrumentValueProvider InstrumentValueProvider => _instrumentValueProvider;
        public int RowCount => _entities.Count;
        public IDataGridFillerSorter Sorter => _sorter;
        #endregion

        public TransactionDataGridFiller(PositionEntity position)
        {
            _position = position;
            // AsReadOnly wraps the list rather than copying it, so the provider also sees rows
            // loaded later by LoadAsync.
            _instrumentValueProvider = new InstrumentTransactionValueProvider(_entities.AsReadOnly());

            // The default sort is column 0 (Date) in descending order.
            _sorter = new DataGridFillerSorter<TransactionEntity>(_entities, s_columns)
            {
                ColumnIndex = 0,
                Order = API.Entity.EntityOrder.DESC
            };
        }

        public string GetCellValue(int row, int cell)
        {
            // An out-of-range row or cell gives an empty string rather than an exception. With
            // four columns, cell 4 is already out of range.
            if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count)
            {
                return string.Empty;
            }

            TransactionEntity entity = _entities[row];

            return s_columns[cell].ValueGetter.Invoke(entity);
        }

        public TransactionEntity GetSourceEntity(int row)
        {
            return row >= 0 && row < _entities.Count ? _entities[row] : null;
        }

        public async Task LoadAsync()
        {
            // The list is cleared before the dialog opens, so RowCount is 0 during loading and a
            // repeated call does not duplicate rows.
            _entities.Clear();

            await LoadingDialog.ShowLoading(
                () =>
                {
                    // The data manager is read under a READ lock, and the query asks only for this
                    // position's Id, newest first.
                    Utils.ExecuteInLock(LockType.READ, () =>
                    {
                        _entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetTransactionList(
                            new TransactionEntity.Filters
                            {
                                PositionId = _position.Id
                            }, TransactionEntity.OrderBy.DATE, EntityOrder.DESC));
                    });
                }, "Loading transactions for " + _position.Instrument.Name);

            // The rows are sorted again by the sorter's current column and order, which may differ
            // from the date order of the query.
            _sorter.Sort();
        }

        public Task<IDataGridFiller> GetSubDataGridFillerAsync(int row)
        {
            return Task.FromResult<IDataGridFiller>(null);
        }

        public int Add(TransactionEntity entity)
        {
            _entities.Add(entity);
            _sorter.Sort();

            // The index is looked up after sorting because the new row may have moved.
            // List.IndexOf returns the first equal entry.
            return _entities.IndexOf(entity);
        }

        public void Remove(TransactionEntity entity)
        {
            // An entity that is not in the list is ignored. No sort is needed, because removal
            // keeps the order of the remaining rows.
            _entities.Remove(entity);
        }

        public int Update(TransactionEntity entity)
        {
            // An entity not yet in the list is added instead, so Update also works as an insert.
            int index = IndexOf(entity);

            if (index == -1)
                return Add(entity);

            _entities[index] = entity;
            _sorter.Sort();

            // The index is looked up again because the sort may have moved the replaced row.
            return IndexOf(entity);
        }

        public int IndexOf(TransactionEntity entity)
        {
            return _entities.IndexOf(entity);
        }

        public void AddRange(IEnumerable<TransactionEntity> entities)
        {
            // All the rows are added first and sorted once.
            _entities.AddRange(entities);
            _sorter.Sort();
        }

        public void RemoveRange(IEnumerable<TransactionEntity> entities)
        {
            // Each entity goes through Remove, which takes out at most one occurrence.
            foreach (TransactionEntity entity in entities)
            {
                Remove(entity);
            }
        }
    }
}
