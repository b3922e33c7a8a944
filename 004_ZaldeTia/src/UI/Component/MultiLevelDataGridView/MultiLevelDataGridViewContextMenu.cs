using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{
    /// <summary>
    /// Helper class for MultiLevelDataGridViewControl that manages context menu
    /// </summary>
    internal class MultiLevelDataGridViewContextMenu
    {
        private ContextMenuStrip _contextMenuStrip = null;
        private object _currentItem = null;
        private readonly ObservableCollection<IRowContextMenuAction> _actions;

        /// <summary>
        /// Represents a context menu.
        /// </summary>
        public IList<IRowContextMenuAction> Actions => _actions;


        /// <summary>
        /// Initializes a new instance of the <see cref="MultiLevelDataGridViewContextMenu"/> class.
        /// </summary>
        public MultiLevelDataGridViewContextMenu()
        {
            _actions = new ObservableCollection<IRowContextMenuAction>();
            _actions.CollectionChanged += Actions_CollectionChanged;
        }

        private void Actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With no actions no strip is built, and an existing strip keeps its old items.
            if (Actions.Count == 0)
                return;

            if (_contextMenuStrip == null)
            {
                _contextMenuStrip = new ContextMenuStrip
                {
                    ShowCheckMargin = false,
                    ShowImageMargin = false
                };

            }

            // Clear and re-add all items
            _contextMenuStrip.Items.Clear();

            foreach (var actionItem in Actions)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(actionItem.Title);

                // Each handler captures its own action, but runs it on the item of the row that
                // last opened the menu.
                item.Click += (s, a) => OnItemClicked(actionItem);

                _contextMenuStrip.Items.Add(item);
            }
        }

        /// <summary>
        /// Gets actions if any set; otherwise, null.
        /// </summary>
        /// <param name="item">Item (row) which can be used to execute actions.</param>
        /// <returns>Actions if any set; otherwise, null.</returns>
        public ContextMenuStrip GetContextMenu(object item)
        {
            if (Actions.Count == 0)
                return null;

            // The clicked item is stored here so the menu items can act on it once chosen.
            _currentItem = item;

            return _contextMenuStrip;
        }

        private void OnItemClicked(IRowContextMenuAction item)
        {
            if (_currentItem == null)
                return;

            item.Execute(_currentItem);
        }
    }
}
