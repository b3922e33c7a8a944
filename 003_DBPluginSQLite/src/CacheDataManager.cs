/*
 * Keeps an in-memory copy of a child data manager's entities, one dictionary per entity type, and
 * answers list queries from that copy while every save, delete, login, credential change and
 * cleanup still goes to the child. A type's dictionary is filled from the child on its first list
 * read. Later saves and deletes update the dictionary right after the matching child call
 * succeeds. Each list method copies the dictionary under a shared lock, then applies the shared Id
 * filter, its own type filters, the requested sort and the result cap in memory. Saves and deletes
 * made inside ExecuteInTransaction are written to a transaction log, so their cache changes can be
 * undone when the child transaction throws.
 */
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using System.Linq;
using Newtonsoft.Json;
using System;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System.Data;

namespace DBPlugin.SQLite
{
    /// <summary>
    /// Implements IEditableDataManager by wrapping another implementation and adding a cache in
    /// front of it. List reads come from memory after the first load, and writes go through to the
    /// child before the cache is changed.
    /// </summary>
    internal class CacheDataManager : IEditableDataManager
    {
        /// <summary>
        /// Every operation is delegated to this store. It is set once in the constructor, and
        /// Dispose disposes it.
        /// </summary>
        private readonly IEditableDataManager _childDataManager;

        public IDataManager ParentDataManager { get; set; } = null;
        /// <summary>
        /// Keyed by the entity's runtime type, then by EntityId. GetEntitiesFromCache creates the
        /// inner dictionaries empty on first request. An empty inner dictionary is how the list
        /// methods tell that a type has not been loaded yet.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<EntityId, Entity>> _entities = new ();
        /// <summary>
        /// Guards the cache and the transaction log for writes, transactions, login and disposal;
        /// list reads take it only to load and copy the cache.
        /// </summary>
        private readonly object _lock = new ();
        /// <summary>
        /// Non-null only while an outermost ExecuteInTransaction call is running. Saves and deletes
        /// add an undo item to it whenever it is set. It is reset to null whether that call
        /// succeeds or throws.
        /// </summary>
        private TransactionLog transactionLog = null;

        public CacheDataManager (IEditableDataManager childDataManager)
        {
            _childDataManager = childDataManager;
            // Links the child back to this cache through its ParentDataManager property, so the
            // two are wired together as soon as the cache exists.
            childDataManager.ParentDataManager = this;
        }

        public UserEntity ChangeCredentials(UserEntity userEntity, string newLogin, string oldPassword, string newPassword)
        {
            // Delegated unchanged. Taking the lock keeps this call from interleaving with saves,
            // deletes, transactions and logins on other threads. The returned user is not cached.
            lock (_lock)
            {
                return _childDataManager.ChangeCredentials(userEntity, newLogin, oldPassword, newPassword);
            }
        }

        public void CleanUpDatabase()
        {
            // The child does the cleanup under the lock. The cached dictionaries are left exactly
            // as they were.
            lock (_lock)
            {
                _childDataManager.CleanUpDatabase();
            }
        }

        public void DeleteCurrency(CurrencyEntity entity)
        {
            // Each Delete method forwards to DeleteEntity with the matching child call, so cache
            // removal and transaction logging work the same way for every entity type.
            DeleteEntity<CurrencyEntity, CurrencyEntity.Data>(entity, e => _childDataManager.DeleteCurrency(e));
        }

        public void DeleteCurrencyHistory(CurrencyHistoryEntity entity)
        {
            DeleteEntity<CurrencyHistoryEntity, CurrencyHistoryEntity.Data>(entity, e => _childDataManager.DeleteCurrencyHistory(e));
        }

        public void DeleteDownloaderTask(DownloaderTaskEntity entity)
        {
            DeleteEntity<DownloaderTaskEntity, DownloaderTaskEntity.Data>(entity, e => _childDataManager.DeleteDownloaderTask(e));
        }

        public void DeleteGraph(GraphEntity entity)
        {
            DeleteEntity<GraphEntity, GraphEntity.Data>(entity, e => _childDataManager.DeleteGraph(e));
        }

        public void DeleteGraphSeries(GraphSeriesEntity entity)
        {
            DeleteEntity<GraphSeriesEntity, GraphSeriesEntity.Data>(entity, e => _childDataManager.DeleteGraphSeries(e));
        }

        public void DeleteHoliday(HolidayEntity entity)
        {
            DeleteEntity<HolidayEntity, HolidayEntity.Data>(entity, e => _childDataManager.DeleteHoliday(e));
        }

