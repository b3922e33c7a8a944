/*
 * Stores the program's entities in an SQLite database file and rebuilds them as entity objects for
 * the rest of the program. Each data method takes the shared lock and calls Connect, which opens
 * the connection on first use or again after it was closed. It then builds a parameterized command
 * and either maps result rows into entities or writes or deletes one row. List methods load
 * referenced entities (currency, market, portfolio, instrument and so on) through
 * ParentDataManager, so that property has to be set first. Saves and deletes record an undo item
 * while ExecuteInTransaction runs, so a failed batch rolls back both the database and the
 * in-memory entity state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using Microsoft.Data.Sqlite;

using ZaldeTia.API;
using ZaldeTia.API.Entity;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
namespace DBPlugin.SQLite
{
    /// <summary>Implementation of an SQLite database data manager.</summary>
    internal class SQLiteDataManager : IEditableDataManager
    {
        /// <summary>
        /// SQLite extended result code that ExecuteInForeignKeyCheck compares with
        /// SqliteException.SqliteExtendedErrorCode. A match becomes ForeignKeyViolationException;
        /// any other code is rethrown unchanged.
        /// </summary>
        private const int ERROR_CONSTRAINT_FOREIGN_KEY = 787;

        /// <summary>
        /// Created lazily by Connect and replaced by a new connection whenever it is not open. It
        /// is null until the first data call and may hold a closed connection after Dispose.
        /// </summary>
        private SqliteConnection? _connection;
        /// <summary>
        /// Kept for the life of the manager; only DBPath is read from it, each time Connect builds
        /// a new connection.
        /// </summary>
        private readonly SQLiteConfig _config;
        /// <summary>
        /// Non-null only while the outermost ExecuteInTransaction call runs. Every save and delete
        /// logs through the null-conditional operator, so outside a transaction nothing is
        /// recorded. A non-null value is also how ExecuteInTransaction recognizes a nested call.
        /// </summary>
        private TransactionLog? _transactionLog = null;
        /// <summary>
        /// Guards the connection and the transaction log. A C# lock can be re-entered by the thread
        /// that holds it, and the nested calls here depend on that. ChangeCredentials calls
        /// TryLoginUser, which calls GetUserSalt, and DeletePortfolio calls ExecuteInTransaction
        /// and DeleteEntity; each of these takes the lock again.
        /// </summary>
        private readonly object _lock = new();
        /// <summary>
        /// Manager used by the list methods to turn foreign-key columns into entity objects. It
        /// starts as null and those methods dereference it without a check. It must be assigned
        /// before any list whose rows reference other entities is read.
        /// </summary>
        public IDataManager? ParentDataManager { get; set; } = null;

        #region Constructor, Connect and Dispose
        /// <summary>
        /// Creates a data manager with the given configuration.
        /// </summary>
        internal SQLiteDataManager(SQLiteConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Makes sure the database connection is open.
        /// </summary>
        [MemberNotNull(nameof(_connection))]
        private void Connect()
        {
            // An already open connection is reused. A null or closed one, for example after
            // Dispose or after a failed Open, falls through and is replaced, so every operation
            // can call Connect first without checking.
            if (_connection is not null && _connection.State == System.Data.ConnectionState.Open)
                return;
            // ReadWriteCreate creates the database file when it does not exist. ForeignKeys = true
            // turns on foreign key enforcement for this connection; the foreign key error
            // translation in the delete methods only has something to catch because of this
            // setting.
            SqliteConnectionStringBuilder connectionStringBuilder = new()
            {
                DataSource = _config.DBPath,
                Mode = SqliteOpenMode.ReadWriteCreate,
                ForeignKeys = true
            };
            // A new connection object is built on every reconnect rather than reopening the old
            // one, so settings always come from the current config.
            _connection = new SqliteConnection(connectionStringBuilder.ToString());
            // If Open throws, _connection already points at the unopened object. The next Connect
            // call sees it is not open and tries again with a new one.
            _connection.Open();
        }

        /// <summary>
        /// Closes the database connection if it was open.
        /// </summary>
        public void Dispose()
        {
            // Only closes the connection, under the lock so it cannot cut off a running operation.
            // The instance stays usable: any later data call reopens through Connect.
            lock (_lock)
            {
                //Close the database connection
                if (_connection is not null && _connection.State == System.Data.ConnectionState.Open)
                    _connection.Close();
            }
        }
        #endregion

        /// <summary>Cleans up the data storage.</summary>
        public void CleanUpDatabase()
        {
            lock (_lock)
            {
                // Connect runs inside the lock, like in every other method, so two threads never
                // race to create the connection.
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // VACUUM rebuilds the database file so space freed by deleted rows is given back.
                // SQLite does not allow VACUUM inside an open transaction, so this belongs outside
                // ExecuteInTransaction.
                command.CommandText = "VACUUM";
                command.ExecuteNonQuery();
            }
        }
        /// <summary>Runs the given operations as an atomic transaction.</summary>
        /// <param name="operationsInTransaction">The operations to execute in the transaction.</param>
        public void ExecuteInTransaction(Action operationsInTransaction)
        {
            // The lock is held for the whole batch. Other threads wait until the transaction has
            // committed or rolled back and cannot slip their statements into it.
            lock (_lock)
            {
                Connect();
                // A non-null log means an outer call already began a transaction. The operations
                // simply run inside it, and any exception they throw goes up to the outer call,
                // which rolls back the whole batch, inner work included.
                if (_transactionLog is not null)
                {
                    operationsInTransaction();
                    return;
                }
                // The database transaction and the log are started together. Every save and delete
                // inside operationsInTransaction then writes an undo item into this log.
                var transaction = _connection.BeginTransaction();
                _transactionLog = new();
                try
                {
                    // If this completes without an exception, Commit makes all statements
                    // permanent at once. The log is then just dropped in finally, because there is
                    // nothing to undo.
                    operationsInTransaction();
                    transaction.Commit();
                }
                catch (Exception)
                {
                    // The database is rolled back first. Then the log undoes the in-memory side:
                    // added entities are reverted, modified ones get their snapshot back, deleted
                    // ones are restored. Finally the original exception is rethrown to the caller.
                    transaction.Rollback();
                    _transactionLog.Rollback();
                    throw;
                }
                finally
                {
                    // Runs on success and on failure, so the transaction object is always
                    // released.
                    transaction.Dispose();
                    // Clearing the log here means the next call starts its own transaction rather
                    // than being treated as nested inside a finished one.
                    _transactionLog = null;
                }
            }
        }
        /// <summary>Executes the given operation.</summary>
        /// <param name="operation">The operation to execute.</param>
        /// <exception cref="ForeignKeyViolationException">Thrown if the operation results in a foreign key violation.</exception>
        private static void ExecuteInForeignKeyCheck(Action operation)
        {
            // Only translates errors. It starts no transaction and takes no lock; the calling
            // delete method supplies both.
            try
            {
                operation();
            }
            catch (SqliteException e)
            {
                // Only the foreign key code is turned into ForeignKeyViolationException, with the
                // SqliteException kept as inner exception. Every other SqliteException goes up
                // unchanged, and non-SQLite exceptions are not caught at all.
                if (e.SqliteExtendedErrorCode == ERROR_CONSTRAINT_FOREIGN_KEY)
                    throw new ForeignKeyViolationException("A foreign key constraint failed during the operation.", e);
                else
                    throw;
            }
        }

        /// <summary>
        /// Takes no lock itself; TryLoginUser does. An unknown login and a wrong password both end
        /// here as the same IncorrectCredentialsException, so the caller cannot tell them apart.
        /// </summary>
        public UserEntity LoginUser(string loginName, string password)
        {
            if (!TryLoginUser(loginName, password, out UserEntity? userEntity))
                throw new IncorrectCredentialsException();
            return userEntity;
        }
        public UserEntity ChangeCredentials(UserEntity userEntity, string? newLogin, string oldPassword, string? newPassword)
        {
            lock (_lock)
            {
                Connect();

                // The old password is checked against the login stored on the passed entity, not
                // against newLogin. The entity this returns is discarded because only the yes or
                // no answer is needed.
                if (!TryLoginUser(userEntity.LoginName, oldPassword, out UserEntity _))
                    throw new IncorrectCredentialsException();

                // A null newLogin or newPassword keeps the current value. A fresh salt is
                // generated on every call, so the stored hash and salt are rewritten even when
                // only the login changes.
                newLogin ??= userEntity.LoginName;
                newPassword ??= oldPassword;
                var salt = SQLiteUtils.GenerateSalt();

                using var command = _connection.CreateCommand();
                command.CommandText =
                    "UPDATE users SET login = $loginName, password = $password, salt = $salt WHERE id = $id";
                command.Parameters.AddWithValue("$loginName", newLogin);
                // The stored value is the encoding of the salt followed by the plain password.
                // TryLoginUser rebuilds the same concatenation at login, so the two must stay in
                // step.
                command.Parameters.AddWithValue("$password", SQLiteUtils.EncodeSHA256(salt + newPassword));
                command.Parameters.AddWithValue("$salt", salt);
                // The row is found by id, so the UPDATE still hits the right user when the login
                // itself is being changed.
                command.Parameters.AddWithValue("$id", (long)userEntity.Id);
                command.ExecuteNonQuery();

                // Only Name and LoginName are set on the entity; the password and salt never enter
                // entity data.
                UserEntity.Data newData = new() { Name = userEntity.Name, LoginName = newLogin };
                // The log item is built before UpdateEntity, so its snapshot holds the old login.
                // Swapping these two lines would make a rollback restore the new login instead.
                _transactionLog?.Log(new DatabaseTransactionLogItem<UserEntity, UserEntity.Data>(userEntity, TransactionLogOperation.Modify));
                IDataManager.UpdateEntity<UserEntity, UserEntity.Data>(userEntity, newData);
                return userEntity;
            }
        }
        /// <summary>Attempts to login a user with the given credentials and returns the user entity if successful.</summary>
        /// <param name="loginName">The login name.</param>
        /// <param name="password">The password.</param>
        /// <param name="userEntity">The user entity.</param>
        /// <returns>true, if the login credentials were correct; false, otherwise.</returns>
        private bool TryLoginUser(string loginName, string password, [NotNullWhen(true)] out UserEntity? userEntity)
        {
            // Also called from inside ChangeCredentials, which already holds the lock; re-entering
            // it on the same thread is allowed.
            lock (_lock)
            {
                // Set to null first so every false return leaves the out value null, as the
                // NotNullWhen(true) attribute promises.
                userEntity = null;
                Connect();

                // Login works in two steps. First the salt is fetched by login name alone. Then a
                // row must match both the login and the hash of that salt plus the given password.
                // If no user has this login, the method returns false without hashing.
                string? salt = GetUserSalt(loginName);
                if (salt is null)
                {
                    return false;
                }

                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT id, name FROM users WHERE login = $loginName AND password = $password";
                command.Parameters.AddWithValue("$loginName", loginName);
                // Example: salt s and password p are hashed as the string s+p. This only matches
                // if ChangeCredentials stored the hash of the same s+p.
                command.Parameters.AddWithValue("$password", SQLiteUtils.EncodeSHA256(salt + password));
                using SqliteDataReader reader = command.ExecuteReader();
                // No row here means the login exists but the hash differs, so the password was
                // wrong.
                if (!reader.Read())
                    return false;
                // LoginName comes from the argument rather than the row; the query matched on that
                // exact value, so the two are equal.
                UserEntity.Data data = new() { Name = reader.GetString(1), LoginName = loginName };
                userEntity = UserEntity.Create(reader.GetInt32(0));
                // The new entity is created with the row's id and filled through
                // IDataManager.UpdateEntity. It is not logged, because loading is not a change to
                // undo.
                IDataManager.UpdateEntity<UserEntity, UserEntity.Data>(userEntity, data);
                return true;
            }
        }

        /// <summary>
        /// Looks up the salt column for one login name.
        /// </summary>
        private string? GetUserSalt(string loginName)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT salt FROM users WHERE login = $loginName";
                command.Parameters.AddWithValue("$loginName", loginName);
                using SqliteDataReader reader = command.ExecuteReader();
                // Returns null when no user has this login. If several rows matched, only the
                // first row's salt is read.
                if (!reader.Read())
                    return null;
                return reader.GetString(0);
            }
        }

        /// <summary>
        /// Each list method follows the same shape: a fixed SELECT, an optional WHERE built from
        /// the filters, an ORDER BY chosen from orderBy, then a row limit. Each row is then turned
        /// into an entity.
        /// </summary>
        public List<PortfolioEntity> GetPortfolioList(
            PortfolioEntity.Filters? filters, PortfolioEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT e.id, e.name, e.note, e.currency FROM 'portfolio' as e";
                // Null filters mean no WHERE clause at all. Otherwise AddGlobalFilters adds the
                // conditions and parameters shared by all filter types. The entity-specific ones
                // follow, and CreateWhereClause joins the collected list.
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.CurrencyId is not null)
                    {
                        // The value is bound as a parameter and only the placeholder goes into the
                        // SQL text. The same pattern holds for every filter in this class.
                        conditions.Add($"e.currency = $currency");
                        command.Parameters.AddWithValue("$currency", (long)filters.CurrencyId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                // An orderBy value without a case throws NotImplementedOrderByException while the
                // SQL is still being built, before any query runs. The order direction is turned
                // into SQL text by GetSQLiteString.
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    PortfolioEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(PortfolioEntity.OrderBy), orderBy)
                };
                // Appended last because SQLite expects the row limit after ORDER BY.
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<PortfolioEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The currency is loaded through ParentDataManager with an Id filter and -1 as
                    // maxResults. Indexing with [0] takes the single match and throws if nothing
                    // comes back for that id.
                    var currency = ParentDataManager.GetCurrencyList(new CurrencyEntity.Filters { Id = reader.GetInt64(3) }, default, default, -1);
                    // Entities are created with the stored id and then filled through
                    // IDataManager.UpdateEntity, the same way in all the list methods.
                    var portfolio = PortfolioEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<PortfolioEntity, PortfolioEntity.Data>(portfolio, new PortfolioEntity.Data
                    {
                        Name = reader.GetString(1),
                        Note = reader.GetString(2),
                        Currency = currency[0]
                    });
                    entities.Add(portfolio);
                }
                return entities;
            }
        }
        /// <summary>
        /// entity.IsNew chooses between INSERT and UPDATE. Both share the data parameters; only
        /// UPDATE binds $id.
        /// </summary>
        public EntityId SavePortfolio(PortfolioEntity entity, PortfolioEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO portfolio (name, note, currency) " +
                            "VALUES ($name, $note, $currency)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE portfolio SET name = $name, note = $note, currency = $currency WHERE id = $id";
                        // Only the UPDATE binds $id; an INSERT leaves the id to the database.
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    command.Parameters.AddWithValue("$note", newData.Note);
                    // The portfolio stores only the currency's id; GetPortfolioList loads the full
                    // currency again from that id.
                    command.Parameters.AddWithValue("$currency", (long)newData.Currency.Id);
                    command.ExecuteNonQuery();

                    // Logged only after ExecuteNonQuery succeeded, so a failed statement leaves
                    // nothing to undo. IsNew is read before the id is fetched, so a new entity is
                    // logged as Add and an existing one as Modify. For Modify, the item's snapshot
                    // of the current data is what a rollback restores.
                    _transactionLog?.Log(new DatabaseTransactionLogItem<PortfolioEntity, PortfolioEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    // The id comes from GetEntityIdOrInsertedId, which is given the command that
                    // just ran. It is called inside the using block, before the command is
                    // disposed.
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        public void DeletePortfolio(PortfolioEntity entity)
        {
            lock (_lock)
            {
                // A new portfolio has no row yet, so there is nothing to delete or log.
                if (entity.IsNew)
                    return;
                // The delete and its log item run through ExecuteInTransaction so they succeed or
                // roll back together. When a transaction is already running, this simply joins it.
                ExecuteInTransaction(() =>
                {
                    DeleteEntity("portfolio", (long)entity.Id);
                    _transactionLog?.Log(new DatabaseTransactionLogItem<PortfolioEntity, PortfolioEntity.Data>(entity, TransactionLogOperation.Delete));
                });
            }
        }

        /// <summary>
        /// Positions are read together with their instrument row through a JOIN.
        /// </summary>
        public List<PositionEntity> GetPositionList(
            PositionEntity.Filters? filters, PositionEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // The JOIN on instrument is what allows filtering by the instrument's currency and
                // ordering by instrument name. As an inner join, it leaves out positions whose
                // instrument row is missing.
                command.CommandText =
                    "SELECT e.id, e.price, e.priceportfolio, e.amount, e.nullearning, e.portfolio, e.instrument FROM position as e JOIN instrument as i ON i.id = e.instrument";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.PortfolioId is not null)
                    {
                        conditions.Add($"e.portfolio = $portfolioID");
                        command.Parameters.AddWithValue("$portfolioID", (long)filters.PortfolioId.Value);
                    }
                    if (filters.InstrumentId is not null)
                    {
                        conditions.Add($"e.instrument = $instrumentID");
                        command.Parameters.AddWithValue("$instrumentID", (long)filters.InstrumentId.Value);
                    }
                    if (filters.InstrumentCurrencyId is not null)
                    {
                        // Filters on the joined instrument's currency (i.currency), not on a
                        // column of the position itself.
                        conditions.Add($"i.currency = $currencyID");
                        command.Parameters.AddWithValue("$currencyID", (long)filters.InstrumentCurrencyId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    PositionEntity.OrderBy.INSTRUMENT_NAME => $"i.name {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(PositionEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<PositionEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Each row triggers two lookups through ParentDataManager, one for the
                    // portfolio and one for the instrument, each narrowed by Id. Either [0] throws
                    // if the referenced row is not returned.
                    var portfolioList = ParentDataManager.GetPortfolioList(new PortfolioEntity.Filters { Id = reader.GetInt64(5) }, default, default, -1);
                    var instrumentList = ParentDataManager.GetInstrumentList(new InstrumentEntity.Filters { Id = reader.GetInt64(6) }, default, default, -1);
                    var position = PositionEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<PositionEntity, PositionEntity.Data>(position, new PositionEntity.Data
                    {
                        Price = reader.GetDecimal(1),
                        PricePortfolio = reader.GetDecimal(2),
                        Amount = reader.GetDecimal(3),
                        NullEarning = reader.GetDecimal(4),
                        Portfolio = portfolioList[0],
                        Instrument = instrumentList[0]
                    });
                    entities.Add(position);
                }
                return entities;
            }
        }

        /// <summary>
        /// Writes all six position columns on both insert and update.
        /// </summary>
        public EntityId SavePosition(PositionEntity entity, PositionEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO position (price, priceportfolio, amount, nullearning, portfolio, instrument) " +
                            "VALUES ($price, $priceportfolio, $amount, $nullearning, $portfolio, $instrument)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE position SET price = $price, priceportfolio = $priceportfolio, amount = $amount, nullearning = $nullearning, portfolio = $portfolio, instrument = $instrument WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$price", newData.Price);
                    command.Parameters.AddWithValue("$priceportfolio", newData.PricePortfolio);
                    command.Parameters.AddWithValue("$amount", newData.Amount);
                    command.Parameters.AddWithValue("$nullearning", newData.NullEarning);
                    // Only the ids of the referenced portfolio and instrument are stored;
                    // GetPositionList loads them again by id.
                    command.Parameters.AddWithValue("$portfolio", (long)newData.Portfolio.Id);
                    command.Parameters.AddWithValue("$instrument", (long)newData.Instrument.Id);
                    command.ExecuteNonQuery();

                    // Logged after the write succeeded; Add or Modify depends on IsNew as it was
                    // before this save.
                    _transactionLog?.Log(new DatabaseTransactionLogItem<PositionEntity, PositionEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        public void DeletePosition(PositionEntity entity)
        {
            lock (_lock)
            {
                // Runs inside ExecuteInTransaction, like DeletePortfolio, so the row removal and
                // its log item commit or roll back together.
                ExecuteInTransaction(() =>
                {
                    DeleteEntity("position", (long)entity.Id);
                    _transactionLog?.Log(new DatabaseTransactionLogItem<PositionEntity, PositionEntity.Data>(entity, TransactionLogOperation.Delete));
                });
            }
        }

        /// <summary>Gets the list of currencies that are stored in the data storage.</summary>
        /// <param name="filters">The filters to use for selecting the currencies.</param>
        /// <param name="orderBy">The type of information to order the results by.</param>
        /// <param name="order">The ordering direction.</param>
        /// <param name="maxResults">The maximum number of results to get (or negative for unlimited).</param>
        /// <returns>A list of currencies.</returns>
        public List<CurrencyEntity> GetCurrencyList(
            CurrencyEntity.Filters? filters, CurrencyEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT e.id, e.name, e.shortname, e.value, e.opentime, e.closetime, e.workingdays, e.holidays FROM 'currency' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    // Optional filter on the holiday group column; currencies without a group have
                    // NULL there and are never matched by this condition.
                    if (filters.HolidayGroupId is not null)
                    {
                        conditions.Add($"e.holidays = $holidaysID");
                        command.Parameters.AddWithValue("$holidaysID", (long)filters.HolidayGroupId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    CurrencyEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    CurrencyEntity.OrderBy.SHORT_NAME => $"e.shortname {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(CurrencyEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<CurrencyEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    HolidayGroupEntity? holidayGroup;
                    // The holidays column can be NULL. Only a non-null id causes a holiday group
                    // lookup, and that lookup's [0] throws if the group is not returned.
                    if (!reader.IsDBNull(7))
                    {
                        var holidayGroups = ParentDataManager.GetHolidayGroupList(new() { Id = reader.GetInt64(7) }, default, default, -1);
                        holidayGroup = holidayGroups[0];
                    }
                    else
                        holidayGroup = null;
                    var currency = CurrencyEntity.Create(reader.GetInt64(0));
                    // Open time, close time, working days and holiday group are optional and
                    // become null when their column is NULL.
                    IDataManager.UpdateEntity<CurrencyEntity, CurrencyEntity.Data>(currency, new CurrencyEntity.Data
                    {
                        Name = reader.GetString(1),
                        ShortName = reader.GetString(2),
                        Value = reader.GetDecimal(3),
                        OpenTime = reader.IsDBNull(4) ? null : reader.GetDateTime(4).ToLocalTime(),
                        CloseTime = reader.IsDBNull(5) ? null : reader.GetDateTime(5).ToLocalTime(),
                        WorkingDays = reader.IsDBNull(6) ? null : new DaysSelector(reader.GetByte(6)),
                        HolidayGroup = holidayGroup
                    });
                    entities.Add(currency);
                }
                return entities;
            }
        }

        /// <summary>
        /// History rows can be filtered by currency, by an inclusive date range and by source type.
        /// </summary>
        public List<CurrencyHistoryEntity> GetCurrencyHistoryList(
            CurrencyHistoryEntity.Filters? filters, CurrencyHistoryEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT e.id, e.date, e.value, e.currency, e.sourcetype, e.sourceid FROM 'currency_history' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.CurrencyId is not null)
                    {
                        conditions.Add($"e.currency = $currency");
                        command.Parameters.AddWithValue("$currency", (long)filters.CurrencyId.Value);
                    }
                    if (filters.DateLowerThanOrEqualTo is not null)
                    {
                        conditions.Add($"e.date <= $maxdate");
                        // The date bounds are converted to UTC because dates are written in UTC.
                        // Both bounds are inclusive, so a row dated exactly on either bound is
                        // returned.
                        command.Parameters.AddWithValue("$maxdate", filters.DateLowerThanOrEqualTo.Value.ToUniversalTime());
                    }
                    if (filters.DateGreaterThanOrEqualTo is not null)
                    {
                        conditions.Add($"e.date >= $mindate");
                        command.Parameters.AddWithValue("$mindate", filters.DateGreaterThanOrEqualTo.Value.ToUniversalTime());
                    }
                    if (filters.HistorySourceType is not null)
                    {
                        conditions.Add($"e.sourcetype = $sourcetype");
                        // The source type is compared as its integer value, matching the (int)
                        // cast used in SaveCurrencyHistory.
                        command.Parameters.AddWithValue("$sourcetype", (int)filters.HistorySourceType.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    CurrencyHistoryEntity.OrderBy.DATE => $"e.date {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(CurrencyHistoryEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<CurrencyHistoryEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The currency is loaded by id for every history row, so a long list issues
                    // one extra list call per row.
                    var currencies = ParentDataManager.GetCurrencyList(new CurrencyEntity.Filters { Id = reader.GetInt64(3) }, default, default, -1);
                    var history = CurrencyHistoryEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<CurrencyHistoryEntity, CurrencyHistoryEntity.Data>(history, new CurrencyHistoryEntity.Data
                    {
                        Date = reader.GetDateTime(1).ToLocalTime(),
                        Value = reader.GetDecimal(2),
                        Currency = currencies[0],
                        SourceType = (HistorySource)reader.GetInt32(4),
                        SourceId = reader.GetInt64(5)
                    });
                    entities.Add(history);
                }
                return entities;
            }
        }
        /// <summary>
        /// Writes all currency columns, mapping each optional value to NULL when it is absent.
        /// </summary>
        public EntityId SaveCurrency(CurrencyEntity entity, CurrencyEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO currency (name, shortname, value, opentime, closetime, workingdays, holidays) " +
                            "VALUES ($name, $shortname, $value, $opentime, $closetime, $workingdays, $holidays)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE currency SET name = $name, shortname = $shortname, value = $value, opentime = $opentime, closetime = $closetime, workingdays = $workingdays, holidays = $holidays WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    command.Parameters.AddWithValue("$shortname", newData.ShortName);
                    command.Parameters.AddWithValue("$value", newData.Value);
                    // An absent value is bound as DBNull.Value so the column becomes NULL, which
                    // GetCurrencyList maps back to null. Present times are converted to UTC first.
                    command.Parameters.AddWithValue("$opentime", newData.OpenTime.HasValue ? newData.OpenTime.Value.ToUniversalTime() : DBNull.Value);
                    command.Parameters.AddWithValue("$closetime", newData.CloseTime.HasValue ? newData.CloseTime.Value.ToUniversalTime() : DBNull.Value);
                    command.Parameters.AddWithValue("$workingdays", newData.WorkingDays.HasValue ? newData.WorkingDays.Value.Selected : DBNull.Value);
                    // Only the group's id is stored, or NULL when the currency has no holiday
                    // group.
                    command.Parameters.AddWithValue("$holidays", newData.HolidayGroup == null ? DBNull.Value : (long)newData.HolidayGroup.Id);
                    command.ExecuteNonQuery();

                    // Logged after a successful write; a failing INSERT or UPDATE throws before
                    // reaching this line.
                    _transactionLog?.Log(new DatabaseTransactionLogItem<CurrencyEntity, CurrencyEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        /// <summary>
        /// Dates are written in UTC; the source type is written as int and the source id as long.
        /// </summary>
        public EntityId SaveCurrencyHistory(CurrencyHistoryEntity entity, CurrencyHistoryEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO currency_history (date, value, currency, sourcetype, sourceid) " +
                            "VALUES ($date, $value, $currency, $sourcetype, $sourceid)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE currency_history SET date = $date, value = $value, currency = $currency, sourcetype = $sourcetype, sourceid = $sourceid WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    // Converted to UTC, so GetCurrencyHistoryList's UTC date bounds compare like
                    // with like.
                    command.Parameters.AddWithValue("$date", newData.Date.ToUniversalTime());
                    command.Parameters.AddWithValue("$value", newData.Value);
                    command.Parameters.AddWithValue("$currency", (long)newData.Currency.Id);
                    command.Parameters.AddWithValue("$sourcetype", (int)newData.SourceType);
                    command.Parameters.AddWithValue("$sourceid", (long)newData.SourceId);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<CurrencyHistoryEntity, CurrencyHistoryEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        public void DeleteCurrency(CurrencyEntity entity)
        {
            lock (_lock)
            {
                // If other rows still reference this currency through a foreign key, the DELETE
                // fails under the enforced foreign keys and surfaces as
                // ForeignKeyViolationException. The log line is then skipped, since the exception
                // leaves the lambda first.
                ExecuteInForeignKeyCheck(() =>
                {
                    DeleteEntity("currency", (long)entity.Id);
                    _transactionLog?.Log(new DatabaseTransactionLogItem<CurrencyEntity, CurrencyEntity.Data>(entity, TransactionLogOperation.Delete));
                });
            }
        }
        public void DeleteCurrencyHistory(CurrencyHistoryEntity entity)
        {
            lock (_lock)
            {
                // No foreign key translation here: any SqliteException goes up unchanged. The log
                // item is recorded only after the row was removed.
                DeleteEntity("currency_history", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<CurrencyHistoryEntity, CurrencyHistoryEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }

        /// <summary>Gets the list of instruments that are stored in the data storage.</summary>
        /// <param name="filters">The filters to use for selecting the instruments.</param>
        /// <param name="orderBy">The type of information to order the results by.</param>
        /// <param name="order">The ordering direction.</param>
        /// <param name="maxResults">The maximum number of results to get (or negative for unlimited).</param>
        /// <returns>A list of instruments.</returns>
        public List<InstrumentEntity> GetInstrumentList(
            InstrumentEntity.Filters? filters, InstrumentEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // Instruments carry market and currency ids that each row resolves into full
                // entities.
                command.CommandText =
                    "SELECT e.id, e.name, e.shortname, e.market, e.price, e.currency FROM 'instrument' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.CurrencyId is not null)
                    {
                        conditions.Add($"e.currency = $currency");
                        command.Parameters.AddWithValue("$currency", (long)filters.CurrencyId.Value);
                    }
                    // Filters by market id; it can be combined with the currency filter, and
                    // CreateWhereClause joins both conditions.
                    if (filters.MarketId is not null)
                    {
                        conditions.Add($"e.market = $market");
                        command.Parameters.AddWithValue("$market", (long)filters.MarketId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    InstrumentEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    InstrumentEntity.OrderBy.SHORT_NAME => $"e.shortname {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(InstrumentEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<InstrumentEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Two lookups per row through ParentDataManager, one for the market (column 3)
                    // and one for the currency (column 5). Either [0] throws if the referenced row
                    // is not returned.
                    var markets = ParentDataManager.GetMarketList(new MarketEntity.Filters { Id = reader.GetInt64(3) }, default, default, -1);
                    var currencies = ParentDataManager.GetCurrencyList(new CurrencyEntity.Filters { Id = reader.GetInt64(5) }, default, default, -1);
                    var instrument = InstrumentEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<InstrumentEntity, InstrumentEntity.Data>(instrument, new InstrumentEntity.Data
                    {
                        Name = reader.GetString(1),
                        ShortName = reader.GetString(2),
                        Market = markets[0],
                        Price = reader.GetDecimal(4),
                        Currency = currencies[0]
                    });
                    entities.Add(instrument);
                }
                return entities;
            }
        }

        /// <summary>
        /// Like the currency history list, plus an extra filter on the source id.
        /// </summary>
        public List<InstrumentHistoryEntity> GetInstrumentHistoryList(
            InstrumentHistoryEntity.Filters? filters, InstrumentHistoryEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // The price column is read into the entity's Value field below.
                command.CommandText =
                    "SELECT e.id, e.date, e.price, e.instrument, e.sourcetype, e.sourceid FROM 'instrument_history' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.InstrumentId is not null)
                    {
                        conditions.Add($"e.instrument = $instrument");
                        command.Parameters.AddWithValue("$instrument", (long)filters.InstrumentId.Value);
                    }
                    if (filters.DateLowerThanOrEqualTo is not null)
                    {
                        conditions.Add($"e.date <= $maxdate");
                        command.Parameters.AddWithValue("$maxdate", filters.DateLowerThanOrEqualTo.Value.ToUniversalTime());
                    }
                    if (filters.DateGreaterThanOrEqualTo is not null)
                    {
                        conditions.Add($"e.date >= $mindate");
                        command.Parameters.AddWithValue("$mindate", filters.DateGreaterThanOrEqualTo.Value.ToUniversalTime());
                    }
                    if (filters.HistorySourceType is not null)
                    {
                        conditions.Add($"e.sourcetype = $sourcetype");
                        command.Parameters.AddWithValue("$sourcetype", (int)filters.HistorySourceType.Value);
                    }
                    if (filters.HistorySourceId is not null)
                    {
                        // Only instrument history offers a source id filter; combined with the
                        // source type filter, it picks the rows from one specific source.
                        conditions.Add($"e.sourceid = $sourceid");
                        command.Parameters.AddWithValue("$sourceid", (long)filters.HistorySourceId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    InstrumentHistoryEntity.OrderBy.DATE => $"e.date {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(InstrumentHistoryEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<InstrumentHistoryEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The instrument is loaded by id for every row through ParentDataManager.
                    var instruments = ParentDataManager.GetInstrumentList(new InstrumentEntity.Filters { Id = reader.GetInt64(3) }, default, default, -1);
                    var history = InstrumentHistoryEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<InstrumentHistoryEntity, InstrumentHistoryEntity.Data>(history, new InstrumentHistoryEntity.Data
                    {
                        Date = reader.GetDateTime(1).ToLocalTime(),
                        Value = reader.GetDecimal(2),
                        Instrument = instruments[0],
                        SourceType = (HistorySource)reader.GetInt32(4),
                        SourceId = reader.GetInt64(5)
                    });
                    entities.Add(history);
                }
                return entities;
            }
        }
        /// <summary>
        /// Writes the instrument row with the ids of its market and currency.
        /// </summary>
        public EntityId SaveInstrument(InstrumentEntity entity, InstrumentEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO instrument (name, shortname, market, price, currency) " +
                            "VALUES ($name, $shortname, $market, $price, $currency)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE instrument SET name = $name, shortname = $shortname, market = $market, price = $price, currency = $currency WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    command.Parameters.AddWithValue("$shortname", newData.ShortName);
                    // Only the market's and the currency's ids are stored; GetInstrumentList loads
                    // both again by id.
                    command.Parameters.AddWithValue("$market", (long)newData.Market.Id);
                    command.Parameters.AddWithValue("$price", newData.Price);
                    command.Parameters.AddWithValue("$currency", (long)newData.Currency.Id);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<InstrumentEntity, InstrumentEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        /// <summary>
        /// Writes one price history row; dates go in as UTC.
        /// </summary>
        public EntityId SaveInstrumentHistory(InstrumentHistoryEntity entity, InstrumentHistoryEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO instrument_history (date, price, instrument, sourcetype, sourceid) " +
                            "VALUES ($date, $price, $instrument, $sourcetype, $sourceid)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE instrument_history SET date = $date, price = $price, instrument = $instrument, sourcetype = $sourcetype, sourceid = $sourceid WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$date", newData.Date.ToUniversalTime());
                    // $price is bound from newData.Value, so the entity's Value maps to the price
                    // column. GetInstrumentHistoryList reads the price column back into Value.
                    command.Parameters.AddWithValue("$price", newData.Value);
                    command.Parameters.AddWithValue("$instrument", (long)newData.Instrument.Id);
                    command.Parameters.AddWithValue("$sourcetype", (int)newData.SourceType);
                    command.Parameters.AddWithValue("$sourceid", (long)newData.SourceId);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<InstrumentHistoryEntity, InstrumentHistoryEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        public void DeleteInstrument(InstrumentEntity entity)
        {
            lock (_lock)
            {
                // If the instrument is still referenced through a foreign key, the failed DELETE
                // becomes ForeignKeyViolationException and no log item is written.
                ExecuteInForeignKeyCheck(() =>
                {
                    DeleteEntity("instrument", (long)entity.Id);
                    _transactionLog?.Log(new DatabaseTransactionLogItem<InstrumentEntity, InstrumentEntity.Data>(entity, TransactionLogOperation.Delete));
                });
            }
        }
        public void DeleteInstrumentHistory(InstrumentHistoryEntity entity)
        {
            lock (_lock)
            {
                // History rows are removed without foreign key translation; any SQLite error goes
                // up unchanged.
                DeleteEntity("instrument_history", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<InstrumentHistoryEntity, InstrumentHistoryEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }

        /// <summary>
        /// Looks up one setting by its key rather than by id.
        /// </summary>
        public SettingEntity? GetSetting(string settingsKey)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT id, value FROM settings WHERE key = $key";
                command.Parameters.AddWithValue("$key", settingsKey);
                using SqliteDataReader reader = command.ExecuteReader();
                // Returns null when the key has no row. If several rows share the key, only the
                // first is read.
                if (!reader.Read())
                    return null;
                // The key comes from the argument; the query matched on it, so it equals the
                // stored key.
                var data = new SettingEntity.Data { Key = settingsKey, Value = reader.GetString(1) };
                var setting = SettingEntity.Create(reader.GetInt64(0));
                IDataManager.UpdateEntity<SettingEntity, SettingEntity.Data>(setting, data);
                return setting;
            }
        }
        public EntityId SaveSetting(SettingEntity entity, SettingEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    // The key is written only on insert. An update changes just the value of the
                    // row with this id, so this method cannot rename a key.
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO settings (key, value) VALUES ($key, $value)";
                        command.Parameters.AddWithValue("$key", newData.Key);
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE settings SET value = $value WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$value", newData.Value);
                    command.ExecuteNonQuery();

                    // Logged after the write; a new setting is recorded as Add so a rollback can
                    // undo its creation.
                    _transactionLog?.Log(new DatabaseTransactionLogItem<SettingEntity, SettingEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }

        public List<TransactionEntity> GetTransactionList(
            TransactionEntity.Filters? filters, TransactionEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // 'transaction' is quoted because TRANSACTION is an SQL keyword.
                command.CommandText =
                    "SELECT e.id, e.date, e.price, e.priceportfolio, e.amount, e.note, e.position FROM 'transaction' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.PositionId is not null)
                    {
                        conditions.Add($"e.position = $positionID");
                        command.Parameters.AddWithValue("$positionID", (long)filters.PositionId.Value);
                    }
                    if (filters.DateLowerThanOrEqualTo is not null)
                    {
                        // Inclusive upper date bound, converted to UTC like the stored dates.
                        conditions.Add($"e.date <= $dateL");
                        command.Parameters.AddWithValue("$dateL", filters.DateLowerThanOrEqualTo.Value.ToUniversalTime());
                    }
                    if (filters.DateGreaterThanOrEqualTo is not null)
                    {
                        // Inclusive lower date bound; with both bounds set, only transactions
                        // inside the closed range are returned.
                        conditions.Add($"e.date >= $dateG");
                        command.Parameters.AddWithValue("$dateG", filters.DateGreaterThanOrEqualTo.Value.ToUniversalTime());
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    TransactionEntity.OrderBy.DATE => $"e.date {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(TransactionEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<TransactionEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Each row loads its position by id through ParentDataManager; [0] throws if
                    // the position is not returned.
                    var positionList = ParentDataManager.GetPositionList(new PositionEntity.Filters { Id = reader.GetInt64(6) }, default, default, -1);
                    var transaction = TransactionEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<TransactionEntity, TransactionEntity.Data>(transaction, new TransactionEntity.Data
                    {
                        Date = reader.GetDateTime(1).ToLocalTime(),
                        Price = reader.GetDecimal(2),
                        PricePortfolio = reader.GetDecimal(3),
                        Amount = reader.GetDecimal(4),
                        Note = reader.GetString(5),
                        Position = positionList[0]
                    });
                    entities.Add(transaction);
                }
                return entities;
            }
        }

        /// <summary>
        /// Writes one transaction row; the date is stored in UTC and the position as its id.
        /// </summary>
        public EntityId SaveTransaction(TransactionEntity entity, TransactionEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        // Quoted for the same keyword reason as in GetTransactionList.
                        command.CommandText =
                            "INSERT INTO 'transaction' (date, price, priceportfolio, amount, note, position) " +
                            "VALUES ($date, $price, $priceportfolio, $amount, $note, $position)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE 'transaction' SET date = $date, price = $price, priceportfolio = $priceportfolio, amount = $amount, note = $note, position = $position WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$date", newData.Date.ToUniversalTime());
                    command.Parameters.AddWithValue("$price", newData.Price);
                    command.Parameters.AddWithValue("$priceportfolio", newData.PricePortfolio);
                    command.Parameters.AddWithValue("$amount", newData.Amount);
                    command.Parameters.AddWithValue("$note", newData.Note);
                    command.Parameters.AddWithValue("$position", (long)newData.Position.Id);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<TransactionEntity, TransactionEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }

        public void DeleteTransaction(TransactionEntity entity)
        {
            lock (_lock)
            {
                // The plain name is passed here; DeleteEntity puts it in quotes, so the keyword
                // table name still works.
                DeleteEntity("transaction", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<TransactionEntity, TransactionEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }

        /// <summary>Gets the list of markets that are stored in the data storage.</summary>
        /// <param name="filters">The filters to use for selecting the markets.</param>
        /// <param name="orderBy">The type of information to order the results by.</param>
        /// <param name="order">The ordering direction.</param>
        /// <param name="maxResults">The maximum number of results to get (or negative for unlimited).</param>
        /// <returns>A list of markets.</returns>
        public List<MarketEntity> GetMarketList(
            MarketEntity.Filters? filters, MarketEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // opentime and closetime hold only a time of day; the date is rebuilt when a row
                // is read.
                command.CommandText =
                    "SELECT e.id, e.name, e.opentime, e.closetime, e.workingdays, e.timezone, e.holidays FROM 'market' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.HolidayGroupId is not null)
                    {
                        conditions.Add($"e.holidays = $holidaysID");
                        command.Parameters.AddWithValue("$holidaysID", (long)filters.HolidayGroupId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    MarketEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(MarketEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<MarketEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // holidays can be NULL. Otherwise the first group returned for that id is
                    // used, and [0] throws if none comes back.
                    HolidayGroupEntity? holidayGroup = reader.IsDBNull(6) ? null
                        : ParentDataManager.GetHolidayGroupList(new HolidayGroupEntity.Filters { Id = reader.GetInt64(6) }, default, default, -1)[0];

                    var market = MarketEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<MarketEntity, MarketEntity.Data>(market, new MarketEntity.Data
                    {
                        Name = reader.GetString(1),
                        OpenTime = DateTime.UtcNow.Date.Add(reader.GetTimeSpan(2)).ToLocalTime(),
                        CloseTime = DateTime.UtcNow.Date.Add(reader.GetTimeSpan(3)).ToLocalTime(),
                        WorkingDays = new DaysSelector(reader.GetByte(4)),
                        TimeZone = TimeZoneInfo.FindSystemTimeZoneById(reader.GetString(5)),
                        HolidayGroup = holidayGroup
                    });
                    entities.Add(market);
                }
                return entities;
            }
        }
        /// <summary>
        /// Writes the market row. Open and close times are reduced to their UTC time of day.
        /// </summary>
        public EntityId SaveMarket(MarketEntity entity, MarketEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO 'market' (name, opentime, closetime, workingdays, timezone, holidays) " +
                            "VALUES ($name, $opentime, $closetime, $workingdays, $timezone, $holidays)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE 'market' SET name = $name, opentime = $opentime, closetime = $closetime, workingdays = $workingdays, timezone = $timezone, holidays = $holidays WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    // Only the UTC time of day is stored and the date part is dropped. Example:
                    // 09:00 local at +01:00 becomes 08:00 UTC, so 08:00:00 is written.
                    command.Parameters.AddWithValue("$opentime", newData.OpenTime.ToUniversalTime().TimeOfDay);
                    command.Parameters.AddWithValue("$closetime", newData.CloseTime.ToUniversalTime().TimeOfDay);
                    command.Parameters.AddWithValue("$workingdays", newData.WorkingDays.Selected);
                    // Stores the zone's Id string, which GetMarketList turns back into a
                    // TimeZoneInfo.
                    command.Parameters.AddWithValue("$timezone", newData.TimeZone.Id);
                    command.Parameters.AddWithValue("$holidays", newData.HolidayGroup == null ? DBNull.Value : (long)newData.HolidayGroup.Id);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<MarketEntity, MarketEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        public void DeleteMarket(MarketEntity entity)
        {
            lock (_lock)
            {
                // Deleting a market still referenced by other rows fails under the enforced
                // foreign keys and becomes ForeignKeyViolationException.
                ExecuteInForeignKeyCheck(() =>
                {
                    DeleteEntity("market", (long)entity.Id);
                    _transactionLog?.Log(new DatabaseTransactionLogItem<MarketEntity, MarketEntity.Data>(entity, TransactionLogOperation.Delete));
                });
            }
        }

        /// <summary>Gets the list of holiday groups that are stored in the data storage.</summary>
        /// <param name="filters">The filters to use for selecting the holiday groups.</param>
        /// <param name="orderBy">The type of information to order the results by.</param>
        /// <param name="order">The ordering direction.</param>
        /// <param name="maxResults">The maximum number of results to get (or negative for unlimited).</param>
        /// <returns>A list of holiday groups.</returns>
        public List<HolidayGroupEntity> GetHolidayGroupList(
            HolidayGroupEntity.Filters? filters, HolidayGroupEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT e.id, e.name, e.note FROM 'holiday_group' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    // Holiday groups have no entity-specific filters; only the shared filters from
                    // AddGlobalFilters apply.
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    HolidayGroupEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(HolidayGroupEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<HolidayGroupEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Holiday groups reference nothing else, so no ParentDataManager lookup is
                    // needed here.
                    var holidayGroup = HolidayGroupEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<HolidayGroupEntity, HolidayGroupEntity.Data>(holidayGroup, new HolidayGroupEntity.Data { Name = reader.GetString(1), Note = reader.GetString(2) });
                    entities.Add(holidayGroup);
                }
                return entities;
            }
        }

        /// <summary>Gets the list of holidays that are stored in the data storage.</summary>
        /// <param name="filters">The filters to use for selecting the holidays.</param>
        /// <param name="orderBy">The type of information to order the results by.</param>
        /// <param name="order">The ordering direction.</param>
        /// <param name="maxResults">The maximum number of results to get (or negative for unlimited).</param>
        /// <returns>A list of holidays.</returns>
        public List<HolidayEntity> GetHolidayList(
            HolidayEntity.Filters? filters, HolidayEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT e.id, e.name, e.date, e.groupid FROM 'holiday' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.HolidayGroupId is not null)
                    {
                        // The group id column is named groupid in this table, not holidays as in
                        // currency and market.
                        conditions.Add($"e.groupid = $group");
                        command.Parameters.AddWithValue("$group", (long)filters.HolidayGroupId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    HolidayEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    HolidayEntity.OrderBy.DATE => $"e.date {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(HolidayEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<HolidayEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // groupid is read without a NULL check, so every holiday row is expected to
                    // belong to a group; [0] throws if the group is not returned.
                    var holidayGroup = ParentDataManager.GetHolidayGroupList(new HolidayGroupEntity.Filters { Id = reader.GetInt64(3) }, default, default, -1)[0];

                    var holiday = HolidayEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<HolidayEntity, HolidayEntity.Data>(holiday, new HolidayEntity.Data
                    {
                        Name = reader.GetString(1),
                        Date = reader.GetDateTime(2).ToLocalTime(),
                        Group = holidayGroup
                    });
                    entities.Add(holiday);
                }
                return entities;
            }
        }
        /// <summary>
        /// Writes only the name and note of a holiday group.
        /// </summary>
        public EntityId SaveHolidayGroup(HolidayGroupEntity entity, HolidayGroupEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO holiday_group (name, note) " +
                            $"VALUES ($name, $note)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE holiday_group SET name = $name, note = $note WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    command.Parameters.AddWithValue("$note", newData.Note);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<HolidayGroupEntity, HolidayGroupEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        /// <summary>
        /// Writes the holiday with its UTC date and the id of its group.
        /// </summary>
        public EntityId SaveHoliday(HolidayEntity entity, HolidayEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO holiday (name, date, groupid) " +
                            "VALUES ($name, $date, $group)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE holiday SET name = $name, date = $date, groupid = $group WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    command.Parameters.AddWithValue("$date", newData.Date.ToUniversalTime());
                    // The $group placeholder fills the groupid column in both the INSERT and the
                    // UPDATE.
                    command.Parameters.AddWithValue("$group", (long)newData.Group.Id);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<HolidayEntity, HolidayEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }
        public void DeleteHolidayGroup(HolidayGroupEntity entity)
        {
            lock (_lock)
            {
                // Runs without foreign key translation; if holidays still reference the group, the
                // SqliteException goes up unchanged.
                DeleteEntity("holiday_group", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<HolidayGroupEntity, HolidayGroupEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }
        public void DeleteHoliday(HolidayEntity entity)
        {
            lock (_lock)
            {
                // Deletes a single holiday; the log item lets a surrounding transaction restore
                // the entity in memory.
                DeleteEntity("holiday", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<HolidayEntity, HolidayEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }

        public List<DownloaderTaskEntity> GetDownloaderTaskList(
            DownloaderTaskEntity.Filters? filters, DownloaderTaskEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // nextrun is not selected; it is only written by SaveDownloaderTask and used for
                // sorting.
                command.CommandText =
                    "SELECT e.id, e.name, e.enabled, e.entityid, e.entitytype, e.resolution, e.pluginid, e.pluginconfig, e.interval, e.lastrun, e.priority FROM 'downloadtasks' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.EntityId is not null)
                    {
                        // SQLite column names are not case-sensitive, so e.entityId and
                        // e.entityType match the entityid and entitytype columns selected above.
                        conditions.Add($"e.entityId = $entityId");
                        command.Parameters.AddWithValue("$entityId", (long)filters.EntityId.Value);
                    }
                    if (filters.EntityType is not null)
                    {
                        conditions.Add($"e.entityType = $entityType");
                        command.Parameters.AddWithValue("$entityType", (int)filters.EntityType.Value);
                    }
                    // A null Enabled filter returns enabled and disabled tasks; true or false
                    // narrows the list to one kind.
                    if (filters.Enabled.HasValue)
                    {
                        conditions.Add($"e.enabled = $enabled");
                        command.Parameters.AddWithValue("$enabled", filters.Enabled.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    DownloaderTaskEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    DownloaderTaskEntity.OrderBy.NEXT_RUN => $"e.nextrun {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(DownloaderTaskEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<DownloaderTaskEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var task = DownloaderTaskEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<DownloaderTaskEntity, DownloaderTaskEntity.Data>(task, new DownloaderTaskEntity.Data
                    {
                        Name = reader.GetString(1),
                        Enabled = reader.GetBoolean(2),
                        EntityId = reader.GetInt64(3),
                        EntityType = (EntityType)reader.GetInt32(4),
                        Resolution = (DownloadResolution)reader.GetInt32(5),
                        PluginId = reader.GetString(6),
                        PluginConfig = reader.GetString(7),
                        Interval = reader.GetTimeSpan(8),
                        LastRun = reader.GetDateTime(9).ToLocalTime(),
                        Priority = reader.GetInt32(10)
                    });
                    entities.Add(task);
                }
                return entities;
            }
        }

        /// <summary>
        /// Writes every task column and recomputes nextrun from the last run and the interval.
        /// </summary>
        public EntityId SaveDownloaderTask(DownloaderTaskEntity entity, DownloaderTaskEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO 'downloadtasks' (name, enabled, entityid, entitytype, resolution, pluginid, pluginconfig, interval, lastrun, nextrun, priority) " +
                            "VALUES ($name, $enabled, $entityid, $entitytype, $resolution, $pluginid, $pluginconfig, $interval, $lastrun, $nextrun, $priority)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE 'downloadtasks' SET name = $name, enabled = $enabled, entityid = $entityid, entitytype = $entitytype, resolution = $resolution, pluginid = $pluginid, pluginconfig = $pluginconfig, interval = $interval, lastrun = $lastrun, nextrun = $nextrun, priority = $priority WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    command.Parameters.AddWithValue("$enabled", newData.Enabled);
                    command.Parameters.AddWithValue("$entityid", (long)newData.EntityId);
                    command.Parameters.AddWithValue("$entitytype", newData.EntityType);
                    command.Parameters.AddWithValue("$resolution", newData.Resolution);
                    command.Parameters.AddWithValue("$pluginid", newData.PluginId);
                    command.Parameters.AddWithValue("$pluginconfig", newData.PluginConfig);
                    command.Parameters.AddWithValue("$interval", newData.Interval);
                    command.Parameters.AddWithValue("$lastrun", newData.LastRun.ToUniversalTime());
                    // nextrun is derived, not taken from the data. Example: last run 12:00 UTC
                    // with a 30-minute interval stores nextrun 12:30 UTC. It only moves when
                    // LastRun or Interval changes and the task is saved again.
                    command.Parameters.AddWithValue("$nextrun", newData.LastRun.ToUniversalTime() + newData.Interval);
                    command.Parameters.AddWithValue("$priority", newData.Priority);
                    command.ExecuteNonQuery();

                    // Logged after the write, as Add for a new task and Modify otherwise.
                    _transactionLog?.Log(new DatabaseTransactionLogItem<DownloaderTaskEntity, DownloaderTaskEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }

        public void DeleteDownloaderTask(DownloaderTaskEntity entity)
        {
            lock (_lock)
            {
                // Deletes the task row; it has no foreign key translation.
                DeleteEntity("downloadtasks", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<DownloaderTaskEntity, DownloaderTaskEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }

        public List<DashboardEntity> GetDashboardList(
            DashboardEntity.Filters? filters, DashboardEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // Dashboards reference nothing else, so rows map straight to entities.
                command.CommandText =
                    "SELECT e.id, e.name, e.width FROM 'dashboards' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    DashboardEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(DashboardEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<DashboardEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var dashboardEntity = DashboardEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<DashboardEntity, DashboardEntity.Data>(dashboardEntity, new DashboardEntity.Data
                    {
                        Name = reader.GetString(1),
                        Width = reader.GetInt32(2),
                    });
                    entities.Add(dashboardEntity);
                }
                return entities;
            }
        }

        public List<WidgetEntity> GetWidgetList(
            WidgetEntity.Filters? filters, WidgetEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                command.CommandText =
                    "SELECT e.id, e.title, e.x, e.y, e.width, e.height, e.typeid, e.config, e.dashboard FROM 'dashboard_widgets' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    // Filtering by dashboard id returns the widgets of one dashboard.
                    if (filters.DashboardId is not null)
                    {
                        conditions.Add($"e.dashboard = $dashboard");
                        command.Parameters.AddWithValue("$dashboard", (long)filters.DashboardId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    WidgetEntity.OrderBy.TITLE => $"e.title {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(WidgetEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<WidgetEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Each widget loads its dashboard by id through ParentDataManager; [0] throws
                    // if the dashboard is not returned.
                    var dashboard = ParentDataManager.GetDashboardList(new() { Id = reader.GetInt64(8) }, default, default, -1)[0];
                    var widgetEntity = WidgetEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<WidgetEntity, WidgetEntity.Data>(widgetEntity, new WidgetEntity.Data
                    {
                        Title = reader.GetString(1),
                        Rectangle = new Rectangle(reader.GetInt32(2), reader.GetInt32(3), reader.GetInt32(4), reader.GetInt32(5)),
                        TypeId = reader.GetString(6),
                        ConfigJson = reader.GetString(7),
                        Dashboard = dashboard
                    });
                    entities.Add(widgetEntity);
                }
                return entities;
            }
        }

        /// <summary>
        /// Writes the dashboard's name and width.
        /// </summary>
        public EntityId SaveDashboard(DashboardEntity entity, DashboardEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO 'dashboards' (name, width) " +
                            $"VALUES ($name, $width)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE 'dashboards' SET name = $name, width = $width WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$name", newData.Name);
                    command.Parameters.AddWithValue("$width", newData.Width);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<DashboardEntity, DashboardEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }

        /// <summary>
        /// Splits the widget's rectangle into four columns and stores the dashboard as its id.
        /// </summary>
        public EntityId SaveWidget(WidgetEntity entity, WidgetEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    if (entity.IsNew) // Insert new entity in database
                    {
                        command.CommandText =
                            "INSERT INTO 'dashboard_widgets' (title, x, y, width, height, typeid, config, dashboard) " +
                            "VALUES ($title, $x, $y, $width, $height, $typeid, $config, $dashboard)";
                    }
                    else // Update existing entity in database
                    {
                        command.CommandText =
                            "UPDATE 'dashboard_widgets' SET title = $title, x = $x, y = $y, width = $width, height = $height, typeid = $typeid, config = $config, dashboard = $dashboard WHERE id = $id";
                        command.Parameters.AddWithValue("$id", (long)entity.Id);
                    }
                    command.Parameters.AddWithValue("$title", newData.Title);
                    // X, Y, Width and Height are written to separate columns and read back in that
                    // order by GetWidgetList.
                    command.Parameters.AddWithValue("$x", newData.Rectangle.X);
                    command.Parameters.AddWithValue("$y", newData.Rectangle.Y);
                    command.Parameters.AddWithValue("$width", newData.Rectangle.Width);
                    command.Parameters.AddWithValue("$height", newData.Rectangle.Height);
                    command.Parameters.AddWithValue("$typeid", newData.TypeId);
                    command.Parameters.AddWithValue("$config", newData.ConfigJson);
                    command.Parameters.AddWithValue("$dashboard", (long)newData.Dashboard.Id);
                    command.ExecuteNonQuery();

                    _transactionLog?.Log(new DatabaseTransactionLogItem<WidgetEntity, WidgetEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                    return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
                }
            }
        }

        public void DeleteWidget(WidgetEntity entity)
        {
            lock (_lock)
            {
                // Deletes one widget row; the dashboard is left as it is.
                DeleteEntity("dashboard_widgets", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<WidgetEntity, WidgetEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }

        #region                                     *** Graphs ***
        public List<GraphEntity> GetGraphList(GraphEntity.Filters? filters, GraphEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // rangeend is nullable; the other columns are read without NULL checks.
                command.CommandText =
                    "SELECT e.id, e.name, e.type, e.interval, e.rangeend, e.rangelength, e.config FROM 'graphs' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    GraphEntity.OrderBy.NAME => $"e.name {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(GraphEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<GraphEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var graph = GraphEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<GraphEntity, GraphEntity.Data>(graph, new GraphEntity.Data
                    {
                        Name = reader.GetString(1),
                        Type = (GraphType)reader.GetInt32(2),
                        Interval = (GraphInterval)reader.GetInt32(3),
                        RangeEnd = reader.IsDBNull(4) ? null : reader.GetDateTime(4),
                        RangeLength = reader.GetDouble(5),
                        ConfigJson = reader.GetString(6)
                    });
                    entities.Add(graph);
                }
                return entities;
            }
        }

        public List<GraphSeriesEntity> GetGraphSeriesList(GraphSeriesEntity.Filters? filters, GraphSeriesEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // Each series row stores the id of its graph and a loose entity type plus entity
                // id pair.
                command.CommandText =
                    "SELECT e.id, e.graphid, e.type, e.entitytype, e.entityid, e.number, e.config FROM 'graph_series' as e";
                if (filters is not null)
                {
                    List<string> conditions = new();
                    SQLiteUtils.AddGlobalFilters(command, filters, conditions);
                    if (filters.GraphId is not null)
                    {
                        conditions.Add($"e.graphid = $graphid");
                        command.Parameters.AddWithValue("$graphid", (long)filters.GraphId.Value);
                    }
                    if (filters.EntityType is not null)
                    {
                        conditions.Add($"e.entitytype = $entitytype");
                        command.Parameters.AddWithValue("$entitytype", (int)filters.EntityType.Value);
                    }
                    // EntityType and EntityId identify the series' data source as plain values;
                    // unlike graphid, they are not resolved into an entity here.
                    if (filters.EntityId is not null)
                    {
                        conditions.Add($"e.entityid = $entityid");
                        command.Parameters.AddWithValue("$entityid", (long)filters.EntityId.Value);
                    }
                    command.CommandText += SQLiteUtils.CreateWhereClause(conditions);
                }
                command.CommandText += " ORDER BY " + orderBy switch
                {
                    GraphSeriesEntity.OrderBy.NUMBER => $"e.number {SQLiteUtils.GetSQLiteString(order)}",
                    _ => throw new NotImplementedOrderByException(typeof(GraphSeriesEntity.OrderBy), orderBy)
                };
                SQLiteUtils.AddCountLimit(command, maxResults);

                List<GraphSeriesEntity> entities = new();
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The owning graph is loaded by id for each series row; [0] throws if the
                    // graph is not returned.
                    var graph = ParentDataManager.GetGraphList(new GraphEntity.Filters { Id = reader.GetInt64(1) }, default, default, -1)[0];
                    var series = GraphSeriesEntity.Create(reader.GetInt64(0));
                    IDataManager.UpdateEntity<GraphSeriesEntity, GraphSeriesEntity.Data>(series, new GraphSeriesEntity.Data
                    {
                        Graph = graph,
                        Type = (GraphSeriesType)reader.GetInt32(2),
                        EntityType = (EntityType)reader.GetInt32(3),
                        EntityId = reader.GetInt64(4),
                        Number = reader.GetInt32(5),
                        ConfigJson = reader.GetString(6)
                    });
                    entities.Add(series);
                }
                return entities;
            }
        }

        /// <summary>
        /// Writes a graph. The enums go in as int and an absent RangeEnd as NULL.
        /// </summary>
        public EntityId SaveGraph(GraphEntity entity, GraphEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                if (entity.IsNew) // Insert new entity in database
                {
                    command.CommandText =
                        "INSERT INTO 'graphs' (name, type, interval, rangeend, rangelength, config) " +
                        $"VALUES ($name, $type, $interval, $rangeend, $rangelength, $config)";
                }
                else // Update existing entity in database
                {
                    command.CommandText =
                        "UPDATE 'graphs' SET name = $name, type = $type, interval = $interval, rangeend = $rangeend, rangelength = $rangelength, config = $config WHERE id = $id";
                    command.Parameters.AddWithValue("$id", (long)entity.Id);
                }
                command.Parameters.AddWithValue("$name", newData.Name);
                command.Parameters.AddWithValue("$type", (int)newData.Type);
                command.Parameters.AddWithValue("$interval", (int)newData.Interval);
                // A missing RangeEnd becomes NULL, which GetGraphList maps back to null; a present
                // one is written without time zone conversion.
                command.Parameters.AddWithValue("$rangeend", newData.RangeEnd.HasValue ? newData.RangeEnd.Value : DBNull.Value);
                command.Parameters.AddWithValue("$rangelength", newData.RangeLength);
                command.Parameters.AddWithValue("$config", newData.ConfigJson);
                command.ExecuteNonQuery();

                _transactionLog?.Log(new DatabaseTransactionLogItem<GraphEntity, GraphEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
            }
        }

        /// <summary>
        /// Writes a series row with its graph's id and the enum values as integers.
        /// </summary>
        public EntityId SaveGraphSeries(GraphSeriesEntity entity, GraphSeriesEntity.Data newData)
        {
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                if (entity.IsNew) // Insert new entity in database
                {
                    command.CommandText =
                        "INSERT INTO 'graph_series' (graphid, type, entitytype, entityid, number, config) " +
                        "VALUES ($graphid, $type, $entitytype, $entityid, $number, $config)";
                }
                else // Update existing entity in database
                {
                    command.CommandText =
                        "UPDATE 'graph_series' SET graphid = $graphid, type = $type, entitytype = $entitytype, entityid = $entityid, number = $number, config = $config WHERE id = $id";
                    command.Parameters.AddWithValue("$id", (long)entity.Id);
                }
                command.Parameters.AddWithValue("$graphid", (long)newData.Graph.Id);
                command.Parameters.AddWithValue("$type", (int)newData.Type);
                command.Parameters.AddWithValue("$entitytype", (int)newData.EntityType);
                command.Parameters.AddWithValue("$entityid", (long)newData.EntityId);
                command.Parameters.AddWithValue("$number", newData.Number);
                command.Parameters.AddWithValue("$config", newData.ConfigJson);
                command.ExecuteNonQuery();

                _transactionLog?.Log(new DatabaseTransactionLogItem<GraphSeriesEntity, GraphSeriesEntity.Data>(entity, entity.IsNew ? TransactionLogOperation.Add : TransactionLogOperation.Modify));
                return SQLiteUtils.GetEntityIdOrInsertedId(command, entity);
            }
        }

        /// <summary>
        /// Removes only the graph row; this method does not touch graph_series rows.
        /// </summary>
        public void DeleteGraph(GraphEntity entity)
        {
            lock (_lock)
            {
                DeleteEntity("graphs", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<GraphEntity, GraphEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }

        /// <summary>
        /// Deletes one series row and logs it for a possible rollback.
        /// </summary>
        public void DeleteGraphSeries(GraphSeriesEntity entity)
        {
            lock (_lock)
            {
                DeleteEntity("graph_series", (long)entity.Id);
                _transactionLog?.Log(new DatabaseTransactionLogItem<GraphSeriesEntity, GraphSeriesEntity.Data>(entity, TransactionLogOperation.Delete));
            }
        }
        #endregion
        /// <summary>Deletes an entity with the given table name and ID.</summary>
        /// <param name="table">The name of the table.</param>
        /// <param name="id">The entity ID.</param>
        private void DeleteEntity(string table, long id)
        {
            // Called from the public delete methods while they already hold the lock; re-entering
            // on the same thread is allowed.
            lock (_lock)
            {
                Connect();
                using SqliteCommand command = _connection.CreateCommand();
                // Only the id is a parameter. The table name is put into the SQL text in single
                // quotes, and every caller in this class passes a fixed literal. An id with no row
                // deletes nothing and raises no error.
                command.CommandText =
                        "DELETE FROM '" + table + "' WHERE id = $id";
                command.Parameters.AddWithValue("$id", id);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Undo record for one save or delete. The constructor takes a snapshot of the entity's
        /// current data, and Revert uses the operation to undo the change on the in-memory entity.
        /// The database side is undone separately by the SQLite rollback in ExecuteInTransaction.
        /// </summary>
        private class DatabaseTransactionLogItem<T, Data> : ITransactionLogItem where T : Entity<T, Data> where Data : struct
        {
            public T Entity { get; }
            public TransactionLogOperation Operation { get; }
            private readonly Data _originalData;

            public DatabaseTransactionLogItem(T entity, TransactionLogOperation operation)
            {
                Entity = entity;
                Operation = operation;
                // The snapshot is taken here, at construction. That is why callers such as
                // ChangeCredentials create the item before the entity's data is updated. Because
                // Data is a struct, the stored snapshot is a value copy.
                _originalData = IDataManager.GetEntityData<T, Data>(entity);
            }

            public void Revert()
            {
                // Only Add, Modify and Delete are handled; any other value does nothing.
                switch (Operation)
                {
                    case TransactionLogOperation.Add:
                        // An Add is undone by reverting the entity's creation, since its row no
                        // longer exists after the database rollback.
                        IDataManager.RevertEntityCreation<T, Data>(Entity);
                        break;
                    case TransactionLogOperation.Modify:
                        // A Modify is undone by putting the snapshot taken at logging time back
                        // onto the entity.
                        IDataManager.UpdateEntity<T, Data>(Entity, _originalData);
                        break;
                    case TransactionLogOperation.Delete:
                        // A Delete is undone by restoring the entity, matching its row being
                        // brought back by the database rollback.
                        IDataManager.RestoreEntity<T, Data>(Entity);
                        break;
                }
            }
        }
    }
}
