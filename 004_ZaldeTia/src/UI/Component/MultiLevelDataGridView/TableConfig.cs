using System.Collections.Generic;
using System.Data.Common;


namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{
    /// <summary>
    /// Represents a configuration of the <see cref="MultiLevelDataGridView"/>.
    /// </summary>
    public class TableConfig
    {
        /// <summary>
        /// Widths of columns.
        /// </summary>
        public List<int> ColumnWidths = new List<int>();
    }
}
