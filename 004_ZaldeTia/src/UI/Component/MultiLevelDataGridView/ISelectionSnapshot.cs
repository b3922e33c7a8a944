namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{
    /// <summary>
    /// Opaque selection state of a grid, restored after its rows are reloaded.
    /// </summary>
    public interface ISelectionSnapshot
    {
    }
}
