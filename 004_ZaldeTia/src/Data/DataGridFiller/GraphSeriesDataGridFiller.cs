/*
 * Supplies the rows of a grid listing the series of one graph. Each row is a wrapper that keeps
 * the entity together with cached source-name and parameter text. LoadAsync reads the series under
 * a read lock and then fills each wrapper's text through RefreshSeriesDescriptionAsync. Update
 * clears that text, so it stays empty until the row is refreshed. Only the # column is sortable,
 * so the sorter can only order rows by series number, and row indexes are positions in the wrapper
 * list after the latest sort.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Widget.Graph;

namespace ZaldeTia.Data.DataGridFiller
{

    internal class GraphSeriesDataGridFiller : IRangeEditableDataGridFiller<GraphSeriesEntity>, IBrowsableDataGridFiller<GraphSeriesEntity>
    {

        /// <summary>
        /// Index 0 holds the only SortableColumn, so choosing any other index on the sorter throws
        /// InvalidOperationException.
        /// </summary>
        private static readonly IReadOnlyList<Column<GraphSeriesRowWrapper>> s_columns;

        public IReadOnlyList<Column> Columns => s_columns;

        public int RowCount => this._entities.Count;

        private readonly DataGridFillerSorter<GraphSeriesRowWrapper> _sorter;
        public IDataGridFillerSorter Sorter => this._sorter;

        public bool CanShowSubDataGrid { get; set; } = false;

        /// <summary>
        /// Builds a new read-only list of the wrapped entities, in current row order, on each
        /// access.
        /// </summary>
        public IReadOnlyList<GraphSeriesEntity> Entities => this._entities.ConvertAll(x => x.Entity).AsReadOnly();

        private static readonly Column<GraphSeriesRowWrapper> COLUMN_TYPE;
        private static readonly Column<GraphSeriesRowWrapper> COLUMN_ENTITY;
        private static readonly Column<GraphSeriesRowWrapper> COLUMN_SERIES_TYPE;
        private static readonly Column<GraphSeriesRowWrapper> COLUMN_SERIES_PARAMS;
        private static readonly SortableColumn<GraphSeriesRowWrapper> COLUMN_NUMBER;

        private readonly List<GraphSeriesRowWrapper> _entities = new List<GraphSeriesRowWrapper>();
        private readonly GraphEntity _graphEntity;

        /// <summary>
        /// SourceName and Parameters start empty and are filled only by
        /// RefreshSeriesDescriptionAsync, so the Source and Parameters cells stay blank until then.
        /// </summary>
        public class GraphSeriesRowWrapper
        {
            public GraphSeriesEntity Entity;
            public string SourceName = string.Empty;
            public string Parameters = string.Empty;

            public GraphSeriesRowWrapper(GraphSeriesEntity entity)
            {
                this.Entity = entity;
            }
        }

        static GraphSeriesDataGridFiller()
        {

            COLUMN_TYPE = new Column<GraphSeriesRowWrapper>()
            {
                Name = "Source type",
                ValueGetter = e => EnumUtils.GetDisplayName(e.Entity.EntityType),
            };
            COLUMN_ENTITY = new Column<GraphSeriesRowWrapper>()
            {
                Name = "Source",
                ValueGetter = e => e.SourceName
            };
            COLUMN_SERIES_TYPE = new Column<GraphSeriesRowWrapper>()
            {
                Name = "Type",
                ValueGetter = e => EnumUtils.GetDisplayName(e.Entity.Type),
            };
            COLUMN_SERIES_PARAMS = new Column<GraphSeriesRowWrapper>()
            {
                Name = "Parameters",
                ValueGetter = e => e.Parameters,
            };
            // Compares by the difference of series numbers. Example: numbers 3 and 5 give -2, so
            // #3 comes first.
            COLUMN_NUMBER = new SortableColumn<GraphSeriesRowWrapper>()
            {
                Name = "#",
                TextAlignment = ColumnTextAlignment.Right,
                ValueGetter = e => e.Entity.Number.ToString(),
                ValueComparator = (a, b) => a.Entity.Number - b.Entity.Number
            };

            s_columns = new List<Column<GraphSeriesRowWrapper>>() { COLUMN_NUMBER, COLUMN_TYPE, COLUMN_ENTITY, COLUMN_SERIES_TYPE, COLUMN_SERIES_PARAMS }.AsReadOnly();
        }
        public GraphSeriesDataGridFiller(GraphEntity graph)
        {
            this._graphEntity = graph;

            // ColumnIndex 0 is the # column, so rows are ordered by series number from the start.
            this._sorter = new DataGridFillerSorter<GraphSeriesRowWrapper>(this._entities, s_columns)
            {
                ColumnIndex = 0,
                Order = EntityOrder.ASC
            };
        }

        public string GetCellValue(int row, int cell)
        {
            if (row < 0 || row >= this._entities.Count || cell < 0 || cell >= s_columns.Count)
            {
                return string.Empty;
            }

            GraphSeriesRowWrapper entity = this._entities[row];
            return s_columns[cell].ValueGetter.Invoke(entity);
        }

        public GraphSeriesEntity? GetSourceEntity(int row)
        {
            return row < 0 || row >= this._entities.Count ? null : this._entities[row].Entity;
        }

        public async Task LoadAsync()
        {
            this._entities.Clear();
            await UI.Dialog.LoadingDialog.ShowLoading(() =>
            {
                Utils.ExecuteInLock(LockType.READ, () =>
                {
                    // AddRange sorts by number, so the refresh loop below walks the rows in series
                    // order.
                    this.AddRange(IZaldeTiaApp.Instance.DataManager.GetGraphSeriesList(new GraphSeriesEntity.Filters
                    {
                        GraphId = this._graphEntity.Id
                    }));
                });

                for (int i = 0; i < this._entities.Count; i++)
                {
                    // Each refresh is waited on synchronously inside the outer loading dialog. It
                    // runs outside the read lock and re-sorts when it finishes.
                    RefreshSeriesDescriptionAsync(i).Wait();
                }
            }, "Loading series of graph " + this._graphEntity.Name);
        }

        public Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row)
        {
            return Task.FromResult<IDataGridFiller?>(null);
        }

        public int Add(GraphSeriesEntity entity)
        {
            this._entities.Add(new GraphSeriesRowWrapper(entity));
            this._sorter.Sort();
            return IndexOf(entity);
        }

        public void Remove(GraphSeriesEntity entity)
        {
            // An entity that is not found gives index -1, and RemoveAt then throws
            // ArgumentOutOfRangeException.
            this._entities.RemoveAt(IndexOf(entity));
        }

        public int Update(GraphSeriesEntity entity)
        {
            int index = IndexOf(entity);

            if (index == -1)
                return Add(entity);

            GraphSeriesRowWrapper wrapper = this._entities[index];
            wrapper.Entity = entity;
            // The cached text described the old entity, so it is cleared. Call
            // RefreshSeriesDescriptionAsync with the returned row to rebuild it.
            wrapper.SourceName = string.Empty;
            wrapper.Parameters = string.Empty;

            this._sorter.Sort();
            return IndexOf(entity);
        }

        public int IndexOf(GraphSeriesEntity entity)
        {
            // Matches with == against each wrapper's entity, so callers pass the entity, not the
            // wrapper.
            return this._entities.FindIndex(w => w.Entity == entity);
        }

        public void AddRange(IEnumerable<GraphSeriesEntity> entities)
        {
            foreach(GraphSeriesEntity entity in entities)
            {
                this._entities.Add(new GraphSeriesRowWrapper(entity));
            }
            this._sorter.Sort();
        }

        public void RemoveRange(IEnumerable<GraphSeriesEntity> entities)
        {
            foreach (GraphSeriesEntity entity in entities)
            {
                Remove(entity);
            }
        }

        /// <summary>
        /// Throws for a row outside the list. The cached text is blanked first. It is then rebuilt
        /// inside a loading dialog from the entity's source type and id and from its parameters,
        /// and a sort follows.
        /// </summary>
        public async Task RefreshSeriesDescriptionAsync(int row)
        {
            if (row < 0 || row >= this._entities.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(row), "Row index is out of range");
            }

            GraphSeriesRowWrapper wrapper = this._entities[row];
            GraphSeriesEntity entity = wrapper.Entity;

            wrapper.SourceName = string.Empty;
            wrapper.Parameters = string.Empty;
            await UI.Dialog.LoadingDialog.ShowLoading(() =>
            {
                wrapper.SourceName = EntityUtils.GetEntityName(entity.EntityType, entity.EntityId);
                wrapper.Parameters = SeriesParameterParsers.ParseSeriesParamaters(entity);
            }, $"Loading series description for #{entity.Number}");
            this._sorter.Sort();
        }
    }

}
