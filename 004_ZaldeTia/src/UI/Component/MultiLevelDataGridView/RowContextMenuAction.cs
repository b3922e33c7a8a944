using System;
using System.Windows.Forms;

namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{
    /// <summary>
    /// Represents an item in a context menu.
    /// </summary>
    public class RowContextMenuAction<T> : IRowContextMenuAction
    {
        private readonly Action<T> _action;

        /// <summary>
        /// Gets or sets the context menu item name.
        /// </summary>
        public string Title { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="RowContextMenuAction{T}"/> class.
        /// </summary>
        /// <param name="title">Context menu item name.</param>
        /// <param name="action">Action executed for the row item.</param>
        public RowContextMenuAction(string title, Action<T> action)
        {
            Title = title;
            _action = action;
        }

        /// <summary>
        /// Executes the action for the specified row item.
        /// </summary>
        /// <param name="item">Row item.</param>
        public void Execute(object item)
        {
            // A null item or one of another type is rejected with an exception rather than being
            // passed on to the action.
            if (item is T typedItem)
            {
                _action(typedItem);
            }
            else
            {
                throw new ArgumentException("Incorrect type of item supplied.", nameof(item));
            }
        }
    }

}
