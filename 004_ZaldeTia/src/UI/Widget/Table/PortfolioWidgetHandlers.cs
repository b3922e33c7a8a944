/*
 * Supplies the table widget handlers for portfolios. The list handler delegates updates to the
 * portfolio updater. It puts portfolio actions on top rows and attaches position actions to each
 * sub-grid when that sub-grid is created. The detail handler shows the positions of one portfolio
 * and uses the same lazy, id-based parent lookup as the other detail handlers. Its update combines
 * several checks: direct changes to positions, transaction changes inside the sub-grids of added
 * or modified positions, and new instrument or currency values, which force affected positions to
 * be recalculated.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Widget.Table {
    /// <summary>
    /// Widget provider handling the list of protfolios.
    /// </summary>
    internal class PortfolioListHandler : NoParentListHandle<PortfolioDataGridFiller, PortfolioEntity> {
        /// <summary>
        /// Hands the filler inherited from the base list handler to the portfolio updater and
        /// returns that updater's change flag.
        /// </summary>
        public override async Task<bool> UpdateData(DataChangedEventArgs e) {
            return await PortfolioListUpdater.UpdateDataGridFillerAsync(_dataGridFiller, e);
        }

        public override void SetupContextMenuActions(IMultiLevelDataGridView multiLevelDataGridView) {
            ContextMenuActionUtils.AddActionsToList(
                multiLevelDataGridView.RowContextMenuActions, ContextMenuActionUtils.PortfolioActions);
            // Each nested grid opened under a portfolio row gets the position actions. The handler
            // is subscribed again on every call of this method.
            multiLevelDataGridView.SubGridCreated += (sender, e) => {
                ContextMenuActionUtils.AddActionsToList(
                    e.SubGridView.RowContextMenuActions, ContextMenuActionUtils.PositionActions);
            };
        }
    }

    /// <summary>
    /// Widget provider handling the detail of a portfolio.
    /// </summary>
    internal class PortfolioDetailHandler : TableWidgetHandler {
        /// <summary>
        /// Created once for the portfolio found by id. While it is null, UpdateData returns false
        /// straight away.
        /// </summary>
        private PositionDataGridFiller? _dataGridFiller;
        private readonly long _entityId;

        /// <summary>
        /// Create instance of a widget provider handling the detail of a portfolio.
        /// </summary>
        /// <param name="entityId">Id of a portfolio to be loaded.</param>
        public PortfolioDetailHandler(long entityId) {
            _entityId = entityId;
        }

        /// <inheritdoc/>
        public override bool HasParentEntity { get => true; }

        /// <inheritdoc/>
        public override async Task<IDataGridFiller?> GetDataGridFillerAsync() {
            if (_dataGridFiller == null) {
                // A missing portfolio returns null and leaves the filler unset, so a later call
                // repeats the lookup.
                if (await GetSelectedParentEntityAsync() is not PortfolioEntity entity) {
                    return null;
                }
                _dataGridFiller = new PositionDataGridFiller(entity);
            }
            return _dataGridFiller;
        }

        /// <summary>
        /// Filled only by GetPossibleParentEntitiesAsync. Until then the selected portfolio is
        /// loaded on its own by id.
        /// </summary>
        private List<PortfolioEntity>? _entityList = null;

        /// <inheritdoc/>
        public override async Task<IEnumerable<Entity>> GetPossibleParentEntitiesAsync() {
            _entityList ??= await LoadParentEntititesAsync();
            return _entityList;
        }

        /// <inheritdoc/>
        public override async Task<Entity?> GetSelectedParentEntityAsync() {
            if (_entityList == null) {
                // The id filter with a limit of 1 yields at most one portfolio. An empty result
                // becomes null.
                var result = await LoadParentEntititesAsync(new PortfolioEntity.Filters { Id = _entityId }, 1);
                return result.Count > 0 ? result[0] : null;
            }
            else {
                return _entityList.Find(e => e.Id == _entityId);
            }
        }

        private static async Task<List<PortfolioEntity>> LoadParentEntititesAsync(PortfolioEntity.Filters? filters = null,
            int maxResults = -1) {
            List<PortfolioEntity>? result = null;
            Exception? exception = null;
            await LoadingDialog.ShowLoading(() => {
                // The try sits inside the locked body, so errors thrown by GetPortfolioList are
                // recorded there. They are reported after the dialog closes, and the caller gets
                // an empty list.
                Utils.ExecuteInLock(LockType.READ, () => {
                    try {
                        result = IZaldeTiaApp.Instance.DataManager.GetPortfolioList(filters, default, default, maxResults);
                    }
                    catch (Exception e) {
                        exception = e;
                    }
                });
            });
            if (exception != null) {
                ScreenUtils.ShowErrorMessageBox($"An error occurred while loading the data: {exception.Message}");
                return new List<PortfolioEntity>();
            }
            return result!;
        }

        /// <inheritdoc/>
        public override async Task<bool> UpdateData(DataChangedEventArgs e) {
            if (_dataGridFiller == null) {
                return false;
            }
            bool changed = ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);
            // Collects added and modified positions of this portfolio only. The query is lazy and
            // is enumerated twice: once into the set and once by the loop.
            var changedPositions = e.GetChangedEntities<PositionEntity>(DataChangeType.ADDITION)
                .Concat(e.GetChangedEntities<PositionEntity>(DataChangeType.MODIFICATION))
                .Where(g => g.Portfolio == _dataGridFiller.Portfolio);
            // Seeded with those positions so each one is recalculated. Later matches from
            // instruments or currencies merge into the set, which keeps a position that matches
            // several times at a single entry.
            HashSet<PositionEntity> positionsForRecalculation = new HashSet<PositionEntity>(changedPositions);
            foreach (var position in changedPositions) {
                // Each such position's transaction sub-filler is updated with the same event. The
                // results are OR-ed, so one change in any sub-grid makes the call return true.
                TransactionDataGridFiller? transactionFiller = await _dataGridFiller.GetSubDataGridFillerByEntityAsync(position);
                // check for changes of transactions
                changed |= ScreenUtils.UpdateDataGridFillerAfterDataChange(transactionFiller, e);
            }

            // A new history value for an instrument marks every position on that instrument for
            // recalculation. For example, two positions holding one instrument both join the set.
            var instrumentsWithChangedValue = e.GetChangedEntities<InstrumentHistoryEntity>().Select(h => h.Instrument).Distinct();
            foreach (InstrumentEntity instrument in instrumentsWithChangedValue) {
                // check for changes of instruments
                positionsForRecalculation.UnionWith(_dataGridFiller.Entities.Where(i => i.Instrument == instrument));
            }

            // A new currency value reaches positions through their instrument's currency. Every
            // position priced in that currency is marked.
            var currenciesWithChangedValue = e.GetChangedEntities<CurrencyHistoryEntity>().Select(m => m.Currency).Distinct();
            foreach (CurrencyEntity currency in currenciesWithChangedValue) {
                // check for changes of currencies
                positionsForRecalculation.UnionWith(_dataGridFiller.Entities.Where(p => p.Instrument.Currency == currency));
            }

            // A modified instrument or currency record, as opposed to a new history value, only
            // needs a refresh when some row refers to it, not a recalculation.
            changed |= e.GetChangedEntities<InstrumentEntity>(DataChangeType.MODIFICATION)
                .Any(ins => _dataGridFiller.Entities.Any(r => r.Instrument == ins));

            changed |= e.GetChangedEntities<CurrencyEntity>(DataChangeType.MODIFICATION)
                .Any(curr => _dataGridFiller.Entities.Any(s => s.Instrument.Currency == curr));

            if (positionsForRecalculation.Any()) {
                // check for any position changes
                changed = true;

                // Each recalculation is awaited synchronously with Wait, one position at a time,
                // inside the loading dialog's delegate.
                await LoadingDialog.ShowLoading(() => {
                    // Sorting is suspended around the loop and resumed after it, so recalculated
                    // values do not reorder rows between IndexOf lookups.
                    _dataGridFiller.Sorter.SuspendSorting();
                    foreach (PositionEntity position in positionsForRecalculation) {
                        // recalculate position manually if there is any change
                        _dataGridFiller.RecalculatePositionAsync(_dataGridFiller.IndexOf(position)).Wait();
                    }
                    _dataGridFiller.Sorter.ResumeSorting();
                }, "Recalculating widget's table");
            }
            return changed;
        }

        /// <inheritdoc/>
        public override void SetupContextMenuActions(IMultiLevelDataGridView multiLevelDataGridView) {
            // Detail rows are positions, so they get the position actions.
            ContextMenuActionUtils.AddActionsToList(
                multiLevelDataGridView.RowContextMenuActions, ContextMenuActionUtils.PositionActions);
        }
    }
}
