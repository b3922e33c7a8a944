/*
 * Shows every market as a grid row with its name, opening time, closing time and working days,
 * sorted by name ascending at first. LoadAsync clears the list and refills it from the data
 * manager under a read lock while a loading dialog is shown, then applies the current sort. The
 * sorter works on the same list object as _entities, so sorting reorders the rows that
 * GetCellValue and GetSourceEntity read. Markets have no sub-grid, so GetSubDataGridFillerAsync
 * always returns null.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;
using System.Globalization;
using System.Text;

namespace ZaldeTia.Data.DataGridFiller
{
    internal class MarketDataGridFiller : IEditableDataGridFiller<MarketEntity>, ISortableDataGridFiller
    {
        private static readonly SortableColumn<MarketEntity> COLUMN_NAME = new()
        {
            Name = "Name",
            ValueGetter = (entity) => entity.Name,
            ValueComparator = (a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase),
        };

        private static readonly SortableColumn<MarketEntity> COLUMN_OPEN_TIME = new()
        {
            Name = "Open time",
            ValueGetter = (entity) => entity.OpenTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern),
            ValueComparator = (a, b) => TimeSpan.Compare(a.OpenTime.TimeOfDay, b.OpenTime.TimeOfDay),
        };

        private static readonly SortableColumn<MarketEntity> COLUMN_CLOSE_TIME = new()
        {
            Name = "Close time",
            ValueGetter = (entity) => entity.CloseTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern),
            ValueComparator = (a, b) => TimeSpan.Compare(a.CloseTime.TimeOfDay, b.CloseTime.TimeOfDay),
        };

        private static readonly SortableColumn<MarketEntity> COLUMN_WORKING_DAYS = new()
        {
            Name = "Working days",
            ValueGetter = (entity) => FormatWorkingDays(entity),
            ValueComparator = (a, b) => a.WorkingDays.Selected - b.WorkingDays.Selected,
        };

        private static readonly IReadOnlyList<SortableColumn<MarketEntity>> s_columns =
            new List<SortableColumn<MarketEntity>>
        {
            COLUMN_NAME,
            COLUMN_OPEN_TIME,
            COLUMN_CLOSE_TIME,
            COLUMN_WORKING_DAYS,
        }.AsReadOnly();

        public IReadOnlyList<Column> Columns => s_columns;
        public bool CanShowSubDataGrid { get; set; } = false;
        public int RowCount => _entities.Count;
        public IDataGridFillerSorter Sorter => _sorter;

        private readonly List<MarketEntity> _entities = new();
        private readonly DataGridFillerSorter<MarketEntity> _sorter;

        public MarketDataGridFiller()
        {
            // Starts sorted by name (column 0), ascending.
            _sorter = new DataGridFillerSorter<MarketEntity>(
                _entities, s_columns)
            {
                ColumnIndex = 0,
                Order = EntityOrder.ASC
            };
        }

        public string GetCellValue(int row, int cell)
        {
            // Out-of-range rows or cells yield an empty string instead of throwing.
            if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count)
            {
                return string.Empty;
            }
            MarketEntity entity = _entities[row];
            return s_columns[cell].ValueGetter(entity);
        }

        public MarketEntity? GetSourceEntity(int row)
        {
            return row >= 0 && row < _entities.Count ? _entities[row] : null;
        }

        public async Task LoadAsync()
        {
            _entities.Clear();
            await LoadingDialog.ShowLoading(() => Utils.ExecuteInLock(LockType.READ, () =>
            {
                _entities.AddRange(IZaldeTiaApp.Instance.DataManager.GetMarketList());
            }), "Loading markets");
            // Sorting after the load applies the sorter's current column and order to the freshly
            // fetched list.
            _sorter.Sort();
        }

        public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
        {
            return Task.FromResult<IDataGridFiller?>(null);
        }

        public int Add(MarketEntity entity)
        {
            _entities.Add(entity);
            _sorter.Sort();
            // Looked up after sorting, so the returned index is the entity's new row.
            return IndexOf(entity);
        }

        public void Remove(MarketEntity entity)
        {
            // Removal keeps the remaining rows in order, so no re-sort follows.
            _entities.Remove(entity);
        }

        public int Update(MarketEntity entity)
        {
            int index = IndexOf(entity);
            // An entity that is not found is added instead of replaced.
            if (index == -1) return Add(entity);
            _entities[index] = entity;
            _sorter.Sort();
            return IndexOf(entity);
        }

        public int IndexOf(MarketEntity entity)
        {
            return _entities.IndexOf(entity);
        }

        /// <summary>
        /// Walks Utils.DaysOfWeek in its order and joins the abbreviated names of selected days
        /// with '/', so Monday and Friday selected gives "Mon/Fri" in an English culture; no
        /// selected days gives an empty string.
        /// </summary>
        private static string FormatWorkingDays(MarketEntity entity)
        {
            StringBuilder builder = new();
            bool first = true;
            foreach (DayOfWeek dayOfWeek in Utils.DaysOfWeek)
            {
                if (entity.WorkingDays.IsSelected(dayOfWeek))
                {
                    // The first flag keeps a slash from appearing before the first day name.
                    if (!first) builder.Append('/');
                    first = false;
                    builder.Append(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(dayOfWeek));
                }
            }
            return builder.ToString();
        }
    }
}
