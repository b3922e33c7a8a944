/*
 * Shows the stored price records of one instrument as grid rows with type, local date,
 * market-local date and price columns. LoadAsync clears the list and refills it with that
 * instrument's records under a read lock while a loading dialog is shown, then the sorter reorders
 * them. The sorter is built over the same list object as _entities, so each Sort call rearranges
 * the rows that GetCellValue and GetSourceEntity index into. Add, Update and AddRange re-sort
 * after changing the list; Remove and RemoveRange do not.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller
{
    internal class InstrumentHistoryDataGridFiller : IRangeEditableDataGridFiller<InstrumentHistoryEntity>
    {

        private static readonly SortableColumn<InstrumentHistoryEntity> COLUMN_LOCAL_DATE = new()
        {
            Name = "Local date",
            ValueGetter = (entity) => entity.Date.ToString("g"),
            ValueComparator = (a, b) => DateTime.Compare(a.Date, b.Date),
        };

        private static readonly SortableColumn<InstrumentHistoryEntity> COLUMN_MARKET_DATE = new()
        {
            Name = "Market date",
            ValueGetter = (entity) => entity.Instrument.Market != null ? TimeZoneInfo.ConvertTime(
                    entity.Date, entity.Instrument.Market.TimeZone).ToString("g") : "",
            ValueComparator = (a, b) => DateTime.Compare(a.Date, b.Date),
        };

        private static readonly SortableColumn<InstrumentHistoryEntity> COLUMN_PRICE = new()
        {
            Name = "Price",
            TextAlignment = ColumnTextAlignment.Right,
            ValueGetter = (entity) => $"{entity.Value:N2} {entity.Instrument?.Currency?.ShortName}",
            ValueComparator = (a, b) => DateTime.Compare(a.Date, b.Date),
        };

        private static readonly SortableColumn<InstrumentHistoryEntity> COLUMN_TYPE = new()
        {
            Name = "Type",
            ValueGetter = (entity) => EnumUtils.GetDisplayName(entity.SourceType),
            ValueComparator = (a, b) => string.Compare(EnumUtils.GetDisplayName(a.SourceType),
                EnumUtils.GetDisplayName(b.SourceType), StringComparison.CurrentCultureIgnoreCase),
        };

        /// <summary>
        /// Position in this list is the cell index used by GetCellValue and the column index used
        /// by the sorter, so index 1 means COLUMN_LOCAL_DATE.
        /// </summary>
        private static readonly IReadOnlyList<SortableColumn<InstrumentHistoryEntity>> s_columns =
            new List<SortableColumn<InstrumentHistoryEntity>>
        {
            COLUMN_TYPE,
            COLUMN_LOCAL_DATE,
            COLUMN_MARKET_DATE,
            COLUMN_PRICE,
        }.AsReadOnly();

        public IReadOnlyList<Column> Columns => s_columns;
        public bool CanShowSubDataGrid { get; set; } = false;
        public int RowCount => _entities.Count;
        public IDataGridFillerSorter Sorter => _sorter;

        private readonly List<InstrumentHistoryEntity> _entities = new();
        private readonly DataGridFillerSorter<InstrumentHistoryEntity> _sorter;
        private readonly InstrumentEntity _instrument;

        public InstrumentHistoryDataGridFiller(InstrumentEntity instrument)
        {
            _instrument = instrument;
            // Starts sorted by local date (column 1), newest first.
            _sorter = new DataGridFillerSorter<InstrumentHistoryEntity>(
                _entities, s_columns)
            {
                ColumnIndex = 1,
                Order = EntityOrder.DESC
            };
        }

        public string GetCellValue(int row, int cell)
        {
            // Out-of-range rows or cells yield an empty string instead of throwing.
            if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count)
            {
                return string.Empty;
            }
            InstrumentHistoryEntity entity = _entities[row];
            return s_columns[cell].ValueGetter(entity);
        }

        public InstrumentHistoryEntity? GetSourceEntity(int row)
        {
            return row >= 0 && row < _entities.Count ? _entities[row] : null;
        }

        public async Task LoadAsync()
        {
            _entities.Clear();
            // Fetching runs inside a read lock, with the data manager filtering by this
            // instrument's Id.
            await LoadingDialog.ShowLoading(() => Utils.ExecuteInLock(LockType.READ, () =>
            {
                _entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetInstrumentHistoryList(
                    new InstrumentHistoryEntity.Filters()
                    {
                        InstrumentId = _instrument.Id
                    }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.DESC));
            }), $"Loading history records of instrument {_instrument.ShortName}");
            // Re-sorting applies whatever column and order the sorter currently holds, which can
            // differ from the date-descending order requested from the data manager.
            _sorter.Sort();
        }

        public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
        {
            return Task.FromResult<IDataGridFiller?>(null);
        }

        public int Add(InstrumentHistoryEntity entity)
        {
            _entities.Add(entity);
            _sorter.Sort();
            // The index is looked up after sorting, so it is the row where the new entity ended
            // up; with equal duplicates IndexOf returns the first match.
            return _entities.IndexOf(entity);
        }

        public void Remove(InstrumentHistoryEntity entity)
        {
            _entities.Remove(entity);
        }

        public int Update(InstrumentHistoryEntity entity)
        {
            int index = IndexOf(entity);
            // An entity that is not in the list yet is added instead of replaced.
            if (index == -1) return Add(entity);
            _entities[index] = entity;
            _sorter.Sort();
            return IndexOf(entity);
        }

        public int IndexOf(InstrumentHistoryEntity entity)
        {
            return _entities.IndexOf(entity);
        }

        public void AddRange(IEnumerable<InstrumentHistoryEntity> entities)
        {
            _entities.AddRange(entities);
            _sorter.Sort();
        }

        public void RemoveRange(IEnumerable<InstrumentHistoryEntity> entities)
        {
            // Removing items keeps the others in their relative order, so no re-sort is needed.
            foreach (InstrumentHistoryEntity entity in entities)
            {
                Remove(entity);
            }
        }
    }
}
