/*
 * Shows the currency list as rows of a data grid that can be sorted and edited. LoadAsync reads
 * the currencies under a read lock behind a loading dialog and also fetches the reference
 * currency. The sorter was given the same _entities list when it was built, and its Sort sets the
 * row order. GetCellValue pairs a row with the current ReferenceCurrency and passes the pair to a
 * column's value getter. Add, Update and AddRange re-sort after each change, and Add and Update
 * return the entity's new row index.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller;

internal class CurrencyDataGridFiller : IRangeEditableDataGridFiller<CurrencyEntity>, ISortableDataGridFiller
{
    /// <summary>
    /// The display order of the columns; cell numbers and the sorter's ColumnIndex both index this
    /// list.
    /// </summary>
    private static readonly IReadOnlyList<SortableColumn<CurrencyWithReferenceCurrency>> s_columns;

    private readonly DataGridFillerSorter<CurrencyEntity, CurrencyWithReferenceCurrency> _sorter;

    private static readonly SortableColumn<CurrencyWithReferenceCurrency> COLUMN_NAME = new()
    {
        Name = "Name",
        ValueGetter = e => e.Currency.Name,
        ValueComparator = (a, b) => string.Compare(a.Currency.Name, b.Currency.Name, StringComparison.CurrentCultureIgnoreCase)
    };

    private static readonly SortableColumn<CurrencyWithReferenceCurrency> COLUMN_SHORTNAME = new()
    {
        Name = "Short Name",
        ValueGetter = e => e.Currency.ShortName,
        ValueComparator = (a, b) => string.Compare(a.Currency.ShortName, b.Currency.ShortName, StringComparison.CurrentCultureIgnoreCase)
    };

    /// <summary>
    /// Shows the amount to four decimals with group separators, then the reference short name. For
    /// example, 1234.5 with reference "X" gives "1,234.5000 X" under en-US. With no reference
    /// currency, the name part is empty. Rows are sorted by the decimal, not by this text.
    /// </summary>
    private static readonly SortableColumn<CurrencyWithReferenceCurrency> COLUMN_VALUE = new()
    {
        Name = "Value",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => $"{e.Currency.Value:N4} {e.ReferenceCurrency?.ShortName}",
        ValueComparator = (a, b) => decimal.Compare(a.Currency.Value, b.Currency.Value)
    };

    public CurrencyEntity? ReferenceCurrency { get; set; }

    public bool CanShowSubDataGrid { get; set; } = false;

    public IReadOnlyList<Column> Columns => s_columns;

    public int RowCount => _entities.Count;

    public IDataGridFillerSorter Sorter => _sorter;

    private readonly List<CurrencyEntity> _entities = new();

    /// <summary>
    /// Static field initializers run before this body, so the COLUMN_* fields are already set when
    /// they are listed here.
    /// </summary>
    static CurrencyDataGridFiller()
    {
        s_columns = new List<SortableColumn<CurrencyWithReferenceCurrency>>
        {
            COLUMN_SHORTNAME,
            COLUMN_NAME,
            COLUMN_VALUE
        }.AsReadOnly();
    }

    public CurrencyDataGridFiller()
    {
        // The wrapper factory fills only Currency, which is enough because each comparator reads
        // only Currency. ColumnIndex 1 is Name in s_columns, so rows start sorted by name from A
        // to Z.
        _sorter = new DataGridFillerSorter<CurrencyEntity, CurrencyWithReferenceCurrency>(_entities, s_columns, e => new CurrencyWithReferenceCurrency { Currency = e })
        {
            ColumnIndex = 1,
            Order = EntityOrder.ASC
        };
    }

    public string GetCellValue(int row, int cell)
    {
        // A row or cell outside the range gives an empty string instead of throwing.
        if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count) return string.Empty;

        CurrencyEntity currency = _entities[row];

        CurrencyWithReferenceCurrency currencyWithReferenceCurrency = new()
        {
            Currency = currency,
            ReferenceCurrency = ReferenceCurrency
        };

        return s_columns[cell].ValueGetter(currencyWithReferenceCurrency);
    }

    public CurrencyEntity? GetSourceEntity(int row)
    {
        return (row < 0 || row >= _entities.Count) ? null : _entities[row];
    }

    public async Task LoadAsync()
    {
        // The list is cleared first, so RowCount is zero until the fetched currencies are added.
        _entities.Clear();

        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                _entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetCurrencyList());
            });

            ReferenceCurrency = EntityUtils.GetReferenceCurrency();

        }, "Loading currencies");

        _sorter.Sort();
    }

    public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
    {
        return Task.FromResult<IDataGridFiller?>(null);
    }

    public int Add(CurrencyEntity entity)
    {
        _entities.Add(entity);

        // The list is sorted before the index lookup, so the returned row is where the entity ends
        // up after sorting, not the end of the list.
        _sorter.Sort();

        return IndexOf(entity);
    }

    public void Remove(CurrencyEntity entity)
    {
        // There is no re-sort, because removing an item keeps the other rows in order. Only the
        // first match under the entity's equality is removed.
        _entities.Remove(entity);
    }

    public int Update(CurrencyEntity entity)
    {
        int index = IndexOf(entity);

        // An entity that is not yet in the list is added instead, so Update also works as an
        // insert.
        if (index == -1) return Add(entity);

        _entities[index] = entity;

        _sorter.Sort();

        return IndexOf(entity);
    }

    public int IndexOf(CurrencyEntity entity)
    {
        return _entities.IndexOf(entity);
    }

    public void AddRange(IEnumerable<CurrencyEntity> entities)
    {
        _entities.AddRange(entities);

        _sorter.Sort();
    }

    public void RemoveRange(IEnumerable<CurrencyEntity> entities)
    {
        // Remove is called once for each input item, so a duplicate in the input removes a second
        // matching row if one exists.
        foreach (CurrencyEntity entity in entities)
        {
            Remove(entity);
        }
    }

    private struct CurrencyWithReferenceCurrency
    {
        public CurrencyEntity Currency;
        public CurrencyEntity? ReferenceCurrency;
    }
}
