namespace DBPlugin.SQLite
{
    internal enum TransactionLogOperation
    {
        Add,
        Modify,
        Delete
    }

    /// <summary>One logged change that can be undone.</summary>
    internal interface ITransactionLogItem
    {
        void Revert();
    }

    /// <summary>Changes made during a transaction, undone on rollback.</summary>
    internal class TransactionLog
    {
        private readonly List<ITransactionLogItem> _items = new();

        public void Log(ITransactionLogItem item)
        {
            _items.Add(item);
        }

        /// <summary>Reverts the logged changes, the latest first.</summary>
        public void Rollback()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
                _items[i].Revert();
            _items.Clear();
        }
    }
}