        public void DeleteHolidayGroup(HolidayGroupEntity entity)
        {
            DeleteEntity<HolidayGroupEntity, HolidayGroupEntity.Data>(entity, e => _childDataManager.DeleteHolidayGroup(e));
        }

        public void DeleteInstrument(InstrumentEntity entity)
        {
            DeleteEntity<InstrumentEntity, InstrumentEntity.Data>(entity, e => _childDataManager.DeleteInstrument(e));
        }

        public void DeleteInstrumentHistory(InstrumentHistoryEntity entity)
        {
            DeleteEntity<InstrumentHistoryEntity, InstrumentHistoryEntity.Data>(entity, e => _childDataManager.DeleteInstrumentHistory(e));
        }

        public void DeleteMarket(MarketEntity entity)
        {
            DeleteEntity<MarketEntity, MarketEntity.Data>(entity, e => _childDataManager.DeleteMarket(e));
        }

        public void DeletePortfolio(PortfolioEntity entity)
        {
            DeleteEntity<PortfolioEntity, PortfolioEntity.Data>(entity, e => _childDataManager.DeletePortfolio(e));
        }

        public void DeletePosition(PositionEntity entity)
        {
            DeleteEntity<PositionEntity, PositionEntity.Data>(entity, e => _childDataManager.DeletePosition(e));
        }

        public void DeleteTransaction(TransactionEntity entity)
        {
            DeleteEntity<TransactionEntity, TransactionEntity.Data>(entity, e => _childDataManager.DeleteTransaction(e));
        }

        public void DeleteWidget(WidgetEntity entity)
        {
            DeleteEntity<WidgetEntity, WidgetEntity.Data>(entity, e => _childDataManager.DeleteWidget(e));
        }

        public void Dispose()
        {
            // The child is disposed first and the cache emptied second. After this, a list call
            // finds empty dictionaries and asks the disposed child to load again.
            lock (_lock)
            {
                _childDataManager.Dispose();
                _entities.Clear();             
            }
        }

        /// <summary>
        /// Runs the given operations inside one child transaction and keeps the cache in step with
        /// it. The lock is held for the whole call. Monitor locks are reentrant, so the operations
        /// can call this class's Save and Delete methods on the same thread. Other threads block
        /// until the transaction ends.
        /// </summary>
        public void ExecuteInTransaction(Action operationsInTransaction)
        {
            lock (_lock)
            {
                // A nested call runs the operations directly, with no new log and no new child
                // transaction. Its changes therefore join the outer log, and any exception it
                // throws reaches the outer call, which does the rollback.
                if (transactionLog != null)
                {
                    operationsInTransaction();
                    return; // already in transaction
                }
                // Created before the child transaction starts, so every save and delete made by
                // the operations is logged into it.
                transactionLog = new TransactionLog();
                try
                {
                    // The child is given a wrapper around the operations, so the child's own
                    // transaction surrounds all the cache updates those operations make.
                    _childDataManager.ExecuteInTransaction(()=>
                        {
                            operationsInTransaction();
                        });
                }
                catch(Exception) 
                {
                    // Asks the log to roll back the cache changes recorded during the failed
                    // transaction. The bare throw then rethrows the original exception with its
                    // stack trace intact.
                    transactionLog.Rollback();
                    throw;
                }
                finally
                {
                    // Cleared in finally so the next call starts with a fresh log even after a
                    // failure. On success the log is simply dropped, and the cache keeps every
                    // change.
                    transactionLog = null;
                }
            }
        }

        /// <summary>
        /// The dictionary is chosen by the entity's runtime type and the row by the explicit id
        /// passed in. A null entity is ignored.
        /// </summary>
        private void RemoveFromCache(Entity entity, EntityId id)
        {
            if (entity == null)
                return;

            var entities = GetEntitiesFromCache(entity.GetType());
            // Removing a key that is not there does nothing, so undoing an insert into a type that
            // was never loaded has no effect.
            entities.Remove(id);
        }

        /// <summary>
        /// Puts the entity back under its current Id. Any entry already stored under that key is
        /// replaced. A null entity is ignored.
        /// </summary>
        private void AddToCache(Entity entity)
        {
            if (entity == null)
                return;

            var entities = GetEntitiesFromCache(entity.GetType());
            entities[entity.Id] = entity;
        }

        /// <summary>
        /// Bulk fill used by the first load of a type. The dictionary is chosen by typeof(T), and
        /// an id that is already present is overwritten rather than added twice.
        /// </summary>
        private void AddToCache<T>(IEnumerable<T> entities)
            where T : Entity
        {
            lock (_lock)
            {
                var entitiesFromCache = GetEntitiesFromCache(typeof(T));
                foreach(var entity in entities)
                {
                    // The indexer assignment means loading the same rows again leaves one entry
                    // per id instead of throwing on a duplicate key.
                    entitiesFromCache[entity.Id] = entity;
                }
            }
        }

