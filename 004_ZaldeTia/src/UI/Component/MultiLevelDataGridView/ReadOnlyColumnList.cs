using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;


namespace ZaldeTia.UI.Component.MultiLevelDataGridView
{ 
    /// <summary>
    /// Represents a read-only list of columns.
    /// </summary>
    public class ReadOnlyColumnList : IReadOnlyList<DataGridViewColumn>
    {
        private readonly DataGridViewColumnCollection _columnCollection;


        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyColumnList"/> class.
        /// </summary>
        /// <param name="columnCollection">The enclosed column collection.</param>
        public ReadOnlyColumnList(DataGridViewColumnCollection columnCollection)
        {
            _columnCollection = columnCollection;
        }

        /// <summary>
        /// Gets the column element at the specified index.
        /// </summary>
        public DataGridViewColumn this[int index] => _columnCollection[index];

        /// <summary>
        /// The total number of elements that can be enumerated in the collection.
        /// </summary>
        public int Count => _columnCollection.Count;

        /// <summary>
        /// Returns an enumerator that iterates through this collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator"/> that represents this enumerator.</returns>
        public IEnumerator<DataGridViewColumn> GetEnumerator()
        {
            // The non-generic column collection is re-yielded to expose it as a typed enumeration.
            foreach (DataGridViewColumn column in _columnCollection)
            {
                yield return column;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator"/> that represents this enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
