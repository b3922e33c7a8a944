/*
 * A titled action from a row's context menu that runs on that row's item.
 */
namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{
    public interface IRowContextMenuAction
    {
        string Title { get; }
        void Execute(object item);
    }
}