        /// <summary>
        /// A copy of the type's cached entities, taken under the lock so a list read never walks the
        /// live dictionary while another thread changes it. First use of this type loads every row
        /// from the child store with no filter and a max of -1, which means no limit. A type whose
        /// store holds no rows stays empty, so the child store is asked again on each call.
        /// </summary>
        private Dictionary<EntityId, Entity> LoadedEntities<T>(Func<IEnumerable<T>> loadAll)
            where T : Entity
        {
            var entities = GetEntitiesFromCache(typeof(T));
            // The emptiness check runs outside the lock, so two threads can both load the same
            // type at once. The second fill overwrites the same ids, and each id still ends up
            // with one entry.
            if (entities.Count == 0)
                AddToCache(loadAll());
            // Only the dictionary is copied. The entity objects are the cached instances, so
            // callers receive the same objects that saves put into the cache.
            lock (_lock)
                return new Dictionary<EntityId, Entity>(entities);
        }

        public List<CurrencyHistoryEntity> GetCurrencyHistoryList(CurrencyHistoryEntity.Filters filters, CurrencyHistoryEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            // The arguments passed to the child here do not shape the answer. The caller's
            // filters, order and cap never reach the child, because each call filters, sorts and
            // caps the cached rows itself.
            var entities = LoadedEntities(() => _childDataManager.GetCurrencyHistoryList(null, 0, EntityOrder.DESC, -1));
            IEnumerable<CurrencyHistoryEntity> result = entities.Values.Cast<CurrencyHistoryEntity>();
            if (filters is not null)
            {
                // When filters are given, FilterEntities replaces the full set: a set Id narrows
                // it to at most one row. Each non-null field below narrows it further, and all
                // conditions must hold. For example, setting only CurrencyId and
                // DateGreaterThanOrEqualTo keeps rows of that currency dated on or after that
                // value.
                result = FilterEntities(filters, entities).Cast<CurrencyHistoryEntity>();
                if (filters.CurrencyId != null)
                    result = result.Where(e => e.Currency.Id == filters.CurrencyId.Value);
                if (filters.HistorySourceId != null)
                    result = result.Where(e => e.SourceId == filters.HistorySourceId.Value);
                if (filters.HistorySourceType != null)
                    result = result.Where(e => e.SourceType == filters.HistorySourceType.Value);
                // Both date bounds are inclusive. Setting both keeps the rows from the lower date
                // through the upper date.
                if (filters.DateGreaterThanOrEqualTo != null)
                    result = result.Where(e => e.Date >= filters.DateGreaterThanOrEqualTo.Value);
                if (filters.DateLowerThanOrEqualTo != null)
                    result = result.Where(e => e.Date <= filters.DateLowerThanOrEqualTo.Value);
            }

            // Ordering by DATE sorts by Date. Any other OrderBy value throws.
            result = orderBy switch
            {
                CurrencyHistoryEntity.OrderBy.DATE => (IsAsc(order)) ? result.OrderBy(e => e.Date) : result.OrderByDescending(e => e.Date),
                _ => throw new NotImplementedOrderByException(typeof(CurrencyHistoryEntity.OrderBy), orderBy),
            };
                
            // A maxResults of zero or below means no cap. A positive value keeps the first rows
            // after sorting. For example, maxResults 10 with DESC order returns the ten rows with
            // the latest dates.
            if (maxResults > 0)
                result = result.Take(maxResults);

            // ToList runs the deferred Where, OrderBy and Take chain now, over the private copy,
            // so the returned list does not change when the cache changes later.
            return result.ToList();
        }

        public List<CurrencyEntity> GetCurrencyList(CurrencyEntity.Filters filters, CurrencyEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            // Loads every currency the first time. After that, only saves and deletes made through
            // this class change what is returned.
            var entities = LoadedEntities(() => _childDataManager.GetCurrencyList(null, 0, 0, -1));
            IEnumerable<CurrencyEntity> result = entities.Values.Cast<CurrencyEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<CurrencyEntity>();
                // The ?. lets a currency without a holiday group be compared as null instead of
                // throwing a NullReferenceException.
                if (filters.HolidayGroupId != null)
                    result = result.Where(e => e.HolidayGroup?.Id == filters.HolidayGroupId.Value); 
            }

