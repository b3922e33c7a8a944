using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller;

/// <summary>
/// DataGridFiller for holiday entities.
/// </summary>
internal class HolidayDataGridFiller :
    IRangeEditableDataGridFiller<HolidayEntity>, ISortableDataGridFiller
{
    // ---------------------------------------- Static ----------------------------------------

    /// <summary>
    /// All columns of this DataGrid.
    /// </summary>
    private static readonly IReadOnlyList<SortableColumn<HolidayEntity>> s_columns;

    /// <summary>
    /// Each column is kept in its own field so the static constructor can build it and then place
    /// it in s_columns in display order.
    /// </summary>
    private static readonly SortableColumn<HolidayEntity> COLUMN_NAME;
    private static readonly SortableColumn<HolidayEntity> COLUMN_DATE;

    static HolidayDataGridFiller()
    {
        // Compared with the current culture and ignoring case, so row order follows the user's
        // locale rather than ordinal character codes.
        COLUMN_NAME = new SortableColumn<HolidayEntity>()
        {
            Name = "Name",
            ValueGetter =
                e => e.Name,

            ValueComparator =
                (a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase)
        };

        // The cell shows the short date pattern of the current culture, but sorting compares the
        // DateTime values, so order stays chronological whatever the display format.
        COLUMN_DATE = new SortableColumn<HolidayEntity>()
        {
            Name = "Date",
            ValueGetter =
                e => e.Date.ToString("d"),

            ValueComparator =
                (a, b) => DateTime.Compare(a.Date, b.Date)
        };

        // List order is the column order in the grid, and the sorter's ColumnIndex refers to
        // positions in it: index 0 is Name and index 1 is Date.
        s_columns = new List<SortableColumn<HolidayEntity>>() { COLUMN_NAME, COLUMN_DATE }.AsReadOnly();
    }

    // ---------------------------------------- Instance ----------------------------------------

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public IReadOnlyList<Column> Columns => s_columns;

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public IReadOnlyList<HolidayEntity> Entities => _entities.AsReadOnly();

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
    /// Contains all loaded Holiday entities.
    /// </summary>
    private readonly List<HolidayEntity> _entities = new List<HolidayEntity>();

    /// <summary>
    /// The DataGridFillerSorter for this filler.
    /// </summary>
    private readonly DataGridFillerSorter<HolidayEntity> _sorter;

    /// <summary>
    /// The HolidayGroup, which contains all holidays, this filler presents.
    /// </summary>
    private readonly HolidayGroupEntity _holidayGroup;

    /// <summary>
    /// Creates a new HolidayDataGridFiller.
    /// <para>Will automatically set the default sorting for this DataGrid.</para>
    /// </summary>
    /// <param name="holidayGroup"></param>
    public HolidayDataGridFiller(HolidayGroupEntity holidayGroup)
    {
        // Only the group's Id is read later, when LoadAsync filters holidays by group.
        _holidayGroup = holidayGroup;

        // The sorter is given the same list instance as _entities, so Sort reorders the rows in
        // place. ColumnIndex 1 makes the date column the default sort key.
        _sorter = new DataGridFillerSorter<HolidayEntity>(_entities, s_columns)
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
        // Out-of-range rows or cells give an empty string instead of an exception, so a grid
        // asking for a stale row after a removal still gets a value.
        if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count)
        {
            return string.Empty;
        }

        HolidayEntity entity = _entities[row];
        return s_columns[cell].ValueGetter(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public HolidayEntity? GetSourceEntity(int row)
    {
        return row >= 0 && row < _entities.Count ? _entities[row] : null;
    }

    /// <summary>
    /// Populates this IDataGridFiller with the list of holidays.
    /// Will show a loading dialog.
    /// </summary>
    public async Task LoadAsync()
    {
        // Clearing before the dialog means the rows stay empty while loading, and a second load
        // replaces the rows rather than appending to them.
        _entities.Clear();

        await LoadingDialog.ShowLoading(() =>
        {
            // The database read runs inside the loading dialog's callback, under a read lock. A
            // limit of -1 is passed the same way for every list query here.
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                // Filter the list of all holidays for holidays in this group.
                _entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetHolidayList(
                    new HolidayEntity.Filters()
                    {
                        HolidayGroupId = _holidayGroup.Id
                    },
                    HolidayEntity.OrderBy.NAME,
                    EntityOrder.ASC,
                    -1));
            });
        }, "Loading holiday records");

        // The query orders by name, but the grid's current sort column may differ, so the list is
        // re-sorted after loading.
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
    public int Add(HolidayEntity entity)
    {
        // Add the object and Sort the list of all objects.
        _entities.Add(entity);
        // Sorting may move the new entity, so its row is looked up again afterwards.
        _sorter.Sort();

        // Return the object's row to select it.
        return _entities.IndexOf(entity);
    }

    /// <summary>
    /// Removes the given object.
    /// </summary>
    public void Remove(HolidayEntity entity)
    {
        // Removing does not change the order of the remaining rows, so no re-sort is needed.
        // Nothing happens if the entity is not present.
        _entities.Remove(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Will resort the DataGrid -> return new row index of the updated object.
    /// If the object is not yet in this filler, it will be added.
    /// Might yield in unstable order of DataGrid, but this order gets fixed after the next resort of the DataGrid.</para>
    /// </summary>
    public int Update(HolidayEntity entity)
    {
        // IndexOf uses the entity's equality. An updated object only replaces its row when it
        // counts as equal to the loaded one; otherwise it is added as a new row.
        int row = IndexOf(entity);

        // If the holiday is not loaded it should just be added.
        if (row == -1) return Add(entity);

        // Replace the old object with the updated one and resort the DataGrid.
        _entities[row] = entity;
        _sorter.Sort();

        return IndexOf(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Slow operation -> Linear search through entity list.</para>
    /// </summary>
    public int IndexOf(HolidayEntity sourceObject)
    {
        return _entities.IndexOf(sourceObject);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public void AddRange(IEnumerable<HolidayEntity> entities)
    {
        // One sort after the whole batch, rather than one sort per entity.
        _entities.AddRange(entities);
        _sorter.Sort();
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public void RemoveRange(IEnumerable<HolidayEntity> entities)
    {
        // Each entity is removed at its first match only. Entities that are not loaded are skipped
        // without error.
        foreach (var entity in entities)
        {
            _entities.Remove(entity);
        }
    }
}
