/*
 * Contracts a data grid reads its rows through: the columns, the row count, the text of each cell
 * by row and column index, the entity behind a row, and an optional child filler per row for
 * nested grids. The derived interfaces add direct access to the typed entities and single or batch
 * add, remove and update of rows.
 */
using ZaldeTia.API.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZaldeTia.Data.DataGridFiller
{
    public interface IDataGridFiller
    {
        IReadOnlyList<Column> Columns { get; }
        int RowCount { get; }
        bool CanShowSubDataGrid { get; set; }

        string GetCellValue(int row, int cell);
        object? GetSourceEntity(int row);
        Task<IDataGridFiller?> GetSubDataGridFillerAsync(int row);
        Task LoadAsync();
        int IndexOf(object entity);
    }

    public interface IBrowsableDataGridFiller<T> : IDataGridFiller<T> where T : class
    {
        IReadOnlyList<T> Entities { get; }
    }

    public interface IEditableDataGridFiller<T> : IDataGridFiller<T> where T : class
    {
        int Add(T entity);
        void Remove(T entity);
        int Update(T entity);
    }

    public interface IRangeEditableDataGridFiller<T> : IEditableDataGridFiller<T> where T : class
    {
        void AddRange(IEnumerable<T> entities);
        void RemoveRange(IEnumerable<T> entities);
    }
}