            // Names are compared with the current culture, ignoring case, so "euro" and "Euro"
            // sort together. The order can differ between cultures.
            result = orderBy switch
            {
                CurrencyEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                CurrencyEntity.OrderBy.SHORT_NAME => (IsAsc(order)) ? result.OrderBy(e => e.ShortName, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.ShortName, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(CurrencyEntity.OrderBy), orderBy),
            };
                

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<DashboardEntity> GetDashboardList(DashboardEntity.Filters filters, DashboardEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            var entities = LoadedEntities(() => _childDataManager.GetDashboardList(null, 0, 0, -1));
            IEnumerable<DashboardEntity> result = entities.Values.Cast<DashboardEntity>();
            if (filters is not null)
            {
                // Dashboards have no filters of their own here, so only the shared Id filter
                // applies.
                result = FilterEntities(filters, entities).Cast<DashboardEntity>();
                
            }

            result = orderBy switch
            {
                DashboardEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(DashboardEntity.OrderBy), orderBy),
            };
                
            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<DownloaderTaskEntity> GetDownloaderTaskList(DownloaderTaskEntity.Filters filters, DownloaderTaskEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            var entities = LoadedEntities(() => _childDataManager.GetDownloaderTaskList(null, 0, 0, -1));
            IEnumerable<DownloaderTaskEntity> result = entities.Values.Cast<DownloaderTaskEntity>();

            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<DownloaderTaskEntity>();
           
                // The three task filters are independent and combined with AND. A null field
                // leaves the set unchanged.
                if (filters.EntityId != null)
                    result = result.Where(e => e.EntityId == filters.EntityId.Value);
                if (filters.EntityType != null)
                    result = result.Where(e => e.EntityType == filters.EntityType.Value);
                if (filters.Enabled != null)
                    result = result.Where(e => e.Enabled == filters.Enabled.Value);
            }

