namespace DBPlugin.SQLite
{
    /// <summary>Configuration of the SQLite plugin, stored as the plugin's config node.</summary>
    internal class SQLiteConfig
    {
        /// <summary>Path of the database file.</summary>
        public string DBPath = "";
    }
}
