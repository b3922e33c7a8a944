/*
 * Shared helpers for entity screens: they confirm and run a deletion behind a loading dialog, show
 * the standard message boxes, read grid selections, and merge DataChangedEventArgs into plain
 * lists and editable grid fillers. Merging into a filler suspends sorting, then applies additions,
 * modifications and removals in that order, each filtered by an optional condition. Modifications
 * and removals are checked against the caller's lists of locally modified and locally removed
 * entities, and each kind of conflict asks the user at most once per call. The selection helpers
 * map the grid's selected row indices to source entities through the filler.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.UI
{
    internal static class ScreenUtils
    {
        /// <summary>
        /// Returns false when the user cancels the confirmation or the deletion fails, and true
        /// otherwise. The delete and the change notification run together inside one write lock
        /// while the loading dialog is shown. Any exception is caught inside the lambda and kept,
        /// so it can be reported after ShowLoading has been awaited.
        /// </summary>
        public static async Task<bool> DeleteEntityAsync(Action deleteCall, object? sender, DataChangedEventArgs dataChangedEventArgs, string entityTypeName, string entityInstanceName)
        {
            DialogResult result = MessageBox.Show(
                $"{entityTypeName} '{entityInstanceName}' will be deleted permanently.",
                "Confirmation",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning
            );

            if (result != DialogResult.OK) return false;

            // Assigned only inside the catch block of the lambda below, and read once the loading
            // dialog has been awaited.
            Exception? operationException = null;

            await LoadingDialog.ShowLoading(
                () => {
                    try
                    {
                        Utils.ExecuteInLock(LockType.WRITE, () => {
                            deleteCall.Invoke();

                            // Because this call comes after deleteCall in the same locked block, a
                            // throwing deleteCall skips it and listeners get no notification.
                            EntityUtils.NotifyDataChange(sender, dataChangedEventArgs);
                        });
                    }
                    catch(Exception e)
                    {
                        operationException = e;
                    }
                },
                $"Deleting {entityTypeName.ToLower()} '{entityInstanceName}'"
            );

            if (operationException is not null)
            {
                // An AggregateException's message is shown as it is, while any other exception
                // gets the generic prefix in front of its message.
                ShowErrorMessageBox((operationException is not AggregateException ? "An error occurred during the process: " : string.Empty) + operationException.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// If both a screen and a filler exist, the grid selects the single row found by IndexOf
        /// for the screen's displayed entity. The reference is cleared in every case, and since it
        /// is passed by ref this resets the caller's own variable.
        /// </summary>
        public static void ReselectEntity<T>(IMultiLevelDataGridView grid, ref IEntityScreen<T>? screen) where T : Entity
        {
            if (screen is not null && grid.DataGridFiller is not null)
                grid.SelectedIndices = new[] { grid.DataGridFiller.IndexOf(screen.DisplayedEntity) };

            screen = null;
        }

        public static DialogResult ShowUnsavedChangesMessageBox()
        {
            return MessageBox.Show(
                $"Do you want to save unsaved changes?",
                "Unsaved changes",
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question
            );
        }

        public static void ShowInvalidInputMessageBox(string message)
        {
            MessageBox.Show(message, "Invalid input", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void ShowErrorMessageBox(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Appends every added entity and then removes each removed one. List.Remove drops only the
        /// first matching element and does nothing when no element matches. An entity that appears
        /// in both sets is added and then removed again.
        /// </summary>
        public static void UpdateEntityListAfterDataChange<T>(this List<T> entities, DataChangedEventArgs e) where T : Entity
        {
            IEnumerable<T> additions = e.GetChangedEntities<T>(DataChangeType.ADDITION);
            IEnumerable<T> removals = e.GetChangedEntities<T>(DataChangeType.REMOVAL);

            entities.AddRange(additions);
            foreach (T removed in removals)
            {
                entities.Remove(removed);
            }
        }

        public static bool UpdateDataGridFillerAfterDataChange<T>(IEditableDataGridFiller<T> dataGridFiller, DataChangedEventArgs eventArgs) where T : Entity
        {
            return UpdateDataGridFillerAfterDataChange(dataGridFiller, eventArgs, null);
        }

        public static bool UpdateDataGridFillerAfterDataChange<T>(IEditableDataGridFiller<T> dataGridFiller, DataChangedEventArgs eventArgs, Func<T, bool>? condition) where T : Entity
        {
            // With two empty lists no entity can match a local edit, so no conflict dialog appears
            // and the empty type name is never shown.
            return UpdateDataGridFillerAfterDataChange(dataGridFiller, eventArgs, condition, new List<T>(), new List<T>(), string.Empty);
        }

        /// <summary>
        /// Returns true if any of the three phases met at least one entity that passed the
        /// condition. The phases run in order: additions, modifications, removals. Sorting is
        /// suspended before the first phase and restored after the last, using the value
        /// SuspendSorting returned. modifiedEntities and removedEntities are the caller's local
        /// state and are changed in place.
        /// </summary>
        public static bool UpdateDataGridFillerAfterDataChange<T, E>(IEditableDataGridFiller<T> dataGridFiller, DataChangedEventArgs eventArgs, Func<T, bool>? condition, IList<E> modifiedEntities, IList<T> removedEntities, string conflictEntityTypeName) where T : Entity where E : T
        {
            ISortableDataGridFiller? sortable = dataGridFiller as ISortableDataGridFiller;
            bool sortingPaused = sortable?.Sorter.SuspendSorting() ?? false;
            bool returnValue = false;

            returnValue |= UpdateDataGridFillerAfterDataAddition(dataGridFiller, eventArgs, condition);
            returnValue |= UpdateDataGridFillerAfterDataModification(dataGridFiller, eventArgs, condition, modifiedEntities, removedEntities, conflictEntityTypeName);
            returnValue |= UpdateDataGridFillerAfterDataRemoval(dataGridFiller, eventArgs, condition, modifiedEntities, removedEntities, conflictEntityTypeName);

            sortable?.Sorter.RestoreSorting(sortingPaused);

            return returnValue;
        }

        /// <summary>
        /// Every added entity that passes the condition is added to the filler. Returns true when
        /// at least one was added.
        /// </summary>
        private static bool UpdateDataGridFillerAfterDataAddition<T>(IEditableDataGridFiller<T> dataGridFiller, DataChangedEventArgs eventArgs, Func<T, bool>? condition) where T : Entity
        {
            bool returnValue = false;

            foreach (T writeEntity in eventArgs.GetChangedEntities<T>(DataChangeType.ADDITION))
            {
                if (condition is not null && !condition(writeEntity))
                    continue;

                dataGridFiller.Add(writeEntity);
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Any modified entity that passes the condition makes the result true. If it is among the
        /// local edits, the first such conflict asks whether to reload, and that one answer applies
        /// to every later conflict in this call. For example, three conflicting entities and a
        /// single Yes reload all three. If it is among the local removals, a separate one-time
        /// question decides whether to restore it. An entity in neither list leaves the grid
        /// untouched.
        /// </summary>
        private static bool UpdateDataGridFillerAfterDataModification<T, E>(IEditableDataGridFiller<T> dataGridFiller, DataChangedEventArgs eventArgs, Func<T, bool>? condition, IList<E> modifiedEntities, IList<T> removedEntities, string conflictEntityTypeName) where T : Entity where E : T
        {
            bool returnValue = false;

            bool? reloadChoice = null;
            bool? restoreChoice = null;

            foreach (T writeEntity in eventArgs.GetChangedEntities<T>(DataChangeType.MODIFICATION))
            {
                if (condition is not null && !condition(writeEntity))
                    continue;

                returnValue = true;
                // The position is kept so that a Yes answer can drop the local edit with RemoveAt.
                int index = modifiedEntities.FindIndex(e => e == writeEntity);

                if (index != -1)
                {
                    if (reloadChoice is null)
                    {
                        DialogResult result = MessageBox.Show(
                            $"Modified {conflictEntityTypeName.ToLower()} record was modified in other window! Do you want to reload data and lose changes you made here?",
                            $"{conflictEntityTypeName} record modified",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question
                        );

                        reloadChoice = result == DialogResult.Yes;
                    }

                    // Yes drops the local edit and refreshes the row from the changed entity. No
                    // keeps both the row and the local edit.
                    if (reloadChoice.Value is true)
                    {
                        modifiedEntities.RemoveAt(index);
                        dataGridFiller.Update(writeEntity);
                    }
                    continue;
                }

                // This is reached only for entities without a local edit.
                if (removedEntities.Contains(writeEntity))
                {
                    if(restoreChoice is null)
                    {
                        DialogResult result = MessageBox.Show(
                            $"Removed {conflictEntityTypeName.ToLower()} record was modified in other window! Do you want to restore it?",
                            $"{conflictEntityTypeName} record modified",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question
                        );

                        restoreChoice = result == DialogResult.Yes;
                    }

                    // Restoring means it is no longer a pending local removal and puts it back
                    // into the grid.
                    if(restoreChoice.Value is true)
                    {
                        removedEntities.Remove(writeEntity);
                        dataGridFiller.Add(writeEntity);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Any removed entity that passes the condition makes the result true. If it has a local
        /// edit, the first such conflict asks once whether to drop that edit along with the row. No
        /// keeps the row and the edit for all entities in this call. Otherwise the row is removed.
        /// </summary>
        private static bool UpdateDataGridFillerAfterDataRemoval<T, E>(IEditableDataGridFiller<T> dataGridFiller, DataChangedEventArgs eventArgs, Func<T, bool>? condition, IList<E> modifiedEntities, IList<T> removedEntities, string conflictEntityTypeName) where T : Entity where E : T
        {
            bool returnValue = false;

            bool? deleteChoice = null;

            foreach (T writeEntity in eventArgs.GetChangedEntities<T>(DataChangeType.REMOVAL))
            {
                if (condition is not null && !condition(writeEntity))
                    continue;

                returnValue = true;
                int index = modifiedEntities.FindIndex(e => e == writeEntity);
                if (index != -1)
                {
                    if (deleteChoice is null)
                    {
                        DialogResult result = MessageBox.Show(
                             $"Modified {conflictEntityTypeName.ToLower()} record was deleted by other control! Do you want to reload data and lose changes you made here?",
                            $"{conflictEntityTypeName} record deleted",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question
                        );

                        deleteChoice = result == DialogResult.Yes;
                    }

                    if (deleteChoice.Value is true)
                    {
                        modifiedEntities.RemoveAt(index);
                        dataGridFiller.Remove(writeEntity);
                    }
                    // The entity is skipped here so that a No answer does not reach the
                    // unconditional removal below.
                    continue;

                }

                dataGridFiller.Remove(writeEntity);
                // The entity no longer exists in the data, so any pending local removal for it is
                // discarded as well.
                removedEntities.Remove(writeEntity);
            }

            return returnValue;
        }

        /// <summary>
        /// Throws when the grid is bound to a different filler instance or when more than one row
        /// is selected. Returns default when nothing is selected, otherwise whatever the filler
        /// maps the single selected index to, which can itself be null.
        /// </summary>
        public static T? GetSingleSelectedItem<T>(IMultiLevelDataGridView multiLevelDataGridView, IDataGridFiller<T> dataGridFiller) where T : Entity
        {
            if(multiLevelDataGridView.DataGridFiller != dataGridFiller)
            {
                throw new ArgumentException("Wrong instance IDataGridFiller was supplied.", nameof(dataGridFiller));
            }

            IList<int> selectedIndices = multiLevelDataGridView.SelectedIndices;
            if (selectedIndices.Count > 1)
            {
                throw new InvalidOperationException("There is more than one row selected.");
            }

            if(selectedIndices.Count == 0)
            {
                return default;
            }

            return dataGridFiller.GetSourceEntity(selectedIndices[0]);
        }

        /// <summary>
        /// Uses the same filler-instance check as GetSingleSelectedItem, but accepts any number of
        /// selected rows. Indices the filler maps to null are skipped, so the result can have fewer
        /// items than there are selected rows.
        /// </summary>
        public static ICollection<T> GetSelectedItems<T>(IMultiLevelDataGridView multiLevelDataGridView, IDataGridFiller<T> dataGridFiller) where T : Entity
        {
            if (multiLevelDataGridView.DataGridFiller != dataGridFiller)
            {
                throw new ArgumentException("Wrong instance IDataGridFiller was supplied.", nameof(dataGridFiller));
            }

            IList<int> selectedIndices = multiLevelDataGridView.SelectedIndices;
            if (selectedIndices.Count == 0)
            {
                return Array.Empty<T>();
            }

            List<T> selected = new List<T>();

            foreach (int index in selectedIndices)
            {
                T? entity = dataGridFiller.GetSourceEntity(index);
                if (entity != null)
                {
                    selected.Add(entity);
                }
            }

            return selected;
        }

        /// <summary>
        /// Returns -1 when no row is selected, the one index when exactly one is selected, and
        /// throws when more are selected.
        /// </summary>
        public static int GetSingleSelectedIndex(IMultiLevelDataGridView multiLevelDataGridView)
        {
            IList<int> selectedIndices = multiLevelDataGridView.SelectedIndices;
            if (selectedIndices.Count > 1)
            {
                throw new InvalidOperationException("There is more than one row selected.");
            }

            return selectedIndices.Count == 1 ? selectedIndices[0] : -1;
        }

        /// <summary>
        /// True only when at least one row is selected and every selected row maps to a non-null
        /// entity whose SourceType is in source. An empty source array therefore yields false
        /// whenever anything is selected. For example, with two selected rows from sources A and B,
        /// passing only A returns false.
        /// </summary>
        public static bool IsAllSelectedHistoryItemFromSource<T>(IMultiLevelDataGridView multiLevelDataGridView, IDataGridFiller<T> dataGridFiller, params HistorySource[] source) where T : Entity, IHistoryEntity
        {
            IList<int> selectedIndices = multiLevelDataGridView.SelectedIndices;

            foreach (int index in selectedIndices)
            {
                T? entity = dataGridFiller.GetSourceEntity(index);
                if (entity is null || !source.Contains(entity.SourceType))
                {
                    return false;
                }
            }

            // With no selection the loop is skipped, and this check turns the empty case into
            // false.
            return selectedIndices.Count > 0;
        }
    }
}
