/*
 * Supplies the table widget handlers for instruments. The list handler adds the shared instrument
 * row actions. The detail handler shows the history of one instrument, chosen by id, and gives its
 * rows no context actions. That handler resolves its instrument lazily, either through a single
 * filtered load or by searching the cached list of candidate parents, and creates the history
 * filler once. Loads run in a loading dialog under a read lock, and a failed load shows an error
 * box and yields an empty list.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Widget.Table {
    /// <summary>
    /// Provider of a widget handling the list of instruments.
    /// </summary>
    internal class InstrumentListHandler : NoParentListHandle<InstrumentDataGridFiller, InstrumentEntity> {
        public override void SetupContextMenuActions(IMultiLevelDataGridView multiLevelDataGridView) {
            ContextMenuActionUtils.AddActionsToList(multiLevelDataGridView.RowContextMenuActions, ContextMenuActionUtils.InstrumentActions);
        }
    }

    /// <summary>
    /// Provider of a widget handling the detail of an instrument.
    /// </summary>
    internal class InstrumentDetailHandler : TableWidgetHandler {
        private readonly long _entityId;
        /// <summary>
        /// Stays null until an instrument is found. UpdateData does nothing while it is null.
        /// </summary>
        private InstrumentHistoryDataGridFiller? _dataGridFiller;

        /// <summary>
        /// Create instance of a widget handling the detail of an instrument.
        /// </summary>
        /// <param name="entityId">Instrument entity to be loaded in the table widget.</param>
        public InstrumentDetailHandler(long entityId) {
            _entityId = entityId;
        }

        /// <inheritdoc/>
        public override bool HasParentEntity { get => true; }

        /// <inheritdoc/>
        public override async Task<IDataGridFiller?> GetDataGridFillerAsync() {
            if (_dataGridFiller == null) {
                // If no instrument matches the id, null is returned and the filler is not created,
                // so a later call tries again.
                if (await GetSelectedParentEntityAsync() is not InstrumentEntity entity) {
                    return null;
                }
                _dataGridFiller = new InstrumentHistoryDataGridFiller(entity);
            }
            return _dataGridFiller;
        }

        /// <summary>
        /// Set only by GetPossibleParentEntitiesAsync. Until then the selected instrument is
        /// fetched on its own by id, and the fetched result is not cached.
        /// </summary>
        private List<InstrumentEntity>? _entityList = null;

        /// <inheritdoc/>
        public override async Task<IEnumerable<Entity>> GetPossibleParentEntitiesAsync() {
            _entityList ??= await LoadParentEntititesAsync();
            return _entityList;
        }

        /// <inheritdoc/>
        public override async Task<Entity?> GetSelectedParentEntityAsync() {
            if (_entityList == null) {
                // The id filter with a limit of 1 returns at most one instrument. An empty result,
                // including the one returned after a reported error, becomes null.
                var result = await LoadParentEntititesAsync(new InstrumentEntity.Filters { Id = _entityId }, 1);
                return result.Count > 0 ? result[0] : null;
            }
            else {
                return _entityList.Find(e => e.Id == _entityId);
            }
        }

        /// <summary>
        /// filters and maxResults go straight to GetInstrumentList. Calling with the defaults, null
        /// and -1, is how the full candidate list is requested.
        /// </summary>
        private static async Task<List<InstrumentEntity>> LoadParentEntititesAsync(InstrumentEntity.Filters? filters = null,
            int maxResults = -1) {
            List<InstrumentEntity>? result = null;
            Exception? exception = null;
            // Errors are captured in a local variable rather than thrown out of the delegate. They
            // are reported after the dialog closes, and the caller receives an empty list.
            await LoadingDialog.ShowLoading(() => {
                try {
                    Utils.ExecuteInLock(LockType.READ, () => {
                        result = IZaldeTiaApp.Instance.DataManager.GetInstrumentList(filters, default, default, maxResults);
                    });
                }
                catch (Exception e) {
                    exception = e;
                }
            });
            if (exception != null) {
                ScreenUtils.ShowErrorMessageBox($"An error occurred while loading the data: {exception.Message}");
                return new List<InstrumentEntity>();
            }
            // No exception was recorded, so the assignment inside the lock has run.
            return result!;
        }

        /// <inheritdoc/>
        public override Task<bool> UpdateData(DataChangedEventArgs e) {
            // Without a filler, every change is ignored and false is returned.
            bool changed = false;
            if (_dataGridFiller != null) {
                changed = ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);
            }
            return Task.FromResult(changed);
        }

        /// <inheritdoc/>
        public override void SetupContextMenuActions(IMultiLevelDataGridView multiLevelDataGridView) {
            // no context menu actions for changes between instrument history
        }
    }
}