            // NEXT_RUN sorts by LastRun plus Interval, worked out for each task at sort time
            // rather than read from a stored field.
            result = orderBy switch
            {
                DownloaderTaskEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                DownloaderTaskEntity.OrderBy.NEXT_RUN => (IsAsc(order)) ? result.OrderBy(e => e.LastRun+e.Interval) : result.OrderByDescending(e => e.LastRun+e.Interval),
                _ => throw new NotImplementedOrderByException(typeof(DownloaderTaskEntity.OrderBy), orderBy)
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<GraphEntity> GetGraphList(GraphEntity.Filters filters, GraphEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            var entities = LoadedEntities(() => _childDataManager.GetGraphList(null, 0, 0, -1));
            IEnumerable<GraphEntity> result = entities.Values.Cast<GraphEntity>();
            if (filters is not null)
            {
                // Graphs have no filters of their own, so only the shared Id filter narrows them.
                result = FilterEntities(filters, entities).Cast<GraphEntity>();

            }

            result = orderBy switch
            {
                GraphEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(GraphEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<GraphSeriesEntity> GetGraphSeriesList(GraphSeriesEntity.Filters filters, GraphSeriesEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            var entities = LoadedEntities(() => _childDataManager.GetGraphSeriesList(null, 0, 0, -1));
            IEnumerable<GraphSeriesEntity> result = entities.Values.Cast<GraphSeriesEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<GraphSeriesEntity>();
                // GraphId dereferences e.Graph directly, unlike the ?. form used for holiday
                // groups.
                if (filters.GraphId != null)
                    result = result.Where(e => e.Graph.Id == filters.GraphId.Value);
                if (filters.EntityType != null)
                    result = result.Where(e => e.EntityType == filters.EntityType.Value);
                if (filters.EntityId != null)
                    result = result.Where(e => e.EntityId == filters.EntityId.Value);
            }

            // Series sort by Number. Ties keep the copied dictionary's enumeration order, because
            // LINQ OrderBy is a stable sort.
            result = orderBy switch
            {
                GraphSeriesEntity.OrderBy.NUMBER => (IsAsc(order)) ? result.OrderBy(e => e.Number) : result.OrderByDescending(e => e.Number),
                _ => throw new NotImplementedOrderByException(typeof(GraphSeriesEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<HolidayGroupEntity> GetHolidayGroupList(HolidayGroupEntity.Filters filters, HolidayGroupEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            var entities = LoadedEntities(() => _childDataManager.GetHolidayGroupList(null, 0, 0, -1));
            IEnumerable<HolidayGroupEntity> result = entities.Values.Cast<HolidayGroupEntity>();
            if (filters is not null)
            {
                // Holiday groups are narrowed by the shared Id filter only.
                result = FilterEntities(filters, entities).Cast<HolidayGroupEntity>();
               
            }

            result = orderBy switch
            {
                HolidayGroupEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(HolidayGroupEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<HolidayEntity> GetHolidayList(HolidayEntity.Filters filters, HolidayEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            // The child is asked for DATE ascending here, but that order is not kept: rows are
            // stored in a dictionary, and each call sorts them again.
            var entities = LoadedEntities(() => _childDataManager.GetHolidayList(null, HolidayEntity.OrderBy.DATE, EntityOrder.ASC, -1));
            IEnumerable<HolidayEntity> result = entities.Values.Cast<HolidayEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<HolidayEntity>();
                // Matches on the holiday's Group.Id, so the filter keeps only holidays of one
                // group.
                if (filters.HolidayGroupId != null)
                    result = result.Where(e => e.Group.Id == filters.HolidayGroupId.Value);
            }

            // Holidays can be sorted by NAME or DATE. Any other value throws
            // NotImplementedOrderByException as soon as the switch is evaluated, before any row is
            // returned.
            result = orderBy switch
            {
                HolidayEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                HolidayEntity.OrderBy.DATE => (IsAsc(order)) ? result.OrderBy(e => e.Date) : result.OrderByDescending(e => e.Date),
                _ => throw new NotImplementedOrderByException(typeof(HolidayEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<InstrumentHistoryEntity> GetInstrumentHistoryList(InstrumentHistoryEntity.Filters filters, InstrumentHistoryEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            // All instrument history rows are loaded at once on the first call, so the first call
            // costs a full read of the child store for this type.
            var entities = LoadedEntities(() => _childDataManager.GetInstrumentHistoryList(null, 0, EntityOrder.DESC, -1));
            IEnumerable<InstrumentHistoryEntity> result = entities.Values.Cast<InstrumentHistoryEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<InstrumentHistoryEntity>();
                if (filters.InstrumentId != null)
                    result = result.Where(e => e.Instrument.Id == filters.InstrumentId.Value);
                if (filters.HistorySourceId != null)
                    result = result.Where(e => e.SourceId == filters.HistorySourceId.Value);
                if (filters.HistorySourceType != null)
                    result = result.Where(e => e.SourceType == filters.HistorySourceType.Value);
                if (filters.DateGreaterThanOrEqualTo != null)
                    result = result.Where(e => e.Date >= filters.DateGreaterThanOrEqualTo.Value);
                if (filters.DateLowerThanOrEqualTo != null)
                    result = result.Where(e => e.Date <= filters.DateLowerThanOrEqualTo.Value);
            }

            result = orderBy switch
            {
                InstrumentHistoryEntity.OrderBy.DATE => (IsAsc(order)) ? result.OrderBy(e => e.Date) : result.OrderByDescending(e => e.Date),
                _ => throw new NotImplementedOrderByException(typeof(InstrumentHistoryEntity.OrderBy), orderBy),
            };

                
            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<InstrumentEntity> GetInstrumentList(InstrumentEntity.Filters filters, InstrumentEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {

            var entities = LoadedEntities(() => _childDataManager.GetInstrumentList(null, 0, 0, -1));
            IEnumerable<InstrumentEntity> result = entities.Values.Cast<InstrumentEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<InstrumentEntity>();
                // CurrencyId and MarketId each dereference the linked entity. When both are set,
                // an instrument must match both.
                if (filters.CurrencyId != null)
                    result = result.Where(e => e.Currency.Id == filters.CurrencyId.Value); 
                if (filters.MarketId != null)
                    result = result.Where(e => e.Market.Id == filters.MarketId.Value);
            }

            result = orderBy switch
            {
                InstrumentEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                InstrumentEntity.OrderBy.SHORT_NAME => (IsAsc(order)) ? result.OrderBy(e => e.ShortName, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.ShortName, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(InstrumentEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<MarketEntity> GetMarketList(MarketEntity.Filters filters, MarketEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            var entities = LoadedEntities(() => _childDataManager.GetMarketList(null, 0, 0, -1));
            IEnumerable<MarketEntity> result = entities.Values.Cast<MarketEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<MarketEntity>();
                // Same null-tolerant comparison as for currencies, so a market without a holiday
                // group does not throw.
                if (filters.HolidayGroupId != null)
                    result = result.Where(e => e.HolidayGroup?.Id == filters.HolidayGroupId.Value);
            }

            result = orderBy switch
            {
                MarketEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(MarketEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<PortfolioEntity> GetPortfolioList(PortfolioEntity.Filters filters, PortfolioEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {

            var entities = LoadedEntities(() => _childDataManager.GetPortfolioList(null, 0, 0, -1));
            IEnumerable<PortfolioEntity> result = entities.Values.Cast<PortfolioEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<PortfolioEntity>();
                // Matches a portfolio on its Currency's Id.
                if (filters.CurrencyId != null)
                    result = result.Where(e => e.Currency.Id == filters.CurrencyId.Value);
            }

            result = orderBy switch
            {
                PortfolioEntity.OrderBy.NAME => (IsAsc(order)) ? result.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(PortfolioEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<PositionEntity> GetPositionList(PositionEntity.Filters filters, PositionEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {

            var entities = LoadedEntities(() => _childDataManager.GetPositionList(null, 0, 0, -1));
            IEnumerable<PositionEntity> result = entities.Values.Cast<PositionEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<PositionEntity>();
                if (filters.PortfolioId != null)
                    result = result.Where(e => e.Portfolio.Id == filters.PortfolioId.Value);
                if (filters.InstrumentId != null)
                    result = result.Where(e => e.Instrument.Id == filters.InstrumentId.Value);
                // InstrumentCurrencyId follows two links, from position to instrument to currency,
                // and matches on that currency's Id.
                if (filters.InstrumentCurrencyId != null)
                    result = result.Where(e => e.Instrument.Currency.Id == filters.InstrumentCurrencyId.Value);
            }

            // Sorting uses the linked instrument's Name, not a field of the position itself.
            result = orderBy switch
            {
                PositionEntity.OrderBy.INSTRUMENT_NAME => (IsAsc(order)) ? result.OrderBy(e => e.Instrument.Name, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Instrument.Name, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(PositionEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public SettingEntity GetSetting(string settingKey)
        {

            // Settings are read straight from the child on every call, without the lock and
            // without the cache.
            return _childDataManager.GetSetting(settingKey);
        }

        public List<TransactionEntity> GetTransactionList(TransactionEntity.Filters filters, TransactionEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {

            // Transactions are loaded in full on first use, like the other types.
            var entities = LoadedEntities(() => _childDataManager.GetTransactionList(null, 0, EntityOrder.DESC, -1));
            IEnumerable<TransactionEntity> result = entities.Values.Cast<TransactionEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<TransactionEntity>();
                if (filters.PositionId != null)
                    result = result.Where(e => e.Position.Id == filters.PositionId.Value);
                // Both date bounds are inclusive, and each is applied only when it is set.
                if (filters.DateGreaterThanOrEqualTo != null)
                    result = result.Where(e => e.Date >= filters.DateGreaterThanOrEqualTo.Value);
                if (filters.DateLowerThanOrEqualTo != null)
                    result = result.Where(e => e.Date <= filters.DateLowerThanOrEqualTo.Value);
            }

            result = orderBy switch
            {
                TransactionEntity.OrderBy.DATE => (IsAsc(order)) ? result.OrderBy(e => e.Date) : result.OrderByDescending(e => e.Date),
                _ => throw new NotImplementedOrderByException(typeof(TransactionEntity.OrderBy), orderBy),
            };

                
            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public List<WidgetEntity> GetWidgetList(WidgetEntity.Filters filters, WidgetEntity.OrderBy orderBy, EntityOrder order, int maxResults)
        {
            var entities = LoadedEntities(() => _childDataManager.GetWidgetList(null, 0, 0, -1));
            IEnumerable<WidgetEntity> result = entities.Values.Cast<WidgetEntity>();
            if (filters is not null)
            {
                result = FilterEntities(filters, entities).Cast<WidgetEntity>();
                // Keeps only widgets whose Dashboard.Id equals the given id.
                if (filters.DashboardId != null)
                    result = result.Where(e => e.Dashboard.Id == filters.DashboardId.Value);
            }

            // TITLE is the only sort key for widgets. It uses the same culture-aware,
            // case-insensitive comparison as the name sorts.
            result = orderBy switch
            {
                WidgetEntity.OrderBy.TITLE => (IsAsc(order)) ? result.OrderBy(e => e.Title, StringComparer.CurrentCultureIgnoreCase) : result.OrderByDescending(e => e.Title, StringComparer.CurrentCultureIgnoreCase),
                _ => throw new NotImplementedOrderByException(typeof(WidgetEntity.OrderBy), orderBy),
            };

            if (maxResults > 0)
                result = result.Take(maxResults);

            return result.ToList();
        }

        public UserEntity LoginUser(string loginName, string password)
        {
            lock (_lock)
            {
                // Delegated under the lock, so a login never runs in the middle of a transaction
                // on another thread.
                return _childDataManager.LoginUser(loginName, password);
            }
        }

        public EntityId SaveCurrency(CurrencyEntity entity, CurrencyEntity.Data newData)
        {
            // Each Save method forwards to SaveEntity with the matching child call and returns the
            // id the child reports.
            return SaveEntity(entity, newData, (CurrencyEntity e, CurrencyEntity.Data d) => _childDataManager.SaveCurrency(e, d));
        }

        public EntityId SaveCurrencyHistory(CurrencyHistoryEntity entity, CurrencyHistoryEntity.Data newData)
        {
            return SaveEntity(entity, newData, (CurrencyHistoryEntity e, CurrencyHistoryEntity.Data d) => _childDataManager.SaveCurrencyHistory(e, d));
        }

        public EntityId SaveDashboard(DashboardEntity entity, DashboardEntity.Data newData)
        {
            return SaveEntity(entity, newData, (DashboardEntity e, DashboardEntity.Data d) => _childDataManager.SaveDashboard(e, d));
        }

        public EntityId SaveDownloaderTask(DownloaderTaskEntity entity, DownloaderTaskEntity.Data newData)
        {
            return SaveEntity(entity, newData, (DownloaderTaskEntity e, DownloaderTaskEntity.Data d) => _childDataManager.SaveDownloaderTask(e, d));
        }

        public EntityId SaveGraph(GraphEntity entity, GraphEntity.Data newData)
        {
            return SaveEntity(entity, newData, (GraphEntity e, GraphEntity.Data d) => _childDataManager.SaveGraph(e, d));
        }

        public EntityId SaveGraphSeries(GraphSeriesEntity entity, GraphSeriesEntity.Data newData)
        {
            return SaveEntity(entity, newData, (GraphSeriesEntity e, GraphSeriesEntity.Data d) => _childDataManager.SaveGraphSeries(e, d));
        }

        public EntityId SaveHoliday(HolidayEntity entity, HolidayEntity.Data newData)
        {
            return SaveEntity(entity, newData, (HolidayEntity e, HolidayEntity.Data d) => _childDataManager.SaveHoliday(e, d));
        }

        public EntityId SaveHolidayGroup(HolidayGroupEntity entity, HolidayGroupEntity.Data newData)
        {
            return SaveEntity(entity, newData, (HolidayGroupEntity e, HolidayGroupEntity.Data d) => _childDataManager.SaveHolidayGroup(e, d));
        }

        public EntityId SaveInstrument(InstrumentEntity entity, InstrumentEntity.Data newData)
        {
            return SaveEntity(entity, newData, (InstrumentEntity e, InstrumentEntity.Data d) => _childDataManager.SaveInstrument(e, d));
        }

        public EntityId SaveInstrumentHistory(InstrumentHistoryEntity entity, InstrumentHistoryEntity.Data newData)
        {
            return SaveEntity(entity, newData, (InstrumentHistoryEntity e, InstrumentHistoryEntity.Data d) => _childDataManager.SaveInstrumentHistory(e, d));
        }

        public EntityId SaveMarket(MarketEntity entity, MarketEntity.Data newData)
        {
            return SaveEntity(entity, newData, (MarketEntity e, MarketEntity.Data d) => _childDataManager.SaveMarket(e, d));
        }

        public EntityId SavePortfolio(PortfolioEntity entity, PortfolioEntity.Data newData)
        {
            return SaveEntity(entity, newData, (PortfolioEntity e, PortfolioEntity.Data d) => _childDataManager.SavePortfolio(e, d));
        }

        public EntityId SavePosition(PositionEntity entity, PositionEntity.Data newData)
        {
            return SaveEntity(entity, newData, (PositionEntity e, PositionEntity.Data d) => _childDataManager.SavePosition(e, d));
        }

        public EntityId SaveSetting(SettingEntity entity, SettingEntity.Data newData)
        {
            // Settings go through the same path. No list method here fills the SettingEntity
            // dictionary, so it stays empty, the cache step is skipped, and only the transaction
            // log records the save.
            return SaveEntity(entity, newData, (SettingEntity e, SettingEntity.Data d) => _childDataManager.SaveSetting(e, d));
        }

        public EntityId SaveTransaction(TransactionEntity entity, TransactionEntity.Data newData)
        {
            return SaveEntity(entity, newData, (TransactionEntity e, TransactionEntity.Data d) => _childDataManager.SaveTransaction(e, d));
        }

        public EntityId SaveWidget(WidgetEntity entity, WidgetEntity.Data newData)
        {
            return SaveEntity(entity, newData, (WidgetEntity e, WidgetEntity.Data d) => _childDataManager.SaveWidget(e, d));
        }

        /// <summary>
        /// Returns the live dictionary for a type, creating and registering an empty one on first
        /// request. SaveEntity, DeleteEntity and AddToCache&lt;T&gt; change it while holding _lock.
        /// </summary>
        private Dictionary<EntityId, Entity> GetEntitiesFromCache(Type type)
        {
            lock (_lock)
            {
                // The existence check and the add both run under the lock, so two threads cannot
                // register separate dictionaries for the same type.
                if (_entities.ContainsKey(type))
                    return _entities[type];
            
                var result = new Dictionary<EntityId, Entity>();
                _entities.Add(type, result);
                return result;
            }
        }
        /// <summary>
        /// Applies only the filter fields shared by every entity type. A set Id returns a zero- or
        /// one-element list. Otherwise the values of the given dictionary are returned, and the list methods
        /// narrow them further.
        /// </summary>
        private static IEnumerable<Entity> FilterEntities(Entity.Filters filters, Dictionary<EntityId, Entity> entities)
        {
            if (filters is not null)
            {
                if (filters.Id.HasValue)
                {
                    // GetValueOrDefault gives null for an id that is not cached, which produces an
                    // empty list rather than an exception.
                    Entity entity = entities.GetValueOrDefault(filters.Id.Value);
                    var list = new List<Entity>();
                    if (entity is not null)
                        list.Add(entity);

                    return list;
                }
            }
            return entities.Values;
        }

        /// <summary>
        /// Saves through the child first. If the child call throws, the cache and the log are left
        /// untouched and the exception reaches the caller.
        /// </summary>
        private EntityId SaveEntity<T, Data>(T entity, Data newData, Func<T, Data, EntityId> saveAction) where T : Entity<T, Data> where Data : struct
        {
            lock (_lock)
            {
                var cache = GetEntitiesFromCache(typeof(T));
                // IsNew is read before the child call, because it decides whether this save is
                // logged as an Add or a Modify.
                var insert = entity.IsNew;
                var result = saveAction(entity, newData);
                // Keyed by the id the child store returns, so a newly inserted entity is found
                // under its assigned id. The entity object itself is what gets cached, not a copy
                // of newData. A type not loaded yet stays empty, so its next read loads every row.
                if (cache.Count > 0)
                    cache[result] = entity;
                // Logged only while a transaction is open. An Add item records the returned id so
                // that undoing it can drop that cache entry.
                transactionLog?.Log(new CacheTransactionLogItem(this, entity, result, insert? TransactionLogOperation.Add : TransactionLogOperation.Modify));

                return result;
            }
        }

        /// <summary>
        /// The child delete runs first, so a child delete that throws leaves the cache and the log
        /// as they were.
        /// </summary>
        private void DeleteEntity<T, Data>(T entity, Action<T> deleteAction) where T : Entity<T, Data> where Data : struct
        {
            lock (_lock)
            {
                var cache = GetEntitiesFromCache(typeof(T));
                deleteAction(entity);
                // Removing from a type that has not been loaded has no effect and does not cause a
                // load.
                cache.Remove(entity.Id);
                // The Delete item keeps the entity object itself, so undoing it can put that
                // object back into the cache.
                transactionLog?.Log(new CacheTransactionLogItem(this, entity, entity.Id, TransactionLogOperation.Delete));
            }
        }

        /// <summary>
        /// Any value other than ASC, DESC included, gives a descending sort in every list method.
        /// </summary>
        private static bool IsAsc(EntityOrder order)
        {
            return order == EntityOrder.ASC;
        }

        /// <summary>
        /// One undo step for the cache, stored in the transaction log. It holds the cache it
        /// belongs to, the entity and the key the change was made under.
        /// </summary>
        private class CacheTransactionLogItem : ITransactionLogItem
        {
            private readonly CacheDataManager _cacheDataManager;

            public Entity Entity { get; }
            public TransactionLogOperation Operation { get; }
            /// <summary>
            /// The cache key at logging time; a rollback of the child store may have reset Entity.Id.
            /// </summary>
            private readonly EntityId _id;

            public CacheTransactionLogItem(CacheDataManager cacheDataManager, Entity entity, EntityId id, TransactionLogOperation operation)
            {
                _cacheDataManager = cacheDataManager;
                Entity = entity;
                _id = id;
                Operation = operation;
            }

            /// <summary>
            /// Undoes only the cache side of a change. An insert is removed by its logged key, and
            /// a delete is re-added under the entity's Id.
            /// </summary>
            public void Revert()
            {
                switch(Operation)
                {
                    case TransactionLogOperation.Add:
                        _cacheDataManager.RemoveFromCache(Entity, _id);
                        break;
                    case TransactionLogOperation.Modify:
                        // A modification is not undone in the cache; the entry placed by
                        // SaveEntity stays in place.
                        break;
                    case TransactionLogOperation.Delete:
                        _cacheDataManager.AddToCache(Entity);
                        break;
                }
            }

        }

    }
}
