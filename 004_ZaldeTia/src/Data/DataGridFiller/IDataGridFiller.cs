using ZaldeTia.UI.Dialog;
using System.Runtime.InteropServices;

namespace ZaldeTia.Data.DataGridFiller;

// ---------------------------------------- IDataGridFiller & Impl ----------------------------------------

/// <summary>
/// Represents any class, which is able to populate/fill the cells of a DataGrid
/// with entity data.
/// </summary>
/// <typeparam name="T">Type of entities</typeparam>
public interface IDataGridFiller<T> : IDataGridFiller
    where T : class
{
    /// <summary>
    /// Returns the entity for the given row.
    /// </summary>
    /// <param name="row">The row</param>
    /// <returns>The entity</returns>
    public new T? GetSourceEntity(int row);
    /// <summary>
    /// The non-generic interface gets its typed result, converted to object, through this default
    /// implementation.
    /// </summary>
    object? IDataGridFiller.GetSourceEntity(int row) => GetSourceEntity(row);

    /// <summary>
    ///  Returns the row index of the given entity.
    /// </summary>
    public int IndexOf(T entity);
    /// <summary>
    /// An object of the wrong type gives -1, the same result as an entity that is not in the list.
    /// </summary>
    int IDataGridFiller.IndexOf(object entity) => (entity is T obj) ? IndexOf(obj) : -1;
}

// ---------------------------------------- Column ----------------------------------------

/// <summary>
/// General column in a DataGrid.
/// </summary>
public class Column
{
    /// <summary>
    /// The name of the column.
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Specifies how the text in this column is aligned.
    /// </summary>
    public ColumnTextAlignment TextAlignment { get; init; } = ColumnTextAlignment.Left;
}

/// <summary>
/// Column with generator expression.
/// </summary>
public class Column<T> : Column
{
    /// <summary>
    /// Method, which returns the value of this column for a given entity.
    /// </summary>
    public Func<T, string> ValueGetter { get; init; } = _ => string.Empty;
}

/// <summary>
/// Column with generator and comparator expression, specifying how entities of this column type are compared to another.
/// <para>Can be used by a Sorter to sort the DataGrid.</para>
/// </summary>
public class SortableColumn<T> : Column<T>
{
    /// <summary>
    /// Comparator expression, specifying how entities of this column type are compared to another.
    /// <para>Can be used by a Sorter to sort the DataGrid.</para>
    /// </summary>
    public Comparison<T> ValueComparator { get; init; } = (_, _) => 0;
}
