using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller;

/// <summary>
/// DataGridFiller for holiday group entities.
/// </summary>
internal class HolidayGroupDataGridFiller : IEditableDataGridFiller<HolidayGroupEntity>, ISortableDataGridFiller
{
    // ---------------------------------------- Static ----------------------------------------

    /// <summary>
    /// All columns of this DataGrid.
    /// </summary>
    private static readonly IReadOnlyList<SortableColumn<HolidayGroupWithList>> s_columns;

    /// <summary>
    /// Each column is kept in its own field so the static constructor can build it and then place
    /// it in s_columns in display order.
    /// </summary>
    private static readonly SortableColumn<HolidayGroupWithList> COLUMN_NAME;
    private static readonly SortableColumn<HolidayGroupWithList> COLUMN_NOTE;
    private static readonly SortableColumn<HolidayGroupWithList> COLUMN_COUNT;

    static HolidayGroupDataGridFiller()
    {
        COLUMN_NAME = new SortableColumn<HolidayGroupWithList>()
        {
            Name = "Name",
            ValueGetter =
                e => e.HolidayGroup.Name,

            ValueComparator =
                (a, b) => string.Compare(a.HolidayGroup.Name, b.HolidayGroup.Name, StringComparison.CurrentCultureIgnoreCase)
        };

        COLUMN_NOTE = new SortableColumn<HolidayGroupWithList>()
        {
            Name = "Note",
            ValueGetter =
                e => e.HolidayGroup.Note,

            ValueComparator =
                (a, b) => string.Compare(a.HolidayGroup.Note, b.HolidayGroup.Note, StringComparison.CurrentCultureIgnoreCase)
        };

        // A group whose holidays have not been fetched shows "?", but sorts as if it had a count
        // of 0. Subtracting the two counts is safe because collection counts are never negative.
        COLUMN_COUNT = new SortableColumn<HolidayGroupWithList>()
        {
            Name = "Holiday count",
            TextAlignment = ColumnTextAlignment.Right,
            ValueGetter =
                e => e.Holidays?.Count.ToString() ?? "?",

            ValueComparator =
                (a, b) => (a.Holidays?.Count ?? 0) - (b.Holidays?.Count ?? 0)
        };

        // The order here is Name, Count, Note, which differs from the declaration order. Sorter
        // index 0 therefore means Name.
        s_columns = new List<SortableColumn<HolidayGroupWithList>>() { COLUMN_NAME, COLUMN_COUNT, COLUMN_NOTE }.AsReadOnly();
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
    /// Whether a subDataGrid with the holidays of a group can be shown. Defaults to <c>false</c>.
    /// </summary>
    public bool CanShowSubDataGrid { get; set; } = false;

    /// <summary>
    /// The sorter for this IDataGridFiller.
    /// </summary>
    public IDataGridFillerSorter Sorter => _sorter;

    /// <summary>
    /// The DataGridFillerSorter for this filler.
    /// </summary>
    private DataGridFillerSorter<HolidayGroupWithList> _sorter;

    /// <summary>
    /// Contains all loaded HolidayGroup entities, wrapped with their holidays.
    /// </summary>
    private readonly List<HolidayGroupWithList> _entities = new List<HolidayGroupWithList>();

    /// <summary>
    /// Cache containing holiday lists, which were once requested, in dictionary with the holiday group id as key.
    /// </summary>
    private Dictionary<long, HolidayDataGridFiller> _cache = new Dictionary<long, HolidayDataGridFiller>();

    /// <summary>
    /// Creates a new HolidayGroupDataGridFiller.
    /// <para>Will automatically set the default sorting for this filler.</para>
    /// </summary>
    public HolidayGroupDataGridFiller()
    {
        // The sorter shares the _entities list and sorts the wrappers in place, by Name by
        // default.
        _sorter = new DataGridFillerSorter<HolidayGroupWithList>(_entities, s_columns)
        {
            ColumnIndex = 0,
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

        HolidayGroupWithList entity = _entities[row];
        return s_columns[cell].ValueGetter(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    public HolidayGroupEntity? GetSourceEntity(int row)
    {
        return row >= 0 && row < _entities.Count ? _entities[row].HolidayGroup : null;
    }

    /// <summary>
    /// Populates the list of holiday groups.
    /// </summary>
    public async Task LoadAsync()
    {
        // Clear the internal entity list and cache.
        _cache.Clear();
        // The cache is cleared together with the rows, so sub-grids from a previous load are never
        // handed out for the reloaded groups.
        _entities.Clear();

        // Fetch all entities from db.
        IEnumerable<HolidayGroupEntity> holidayGroups = new HolidayGroupEntity[0];
        // Only the group list is read under this lock. The holiday counts are fetched afterwards,
        // one group at a time.
        Utils.ExecuteInLock(LockType.READ, () =>
        {
            holidayGroups = IZaldeTiaApp.Instance.DataManager.GetHolidayGroupList(null, HolidayGroupEntity.OrderBy.NAME, EntityOrder.ASC, -1);
        });

        // Add all entities to the internal list.
        int row = 0;
        // Groups arrive ordered by Id, and the list is only sorted after the loop. Because of
        // that, row matches the index of the wrapper just added.
        foreach (var holidayGroup in holidayGroups)
        {
            AddWrapper(holidayGroup);
            // There is one holiday query per group, and each shows its own loading dialog unless
            // it is served by a cached sub-grid.
            await RefreshHolidaysCountAsync(row);

            row++;
        }

        // Resort internal list.
        _sorter.Sort();
    }

    /// <summary>
    /// Fetches the list of holidays for the given holiday wrapper.
    /// </summary>
    /// <param name="holidayGroup">The wrapper, which contains the holiday group.</param>
    private async Task<IReadOnlyCollection<HolidayEntity>> GetHolidaysAsync(HolidayGroupEntity holidayGroup)
    {
        // If the subDataGrid is visible, let it do the work.
        if (CanShowSubDataGrid)
        {
            // This goes through the sub-grid cache, so the count and the sub-grid share one loaded
            // list. If the group is not found or loading fails, the result is an empty list.
            return (await GetSubDataGridFillerAsync(IndexOf(holidayGroup)))?.Entities ?? new HolidayEntity[0];
        }

        IReadOnlyCollection<HolidayEntity> entities = new HolidayEntity[0];
        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                // Filter the list of all holidays for holidays in this group.
                entities = IZaldeTiaApp.Instance.DataManager.GetHolidayList(
                    new HolidayEntity.Filters()
                    {
                        HolidayGroupId = holidayGroup.Id
                    },
                    HolidayEntity.OrderBy.NAME,
                    EntityOrder.ASC,
                    -1);
            });
        }, "Loading holidays of group " + holidayGroup.Name);
        // If the read never assigns the variable, the result stays an empty array, and the count
        // shows 0 rather than "?".
        return entities;
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// </summary>
    async Task<IDataGridFiller?> IDataGridFiller.GetSubDataGridFillerAsync(int row)
    {
        // The explicit interface member narrows the HolidayDataGridFiller result to
        // IDataGridFiller.
        return await GetSubDataGridFillerAsync(row);
    }

    /// <summary>
    /// Creates a HolidayDataGridFiller for the given row.
    /// <para>If a HolidayDataGridFiller was already requested, it will be given from cache wihtout creating a new one.</para>
    /// <para>If <c>CanShowSubDataGrid</c> is false or loading fails, null will be returned.</para>
    /// </summary>
    /// <param name="row">The DataGrid row, for whose HolidayGroup the HolidayDataGridFiller should be made.</param>
    /// <returns>A HolidayDataGridFiller for the given row.</returns>
    public async Task<HolidayDataGridFiller?> GetSubDataGridFillerAsync(int row)
    {
        // When sub-grids are disabled, nothing is created or cached.
        if (!CanShowSubDataGrid) return null;

        // Validate the row.
        if (row < 0 || row >= _entities.Count)
        {
            return null;
        }

        // Create the SubDataGridFiller, if not cached already.
        long id = _entities[row].HolidayGroup.Id;
        // The cache is keyed by group Id, so an updated group object with the same Id reuses its
        // existing sub-grid.
        if (_cache.TryGetValue(id, out var cachedFiller)) return cachedFiller;

        // The child filler is created with CanShowSubDataGrid off, which stops further nesting.
        HolidayDataGridFiller filler = new HolidayDataGridFiller(_entities[row].HolidayGroup)
        {
            CanShowSubDataGrid = false
        };

        // A failed load is not cached, so the next request tries to load again.
        if (!await Utils.LoadDataGridFiller(filler))
            return null;

        // Add filler to the cache.
        _cache.Add(id, filler);
        return filler;
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Will resort the DataGrid -> return new row index of the added object.</para>
    /// </summary>
    public int Add(HolidayGroupEntity entity)
    {
        // Add the entity to the list and resort it.
        AddWrapper(entity);
        // The count is not fetched for a newly added group, so its Holiday count column shows "?"
        // until RefreshHolidaysCountAsync is called for its row.
        _sorter.Sort();

        return IndexOf(entity);
    }

    /// <summary>
    /// Wraps the given entity and adds it to the list of all loaded groups.
    /// </summary>
    /// <param name="entity">The entity to be added.</param>
    private void AddWrapper(HolidayGroupEntity entity)
    {
        // The wrapper starts with Holidays set to null.
        HolidayGroupWithList wrapper = new HolidayGroupWithList(entity);
        _entities.Add(wrapper);
    }

    /// <summary>
    /// Updates the Holidays property of the given row.
    /// </summary>
    /// <param name="row">The DataGrid row, whose Holidays property should be updated.</param>
    public async Task RefreshHolidaysCountAsync(int row)
    {
        // The row must be valid; otherwise the list indexer throws ArgumentOutOfRangeException.
        HolidayGroupWithList wrapper = _entities[row];
        wrapper.Holidays = await GetHolidaysAsync(wrapper.HolidayGroup);
    }

    /// <summary>
    /// Removes the given entity.
    /// </summary>
    /// <exception cref="ArgumentException">When the given entity is not loaded.</exception>
    public void Remove(HolidayGroupEntity entity)
    {
        // IndexOf returns -1 for a group that is not loaded, and RemoveAt then throws
        // ArgumentOutOfRangeException.
        _entities.RemoveAt(IndexOf(entity));
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Will resort the DataGrid -> return new row index of the updated object.
    /// If the object is not yet in this filler, it will be added.
    /// Might yield in unstable order of DataGrid, but this order gets fixed after the next resort of the DataGrid.</para>
    /// </summary>
    public int Update(HolidayGroupEntity entity)
    {
        // Find the wrapper for this entity, if it is loaded already.
        HolidayGroupWithList? wrapper = _entities.Find(w => w.HolidayGroup == entity);

        // If it is not yet loaded, add it and return.
        if (wrapper == null)
        {
            // The added group gets no holiday count until it is refreshed.
            return Add(entity);
        }

        // Replace the holiday group with the updated one and resort the DataGrid.
        wrapper.HolidayGroup = entity;
        // The existing Holidays list stays on the wrapper, so the count is not refetched.
        _sorter.Sort();

        return IndexOf(entity);
    }

    /// <summary>
    /// IDataGridFiller implementation.
    /// <para>Slow operation -> Linear search through entity list.</para>
    /// </summary>
    public int IndexOf(HolidayGroupEntity entity)
    {
        // Wrappers are matched with the == operator on the group entity.
        return _entities.FindIndex(wrapper => wrapper.HolidayGroup == entity);
    }

    /// <summary>
    /// Wrapper class, containing a HolidayGroup and (a list of) its Holidays.
    /// </summary>
    private class HolidayGroupWithList
    {
        /// <summary>
        /// The HolidayGroup.
        /// </summary>
        public HolidayGroupEntity HolidayGroup;

        /// <summary>
        /// The HolidayGroups's holidays.
        /// </summary>
        public IReadOnlyCollection<HolidayEntity>? Holidays;

        // ---------------------------------------- Methods ----------------------------------------

        /// <summary>
        /// Creates a new HolidayGroupWithList with the given HolidayGroup.
        /// <para>Does not load its holidays!</para>
        /// </summary>
        /// <param name="holidayGroup">The HolidayGroup, which belongs to this wrapper.</param>
        public HolidayGroupWithList(HolidayGroupEntity holidayGroup)
        {
            HolidayGroup = holidayGroup;
        }
    }
}
