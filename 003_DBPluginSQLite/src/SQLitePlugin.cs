/*
 * Provides the SQLite data store. GetDataManager resolves the configuration through GetConfig,
 * which falls back to a file beside the program when no path is stored. If that file is missing,
 * it creates the file with its schema and the first user, then returns an SQLiteDataManager
 * wrapped in a CacheDataManager. GetPluginSettingsControl passes the plugin itself to the settings
 * control, so the control reads the same resolved configuration. CreateDatabase runs every CREATE
 * TABLE of SCHEMA and the first-user insert inside one transaction and commits only after both
 * succeed.
 */
using Microsoft.Data.Sqlite;

using ZaldeTia.API;

namespace DBPlugin.SQLite
{
    /// <summary>Database plugin keeping the data in an SQLite file.</summary>
    public class SQLitePlugin : IDatabasePlugin
    {
        /// <summary>Credentials of the first user of a new database; changeable in Settings.</summary>
        private const string FIRST_USER_LOGIN = "admin";
        private const string FIRST_USER_PASSWORD = "admin";

        /// <summary>The tables that the SQL of SQLiteDataManager uses.</summary>
        private const string SCHEMA = @"
CREATE TABLE users (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, login TEXT NOT NULL UNIQUE, password TEXT NOT NULL, salt TEXT NOT NULL);
CREATE TABLE settings (id INTEGER PRIMARY KEY AUTOINCREMENT, key TEXT NOT NULL UNIQUE, value TEXT NOT NULL);
CREATE TABLE holiday_group (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, note TEXT NOT NULL DEFAULT '');
CREATE TABLE holiday (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, date TEXT NOT NULL, groupid INTEGER NOT NULL REFERENCES holiday_group(id));
CREATE TABLE currency (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, shortname TEXT NOT NULL, value TEXT NOT NULL DEFAULT '0', opentime TEXT NULL, closetime TEXT NULL, workingdays INTEGER NULL, holidays INTEGER NULL REFERENCES holiday_group(id));
CREATE TABLE currency_history (id INTEGER PRIMARY KEY AUTOINCREMENT, date TEXT NOT NULL, value TEXT NOT NULL, currency INTEGER NOT NULL REFERENCES currency(id), sourcetype INTEGER NOT NULL, sourceid INTEGER NOT NULL);
CREATE TABLE market (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, opentime TEXT NOT NULL, closetime TEXT NOT NULL, workingdays INTEGER NOT NULL, timezone TEXT NOT NULL, holidays INTEGER NULL REFERENCES holiday_group(id));
CREATE TABLE instrument (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, shortname TEXT NOT NULL, market INTEGER NOT NULL REFERENCES market(id), price TEXT NOT NULL DEFAULT '0', currency INTEGER NOT NULL REFERENCES currency(id));
CREATE TABLE instrument_history (id INTEGER PRIMARY KEY AUTOINCREMENT, date TEXT NOT NULL, price TEXT NOT NULL, instrument INTEGER NOT NULL REFERENCES instrument(id), sourcetype INTEGER NOT NULL, sourceid INTEGER NOT NULL);
CREATE TABLE portfolio (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, note TEXT NOT NULL DEFAULT '', currency INTEGER NOT NULL REFERENCES currency(id));
CREATE TABLE position (id INTEGER PRIMARY KEY AUTOINCREMENT, price TEXT NOT NULL, priceportfolio TEXT NOT NULL, amount TEXT NOT NULL, nullearning TEXT NOT NULL, portfolio INTEGER NOT NULL REFERENCES portfolio(id), instrument INTEGER NOT NULL REFERENCES instrument(id));
CREATE TABLE ""transaction"" (id INTEGER PRIMARY KEY AUTOINCREMENT, date TEXT NOT NULL, price TEXT NOT NULL, priceportfolio TEXT NOT NULL, amount TEXT NOT NULL, note TEXT NOT NULL DEFAULT '', position INTEGER NOT NULL REFERENCES position(id));
CREATE TABLE downloadtasks (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, enabled INTEGER NOT NULL, entityid INTEGER NOT NULL, entitytype INTEGER NOT NULL, resolution INTEGER NOT NULL, pluginid TEXT NOT NULL, pluginconfig TEXT NOT NULL, interval TEXT NOT NULL, lastrun TEXT NOT NULL, nextrun TEXT NOT NULL, priority INTEGER NOT NULL DEFAULT 0);
CREATE TABLE dashboards (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, width INTEGER NOT NULL);
CREATE TABLE dashboard_widgets (id INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT NOT NULL, x INTEGER NOT NULL, y INTEGER NOT NULL, width INTEGER NOT NULL, height INTEGER NOT NULL, typeid TEXT NOT NULL, config TEXT NOT NULL, dashboard INTEGER NOT NULL REFERENCES dashboards(id));
CREATE TABLE graphs (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, type INTEGER NOT NULL, interval INTEGER NOT NULL, rangeend TEXT NULL, rangelength REAL NOT NULL, config TEXT NOT NULL);
CREATE TABLE graph_series (id INTEGER PRIMARY KEY AUTOINCREMENT, graphid INTEGER NOT NULL REFERENCES graphs(id), type INTEGER NOT NULL, entitytype INTEGER NOT NULL, entityid INTEGER NOT NULL, number INTEGER NOT NULL, config TEXT NOT NULL);
";

