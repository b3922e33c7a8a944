/*
 * Supplies the table widget handlers for currencies. The list handler adds the shared currency row
 * actions to the grid. The detail handler shows the history of one currency, chosen by id. It
 * finds that currency lazily, either through a single filtered load or by searching the cached
 * list of candidate parents, and then builds one history filler and keeps it. Every load runs in a
 * loading dialog under a read lock, and a failed load is reported to the user and returns an empty
 * list.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Widget.Table {
    /// <summary>
    /// Provider of a widget handling the list of currencies.
    /// </summary>
    internal class CurrencyListHandler : NoParentListHandle<CurrencyDataGridFiller, CurrencyEntity> {
        public override void SetupContextMenuActions(IMultiLevelDataGridView multiLevelDataGridView) {
            ContextMenuActionUtils.AddActionsToList(multiLevelDataGridView.RowContextMenuActions, ContextMenuActionUtils.CurrencyActions);
        }
    }

    /// <summary>
    /// Provider of a widget handling the detail of a currency.
    /// </summary>
    internal class CurrencyDetailHandler : TableWidgetHandler {
        /// <summary>
        /// Set by the first successful GetDataGridFillerAsync and reused after that. It stays null
        /// while the currency cannot be found, and until it is set UpdateData reports no change.
        /// </summary>
        private CurrencyHistoryDataGridFiller? _dataGridFiller;
        private readonly long _entityId;

        /// <summary>
        /// Create instance of a widget handling the detail of a currency.
        /// </summary>
        /// <param name="entityId">Currency entity to be loaded in the table widget.</param>
        public CurrencyDetailHandler(long entityId) {
            _entityId = entityId;
        }

        /// <inheritdoc/>
        public override bool HasParentEntity { get => true; }

        /// <summary>
        /// Filled only by GetPossibleParentEntitiesAsync. While it is null,
        /// GetSelectedParentEntityAsync queries the data manager for the single id instead of
        /// searching this list.
        /// </summary>
        private List<CurrencyEntity>? _entityList = null;

        /// <inheritdoc/>
        public override async Task<IDataGridFiller?> GetDataGridFillerAsync() {
            if (_dataGridFiller == null) {
                // A missing currency returns null and leaves the filler unset, so the next call
                // repeats the lookup.
                if (await GetSelectedParentEntityAsync() is not CurrencyEntity entity) {
                    return null;
                }
                _dataGridFiller = new CurrencyHistoryDataGridFiller(entity);
            }
            return _dataGridFiller;
        }

        /// <inheritdoc/>
        public override async Task<IEnumerable<Entity>> GetPossibleParentEntitiesAsync() {
            _entityList ??= await LoadParentEntitites();
            return _entityList;
        }

        /// <inheritdoc/>
        public override async Task<Entity?> GetSelectedParentEntityAsync() {
            if (_entityList == null) {
                // The id filter with a limit of 1 loads at most one currency. No match, or an
                // error already reported by the loader, gives an empty list and so null.
                var result = await LoadParentEntitites(new CurrencyEntity.Filters { Id = _entityId }, 1);
                return result.Count > 0 ? result[0] : null;
            }
            else {
                return _entityList.Find(e => e.Id == _entityId);
            }
        }

        /// <summary>
        /// filters and maxResults are passed unchanged to GetCurrencyList.
        /// GetPossibleParentEntitiesAsync relies on both defaults, null and -1.
        /// </summary>
        private static async Task<List<CurrencyEntity>> LoadParentEntitites(CurrencyEntity.Filters? filters = null,
            int maxResults = -1) {
            List<CurrencyEntity>? result = null;
            Exception? exception = null;
            // The exception is caught inside the delegate and kept in a captured variable, so the
            // error box is shown only after the loading dialog has finished.
            await LoadingDialog.ShowLoading(() => {
                try {
                    Utils.ExecuteInLock(LockType.READ, () => {
                        result = IZaldeTiaApp.Instance.DataManager.GetCurrencyList(filters, default, default, maxResults);
                    });
                }
                catch (Exception e) {
                    exception = e;
                }
            });
            if (exception != null) {
                ScreenUtils.ShowErrorMessageBox($"An error occurred while loading the data: {exception.Message}");
                return new List<CurrencyEntity>();
            }
            // Reached only when no exception was recorded, which means the assignment inside the
            // lock ran.
            return result!;
        }

        /// <inheritdoc/>
        public override Task<bool> UpdateData(DataChangedEventArgs e) {
            // Returns true only when the filler exists and the shared update reports a change.
            bool changed = false;
            if (_dataGridFiller != null) {
                changed = ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);
            }
            return Task.FromResult(changed);
        }

        /// <inheritdoc/>
        public override void SetupContextMenuActions(IMultiLevelDataGridView multiLevelDataGridView) {
            // no context menu actions for currency rows
        }
    }
}
