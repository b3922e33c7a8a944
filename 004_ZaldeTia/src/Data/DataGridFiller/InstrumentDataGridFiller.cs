using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller;

/// <summary>
/// DataGridFiller for instrument entities.
/// </summary>
internal class InstrumentDataGridFiller : IEditableDataGridFiller<InstrumentEntity>, ISortableDataGridFiller
{
    // ---------------------------------------- Static ----------------------------------------

    /// <summary>
    /// All columns of this DataGrid.
    /// </summary>
    private static readonly IReadOnlyList<SortableColumn<InstrumentEntity>> s_columns;

    /// <summary>
    /// Each column is kept in its own field so the static constructor can build it and then place
    /// it in s_columns in display order.
    /// </summary>
    private static readonly SortableColumn<InstrumentEntity> COLUMN_NAME;
    private static readonly SortableColumn<InstrumentEntity> COLUMN_SHORTNAME;
    private static readonly SortableColumn<InstrumentEntity> COLUMN_CURRENCY;
    private static readonly SortableColumn<InstrumentEntity> COLUMN_MARKET;
    private static readonly SortableColumn<InstrumentEntity> COLUMN_PRICE;

    static InstrumentDataGridFiller()
    {
        COLUMN_NAME = new SortableColumn<InstrumentEntity>()
        {
            Name = "Name",
            ValueGetter =
                e => e.Name,

            ValueComparator =
                (a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase)
        };

        // Short Name is the first column shown, but the default sort uses Name at index 1.
        COLUMN_SHORTNAME = new SortableColumn<InstrumentEntity>()
        {
            Name = "Short Name",
            ValueGetter =
                e => e.ShortName,

            ValueComparator =
                (a, b) => string.Compare(a.ShortName, b.ShortName, StringComparison.CurrentCultureIgnoreCase)
        };

        // Currency must not be null, because both the getter and the comparer dereference it.
        COLUMN_CURRENCY = new SortableColumn<InstrumentEntity>()
        {
            Name = "Currency",
            ValueGetter =
                e => e.Currency.ShortName,

            ValueComparator =
                (a, b) => string.Compare(a.Currency.ShortName, b.Currency.ShortName, StringComparison.CurrentCultureIgnoreCase)
        };

        // The getter assumes Market is set. The comparer tolerates a null Market: String.Compare
        // orders a null name before any other name.
        COLUMN_MARKET = new SortableColumn<InstrumentEntity>()
        {
            Name = "Market",
            ValueGetter =
                e => e.Market!.Name,

            ValueComparator =
                (a, b) => string.Compare(a.Market?.Name, b.Market?.Name, StringComparison.CurrentCultureIgnoreCase)
        };

        // The display appends the currency and rounds to 2 decimals, so 12.345 in EUR shows as
        // "12.35 EUR" in en-US formatting. Sorting compares the raw decimal and ignores currency,
        // so 5 USD sorts before 10 EUR.
        COLUMN_PRICE = new SortableColumn<InstrumentEntity>()
        {
            Name = "Price",
            TextAlignment = ColumnTextAlignment.Right,
            ValueGetter =
                e => $"{e.Price:N2} {e.Currency.ShortName}",

            ValueComparator =
                (a, b) => decimal.Compare(a.Price, b.Price)
        };

        // This list order is the display order of the columns and defines the indices the sorter
        // uses.
        s_columns = new List<SortableColumn<InstrumentEntity>>()
        {
            COLUMN_SHORTNAME,
            COLUMN_NAME,
            COLUMN_MARKET,
            COLUMN_CURRENCY,
            COLUMN_PRICE
        }.AsReadOnly();
    }

    // ---------------------------------------- Instance ----------------------------------------

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public IReadOnlyList<Column> Columns => s_columns;

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public int RowCount => _entities.Count;

    /// <summary>
    /// Defaults to <c>false</c>; this filler has no subDataGrid.
    /// </summary>
    public bool CanShowSubDataGrid { get; set; } = false;

    /// <summary>
    /// The sorter for this IDataGridFiller.
    /// </summary>
    public IDataGridFillerSorter Sorter => _sorter;

    /// <summary>
    /// Contains all loaded Instrument entities.
    /// </summary>
    private readonly List<InstrumentEntity> _entities = new List<InstrumentEntity>();

    /// <summary>
    /// The DataGridFillerSorter for this filler.
    /// </summary>
    private readonly DataGridFillerSorter<InstrumentEntity> _sorter;

    /// <summary>
    /// Creates a new InstrumentDataGridFiller.
    /// <para>Will automatically set the default sorting for this DataGrid.</para>
    /// </summary>
    public InstrumentDataGridFiller()
    {
        // Default sort is index 1 of s_columns, which is Name.
        _sorter = new DataGridFillerSorter<InstrumentEntity>(_entities, s_columns)
        {
            ColumnIndex = 1,
            Order = EntityOrder.ASC
        };
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public string GetCellValue(int row, int cell)
    {
        if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count)
        {
            return string.Empty;
        }

        InstrumentEntity entity = _entities[row];
        return s_columns[cell].ValueGetter(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public InstrumentEntity? GetSourceEntity(int row)
    {
        return row >= 0 && row < _entities.Count ? _entities[row] : null;
    }

    /// <summary>
    /// Populates this IDataGridFiller with the list of instruments.
    /// Will show a loading dialog.
    /// </summary>
    public async Task LoadAsync()
    {
        // Clearing first makes a reload replace the rows rather than duplicate them.
        _entities.Clear();

        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                // The query orders by Id, but the grid's current sort column may differ, so the
                // list is re-sorted after loading.
                _entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetInstrumentList(null, InstrumentEntity.OrderBy.NAME, EntityOrder.ASC, -1));
            });
        }, "Loading instruments");

        _sorter.Sort();
    }

    /// <summary>
    /// Will always return <c>null</c> because this IDataGridFiller has no subDataGrid.
    /// </summary>
    public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
    {
        return Task.FromResult<IDataGridFiller?>(null);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Will resort the DataGrid -> return new row index of the added object.</para>
    /// </summary>
    public int Add(InstrumentEntity entity)
    {
        // Add the object and Sort the list of all objects.
        _entities.Add(entity);
        // Sorting may move the new entity, so its row is looked up again afterwards.
        _sorter.Sort();

        // Return the object's row to select it.
        return IndexOf(entity);
    }

    /// <summary>
    /// Removes the given object.
    /// </summary>
    public void Remove(InstrumentEntity entity)
    {
        // Removing does not disturb the order of the remaining rows. Nothing happens if the entity
        // is not present.
        _entities.Remove(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Will resort the DataGrid -> return new row index of the updated object.
    /// If the object is not yet in this filler, it will be added.
    /// Might yield in unstable order of DataGrid, but this order gets fixed after the next resort of the DataGrid.</para>
    /// </summary>
    public int Update(InstrumentEntity entity)
    {
        // IndexOf uses the entity's equality. An updated object only replaces its row when it
        // counts as equal to the loaded one; otherwise it is added as a new row.
        int row = IndexOf(entity);

        // If the instrument is not loaded it should just be added.
        if (row == -1)
            return Add(entity);

        // Replace the old object with the updated one and resort the DataGrid.
        _entities[row] = entity;
        _sorter.Sort();

        return IndexOf(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Slow operation -> Linear search through entity list.</para>
    /// </summary>
    public int IndexOf(InstrumentEntity entity)
    {
        // This is a linear scan with Equals, and it returns the first match.
        return _entities.IndexOf(entity);
    }
}