        public string Id => "sqlite";
        public string Name => "SQLite";

        /// <summary>Used when no path is configured: a file beside the program.</summary>
        internal static string DefaultDBPath => Path.Combine(AppContext.BaseDirectory, "ZaldeTia.sqlite");

        /// <summary>
        /// A database file that does not exist yet is created with its tables and the first user;
        /// an existing file is used as it is.
        /// </summary>
        public IDataManager GetDataManager(IConfig config)
        {
            // DBPath is never empty here, because GetConfig replaces an empty or missing path with
            // DefaultDBPath.
            SQLiteConfig sqliteConfig = GetConfig(config);
            // Only the file's existence is checked, and it is checked on every call. A file that
            // is present is opened without looking at its tables, and a removed file is recreated
            // holding only the first user.
            if (!File.Exists(sqliteConfig.DBPath))
                CreateDatabase(sqliteConfig.DBPath);
            // Each call builds a new SQLiteDataManager from the resolved config and returns the
            // CacheDataManager wrapping it, not the SQLite manager itself.
            return new CacheDataManager(new SQLiteDataManager(sqliteConfig));
        }

        /// <summary>
        /// The control gets this SQLitePlugin, not a plain IPlugin, so it can call the internal
        /// GetConfig and show the same resolved path.
        /// </summary>
        public IPluginSettingsControl GetPluginSettingsControl(IConfig config)
        {
            return new SQLiteSettingsControl(this, config);
        }

        /// <summary>The stored configuration, with the default path when none is stored.</summary>
        internal SQLiteConfig GetConfig(IConfig config)
        {
            // A missing plugin config node gives null through ?. and falls through to a new
            // SQLiteConfig with an empty path. A stored node is deserialized into SQLiteConfig.
            SQLiteConfig sqliteConfig = config.GetPluginConfig(this)?.ToObject<SQLiteConfig>() ?? new SQLiteConfig();
            // IsNullOrEmpty catches both the empty default and a node whose DBPath is JSON null.
            // For example, a stored "" becomes ZaldeTia.sqlite in the program's base directory.
            if (string.IsNullOrEmpty(sqliteConfig.DBPath))
                sqliteConfig.DBPath = DefaultDBPath;
            return sqliteConfig;
        }

        private static void CreateDatabase(string path)
        {
            // ReadWriteCreate lets the connection create the missing file. ForeignKeys enforces
            // the REFERENCES clauses of SCHEMA on this connection.
            SqliteConnectionStringBuilder connectionStringBuilder = new()
            {
                DataSource = path,
                Mode = SqliteOpenMode.ReadWriteCreate,
                ForeignKeys = true
            };
            using SqliteConnection connection = new(connectionStringBuilder.ToString());
            connection.Open();
            using SqliteTransaction transaction = connection.BeginTransaction();
            using (SqliteCommand command = connection.CreateCommand())
            {
                // SCHEMA holds many statements in one text, and one ExecuteNonQuery runs them in
                // turn. The transaction table is quoted because TRANSACTION is an SQL keyword.
                command.CommandText = SCHEMA;
                command.ExecuteNonQuery();
            }
            using (SqliteCommand command = connection.CreateCommand())
            {
                // Hashed as SQLiteDataManager checks it at login: SHA-256 of salt + password.
                string salt = SQLiteUtils.GenerateSalt();
                command.CommandText = "INSERT INTO users (name, login, password, salt) VALUES ($name, $loginName, $password, $salt)";
                command.Parameters.AddWithValue("$name", "Administrator");
                command.Parameters.AddWithValue("$loginName", FIRST_USER_LOGIN);
                command.Parameters.AddWithValue("$password", SQLiteUtils.EncodeSHA256(salt + FIRST_USER_PASSWORD));
                // The salt is stored beside the hash so a login can rebuild salt + password and
                // compare the two hashes.
                command.Parameters.AddWithValue("$salt", salt);
                command.ExecuteNonQuery();
            }
            // Nothing is kept until this commit. If the schema or the insert throws, disposing the
            // uncommitted transaction rolls both back.
            transaction.Commit();
        }
    }
}
