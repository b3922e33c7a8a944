/*
 * Shows the price history of the one currency given to the constructor as rows of a data grid that
 * can be sorted and edited. Entities also exposes those rows directly. LoadAsync clears the list,
 * then, under a read lock, fetches only the history records whose currency id matches. It stores
 * the reference currency and then sorts. Each cell comes from pairing a row with the stored
 * reference currency and calling the column's value getter. Add, Update and AddRange re-sort after
 * each change, and Add and Update return the row's new index.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZaldeTia.Data.DataGridFiller;

internal class CurrencyHistoryDataGridFiller : IRangeEditableDataGridFiller<CurrencyHistoryEntity>, IBrowsableDataGridFiller<CurrencyHistoryEntity>, ISortableDataGridFiller
{
    /// <summary>
    /// The order is TYPE, DATE, PRICE. Cell numbers and the sorter's ColumnIndex both index this
    /// list.
    /// </summary>
    private static readonly IReadOnlyList<SortableColumn<CurrencyHistoryWithReferenceCurrency>> s_columns;

    private readonly DataGridFillerSorter<CurrencyHistoryEntity, CurrencyHistoryWithReferenceCurrency> _sorter;

    private static readonly SortableColumn<CurrencyHistoryWithReferenceCurrency> COLUMN_DATE = new()
    {
        Name = "Date",
        ValueGetter = e => e.CurrencyHistory.Date.ToString("g"),
        ValueComparator = (a, b) => DateTime.Compare(a.CurrencyHistory.Date, b.CurrencyHistory.Date)
    };

    /// <summary>
    /// Shows the value to four decimals plus the reference short name; for example, 0.5 with
    /// reference "X" gives "0.5000 X". Rows are sorted by the decimal.
    /// </summary>
    private static readonly SortableColumn<CurrencyHistoryWithReferenceCurrency> COLUMN_PRICE = new()
    {
        Name = "Price",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => $"{e.CurrencyHistory.Value:N4} {e.ReferenceCurrency?.ShortName}",
        ValueComparator = (a, b) => decimal.Compare(a.CurrencyHistory.Value, b.CurrencyHistory.Value)
    };

    /// <summary>
    /// Compares the display names case-insensitively in the current culture, so the order follows
    /// the labels shown rather than the enum's numeric values.
    /// </summary>
    private static readonly SortableColumn<CurrencyHistoryWithReferenceCurrency> COLUMN_TYPE = new()
    {
        Name = "Type",
        ValueGetter = e => EnumUtils.GetDisplayName(e.CurrencyHistory.SourceType),
        ValueComparator = (a, b) => string.Compare(EnumUtils.GetDisplayName(a.CurrencyHistory.SourceType),
                                                   EnumUtils.GetDisplayName(b.CurrencyHistory.SourceType),
                                                   StringComparison.CurrentCultureIgnoreCase)
    };

    /// <summary>
    /// The currency whose history is shown. Its Id filters the load, and its ShortName appears in
    /// the loading message.
    /// </summary>
    private readonly CurrencyEntity _currency;
    /// <summary>
    /// Stays null until LoadAsync runs or the property setter assigns a value.
    /// </summary>
    private CurrencyEntity? _referenceCurrency;

    public bool CanShowSubDataGrid { get; set; } = false;

    public IReadOnlyList<Column> Columns => s_columns;

    /// <summary>
    /// A read-only view of the live list, so it reflects later loads and edits in the current sort
    /// order.
    /// </summary>
    public IReadOnlyList<CurrencyHistoryEntity> Entities => _entities.AsReadOnly();

    public int RowCount => _entities.Count;

    public IDataGridFillerSorter Sorter => _sorter;

    public CurrencyEntity ReferenceCurrency
    {
        // Throws until a value has been supplied. GetCellValue reads the field instead, so cells
        // drawn before loading do not throw; they only lack the unit.
        get => _referenceCurrency ?? throw new InvalidOperationException("Reference currency was not set yet.");
        set => _referenceCurrency = value;
    }

    private readonly List<CurrencyHistoryEntity> _entities = new();

    static CurrencyHistoryDataGridFiller()
    {
        s_columns = new List<SortableColumn<CurrencyHistoryWithReferenceCurrency>>
        {
            COLUMN_TYPE,
            COLUMN_DATE,
            COLUMN_PRICE
        }.AsReadOnly();
    }

    public CurrencyHistoryDataGridFiller(CurrencyEntity currency)
    {
        _currency = currency;

        // The factory fills only CurrencyHistory, which is enough because each comparator reads
        // only that field. ColumnIndex 1 is Date, and DESC puts the newest records first.
        _sorter = new DataGridFillerSorter<CurrencyHistoryEntity, CurrencyHistoryWithReferenceCurrency>(_entities, s_columns, e => new CurrencyHistoryWithReferenceCurrency { CurrencyHistory = e })
        {
            ColumnIndex = 1,
            Order = EntityOrder.DESC
        };
    }

    public string GetCellValue(int row, int cell)
    {
        // A row or cell outside the range gives an empty string instead of throwing.
        if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count) return string.Empty;

        CurrencyHistoryEntity currencyHistory = _entities[row];

        CurrencyHistoryWithReferenceCurrency currencyHistoryWithReferenceCurrency = new()
        {
            CurrencyHistory = currencyHistory,
            ReferenceCurrency = _referenceCurrency
        };

        return s_columns[cell].ValueGetter(currencyHistoryWithReferenceCurrency);
    }

    public CurrencyHistoryEntity? GetSourceEntity(int row)
    {
        return (row < 0 || row >= _entities.Count) ? null : _entities[row];
    }

    public async Task LoadAsync()
    {
        // The list is cleared first, so RowCount is zero until the fetched records are added.
        _entities.Clear();

        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                _entities.AddRange(dataManager.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters
                {
                    CurrencyId = _currency.Id
                }));
            });

            // The reference currency is fetched in the same loading callback, outside the read
            // lock.
            _referenceCurrency = EntityUtils.GetReferenceCurrency();

        }, "Loading history records for currency " + _currency.ShortName);

        _sorter.Sort();
    }

    public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
    {
        return Task.FromResult<IDataGridFiller?>(null);
    }

    public int Add(CurrencyHistoryEntity entity)
    {
        _entities.Add(entity);

        // The list is re-sorted before IndexOf, so the returned index is the entity's sorted
        // position.
        _sorter.Sort();

        return IndexOf(entity);
    }

    public void Remove(CurrencyHistoryEntity entity)
    {
        // There is no re-sort, because removing an item keeps the remaining order.
        _entities.Remove(entity);
    }

    public int Update(CurrencyHistoryEntity entity)
    {
        int index = IndexOf(entity);

        // A record that is not yet listed is added instead, so Update also works as an insert.
        if (index == -1) return Add(entity);

        _entities[index] = entity;

        _sorter.Sort();

        return IndexOf(entity);
    }

    public int IndexOf(CurrencyHistoryEntity entity)
    {
        return _entities.IndexOf(entity);
    }

    public void AddRange(IEnumerable<CurrencyHistoryEntity> entities)
    {
        _entities.AddRange(entities);

        _sorter.Sort();
    }

    public void RemoveRange(IEnumerable<CurrencyHistoryEntity> entities)
    {
        // Remove is called once for each input item; a duplicate removes a further matching row if
        // one exists.
        foreach (CurrencyHistoryEntity entity in entities)
        {
            Remove(entity);
        }
    }

    private struct CurrencyHistoryWithReferenceCurrency
    {
        public CurrencyHistoryEntity CurrencyHistory;
        public CurrencyEntity? ReferenceCurrency;
    }
}
