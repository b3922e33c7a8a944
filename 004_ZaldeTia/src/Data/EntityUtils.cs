/*
 * Provides the shared data-layer helpers the UI uses to look up, rename, reprice, recalculate and
 * delete entities through the application's data manager. Every read goes through
 * Utils.ExecuteInLock with a READ lock, and every change goes through a WRITE lock, usually
 * wrapped in a data-manager transaction. Delete operations run inside
 * ExecuteInLoadingWriteLockedTransaction, which shows a loading dialog, and they cascade by
 * calling one another synchronously with Wait(). Each changed or removed entity is recorded in the
 * caller's DataChangedEventArgs, which the NotifyDataChange helpers later hand to the
 * application's OnDataChanged.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data
{
    internal static class EntityUtils
    {
        /// <summary>
        /// Fallback text returned by the name helpers whenever a lookup finds no entity or the
        /// entity's name is null.
        /// </summary>
        private static readonly string UNKNOWN_ENTITY = "{unknown}";

        /// <summary>
        /// Resolves a display name by loading the entity by type and id. A null name or a missing
        /// entity turns into "{unknown}" through the trailing ??. Entity types other than the four
        /// listed throw NotImplementedException instead of returning the fallback.
        /// </summary>
        public static string GetEntityName(EntityType type, EntityId id)
        {
            return type switch
            {
                EntityType.INSTRUMENT => GetInstrument(id)?.Name,
                EntityType.CURRENCY => GetCurrency(id)?.Name,
                EntityType.POSITION => GetPositionName(id),
                EntityType.PORTFOLIO => GetPortfolio(id)?.Name,
                _ => throw new NotImplementedException(),
            } ?? UNKNOWN_ENTITY;
        }

        /// <summary>
        /// Same as GetEntityName but with short names. Portfolios are looked up through
        /// GetEntityName, so a portfolio's short name is its full name.
        /// </summary>
        public static string GetEntityShortName(EntityType type, EntityId id)
        {
            return type switch
            {
                EntityType.INSTRUMENT => GetInstrument(id)?.ShortName,
                EntityType.CURRENCY => GetCurrency(id)?.ShortName,
                EntityType.POSITION => GetPositionName(id, shortName: true),
                EntityType.PORTFOLIO => GetEntityName(type, id),
                _ => throw new NotImplementedException(),
            } ?? UNKNOWN_ENTITY;
        }

        /// <summary>
        /// A position has no name of its own, so one is built from its instrument's name followed
        /// by its portfolio's name in parentheses. For example, instrument "Gold" in portfolio
        /// "Main" gives "Gold (Main)". The portfolio is reloaded by id rather than read from
        /// position.Portfolio.
        /// </summary>
        private static string GetPositionName(EntityId id, bool shortName = false)
        {
            PositionEntity position = GetPosition(id);
            if (position is null)
                return UNKNOWN_ENTITY;
            return $"{(shortName ? position.Instrument.ShortName : position.Instrument.Name)} ({GetPortfolio(position.Portfolio.Id).Name})";
        }

        /// <summary>
        /// Loads one currency by filtering the list query on its id and taking the first row, or
        /// null when nothing matches. The NAME ordering only satisfies the list API, because an id
        /// filter yields at most the matching row. The instrument, position, portfolio and
        /// holiday-group lookups below all follow this same pattern.
        /// </summary>
        public static CurrencyEntity GetCurrency(EntityId id)
        {
            IList<CurrencyEntity> entities = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                entities = dm.GetCurrencyList(new CurrencyEntity.Filters { Id = id }, CurrencyEntity.OrderBy.NAME, EntityOrder.ASC);
            });
            return entities.Count > 0 ? entities[0] : null;
        }

        /// <summary>
        /// Returns the currency whose id is stored in the CURRENCY_REFERENCE_ID setting. It returns
        /// null if the setting is absent or if the id no longer matches a currency. GetCurrency
        /// takes its own READ lock inside this one.
        /// </summary>
        public static CurrencyEntity GetReferenceCurrency()
        {
            CurrencyEntity currency = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                SettingEntity currencyReferenceSetting = IZaldeTiaApp.Instance.DataManager.GetSetting(SettingEntity.CURRENCY_REFERENCE_ID);
                if (currencyReferenceSetting is null)
                    return;
                currency = GetCurrency(currencyReferenceSetting.GetValue<EntityId>());
            });
            return currency;
        }

        /// <summary>
        /// Finds the newest currency history value dated on or before the given date. Sorting DESC
        /// with a result limit of 1 picks that row. For example, with history values 1.10 on day 1
        /// and 1.12 on day 5, asking for day 3 yields 1.10. With no history at or before the date,
        /// the rate defaults to 1.
        /// </summary>
        public static decimal GetCurrencyValue(CurrencyEntity currency, DateTime date)
        {
            List<CurrencyHistoryEntity> currencyHistory = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                currencyHistory = dm.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters() { CurrencyId = currency.Id, DateLowerThanOrEqualTo = date }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.DESC, 1);
            });
            return currencyHistory.Count > 0 ? currencyHistory[0].Value : 1m;
        }

        public static InstrumentEntity GetInstrument(EntityId id)
        {
            IList<InstrumentEntity> entities = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                entities = dm.GetInstrumentList(new InstrumentEntity.Filters { Id = id }, InstrumentEntity.OrderBy.NAME, EntityOrder.ASC);
            });
            return entities.Count > 0 ? entities[0] : null;
        }

        public static PositionEntity GetPosition(EntityId id)
        {
            IList<PositionEntity> entities = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                entities = dm.GetPositionList(new PositionEntity.Filters { Id = id }, PositionEntity.OrderBy.INSTRUMENT_NAME, EntityOrder.ASC);
            });
            return entities.Count > 0 ? entities[0] : null;
        }

        public static PortfolioEntity GetPortfolio(EntityId id)
        {
            IList<PortfolioEntity> entities = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                entities = dm.GetPortfolioList(new PortfolioEntity.Filters { Id = id }, PortfolioEntity.OrderBy.NAME, EntityOrder.ASC);
            });
            return entities.Count > 0 ? entities[0] : null;
        }

        public static HolidayGroupEntity GetHolidayGroup(EntityId id)
        {
            IList<HolidayGroupEntity> entities = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                entities = dm.GetHolidayGroupList(new HolidayGroupEntity.Filters { Id = id }, HolidayGroupEntity.OrderBy.NAME, EntityOrder.ASC);
            });
            return entities.Count > 0 ? entities[0] : null;
        }

        /// <summary>
        /// Copies the newest instrument history value, whatever its date, into the instrument's
        /// price and saves it. It returns the saved entity, or null if the instrument has no
        /// history or no longer exists. Unlike UpdateCurrencyPrice, it saves even when the price is
        /// already equal.
        /// </summary>
        public static InstrumentEntity UpdateInstrumentPrice(EntityId instrumentId)
        {
            InstrumentEntity updatedInstrument = null;
            Utils.ExecuteInLock(LockType.WRITE, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                // History is checked first, so an instrument without any history keeps its current
                // price untouched.
                List<InstrumentHistoryEntity> latestHistory = dm.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters { InstrumentId = instrumentId }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.DESC, 1);
                if (latestHistory.Count == 0)
                    return;
                
                InstrumentEntity instrument = GetInstrument(instrumentId);
                if (instrument is null)
                    return;
                
                // The edit goes through the editable wrapper, and BaseEntity after Save is what
                // the caller reports as modified.
                EditableInstrumentEntity ei = instrument.AsEditable().SetPrice(latestHistory[0].Value);
                ei.Save(dm);
                updatedInstrument = ei.BaseEntity;
            });
            return updatedInstrument;
        }

        /// <summary>
        /// Sets a currency's stored value to its rate as of now and saves it. A null return means
        /// nothing was written: the data manager is missing, the currency is missing, or the value
        /// is already current.
        /// </summary>
        public static CurrencyEntity UpdateCurrencyPrice(EntityId currencyId)
        {
            CurrencyEntity updatedCurrency = null;
            Utils.ExecuteInLock(LockType.WRITE, () =>
            {
                IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                if (dm is null)
                    return;

                CurrencyEntity currency = GetCurrency(currencyId);
                if (currency is null)
                    return;
                // GetCurrencyValue falls back to 1 when no history exists. In that case a currency
                // with no history is written back to 1.
                decimal currencyValue = GetCurrencyValue(currency, DateTime.Now);
                // Skipping an equal value avoids a needless save, and the null result tells
                // callers there is nothing to notify.
                if (currency.Value == currencyValue)
                    return;

                EditableCurrencyEntity ec = currency.AsEditable().SetValue(currencyValue);
                ec.Save(dm);
                updatedCurrency = ec.BaseEntity;
            });
            return updatedCurrency;
        }

        /// <summary>
        /// Recomputes portfolio-currency prices of the transactions and positions affected by a
        /// change to one currency's rates between fromDate and toDate inclusive. Affected means
        /// positions held in a portfolio priced in that currency, or positions whose instrument is
        /// priced in it. A new, unsaved currency or a reversed range does nothing. All writes
        /// happen in one data-manager transaction under the WRITE lock. Changes are recorded in
        /// dataChangedArgs only after the lock is released.
        /// </summary>
        public static void RecalculateConvertedPrices(CurrencyEntity currency, DateTime fromDate, DateTime toDate, DataChangedEventArgs dataChangedArgs)
        {
            if (currency.IsNew)
                return;
            if (fromDate > toDate)
                return;

            // These collections are filled inside the lock delegates and read after them, so they
            // are declared out here.
            List<PositionEntity> modifiedPositions = new();
            // Starts empty and grows by Concat with each position's already-built list. It is
            // enumerated only when added to dataChangedArgs.
            IEnumerable<TransactionEntity> modifiedTransactions = Array.Empty<TransactionEntity>();
            Utils.ExecuteInLock(LockType.WRITE, () =>
            {
                IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

                List<API.Entity.PortfolioEntity> portfolios = dataManager.GetPortfolioList();
                dataManager.ExecuteInTransaction(() =>
                {
                    // Update converted price of every position which has to be recalculated
                    foreach (API.Entity.PortfolioEntity portfolio in portfolios)
                    {
                        // When the portfolio itself is priced in the changed currency, every
                        // position in it converts through that currency, so no instrument-currency
                        // filter is applied. Otherwise only positions whose instrument is priced
                        // in the changed currency are affected.
                        PositionEntity.Filters positionFilters = new() { PortfolioId = portfolio.Id };
                        if (portfolio.Currency.Id != currency.Id)
                            positionFilters.InstrumentCurrencyId = currency.Id;

                        List<PositionEntity> positions = dataManager.GetPositionList(positionFilters);
                        foreach (PositionEntity position in positions)
                        {
                            // The portfolio's currency is passed as the conversion target, so each
                            // transaction is re-converted into the currency its portfolio reports
                            // in.
                            List<TransactionEntity> modifiedPositionTransactions = RecalculatePositionConvertedPrices(position, portfolio.Currency, fromDate, toDate);
                            modifiedPositions.Add(position);
                            modifiedTransactions = modifiedTransactions.Concat(modifiedPositionTransactions);
                        }
                    }
                });
            });

            // Notify subscribers about data change
            dataChangedArgs.AddChangedEntities(modifiedPositions, DataChangeType.MODIFICATION);
            dataChangedArgs.AddChangedEntities(modifiedTransactions, DataChangeType.MODIFICATION);
        }

        /// <summary>
        /// Adjusts the position's portfolio-currency price incrementally rather than summing all
        /// its transactions. Each transaction in the date range has its old converted contribution
        /// (PricePortfolio × Amount) removed and its newly converted contribution added.
        /// Transactions outside the range keep their earlier contribution. For example, a position
        /// at 500 with one transaction of amount 5 whose converted price moves from 10 to 11
        /// becomes 500 − 50 + 55 = 505. It returns the saved transactions and must run inside the
        /// caller's lock and transaction.
        /// </summary>
        private static List<TransactionEntity> RecalculatePositionConvertedPrices(PositionEntity position, CurrencyEntity portfolioCurrency, DateTime fromDate, DateTime toDate)
        {
            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

            List<TransactionEntity> modifiedTransactions = new();

            // Recalculate position's price
            decimal positionPrice = position.PricePortfolio; // Start with the price of opened position before the end of prices recalculation
            IEnumerable<TransactionEntity> transactions = dataManager.GetTransactionList(new TransactionEntity.Filters()
            {
                PositionId = position.Id,
                DateGreaterThanOrEqualTo = fromDate,
                DateLowerThanOrEqualTo = toDate
            }, TransactionEntity.OrderBy.DATE, EntityOrder.DESC);
            foreach (TransactionEntity transaction in transactions)
            {
                // The old contribution is taken before the edit, because the editable copy below
                // carries the new price.
                positionPrice -= transaction.PricePortfolio * transaction.Amount; // Remove the transaction amount in portfolio currency

                // Recalculate transaction's price
                EditableTransactionEntity et = transaction.AsEditable().SetPriceInPortfolio(Utils.ConvertToCurrency(
                    price: transaction.Price,
                    fromCurrency: position.Instrument.Currency,
                    toCurrency: portfolioCurrency,
                    fromCurrencyDate: transaction.Date));
                positionPrice += et.PricePortfolio * et.Amount; // Add new transaction amount in portfolio currency
                // Each transaction is saved as soon as it is recalculated. The position is saved
                // once, after the loop, with the accumulated total.
                et.Save(dataManager);
                modifiedTransactions.Add(et.BaseEntity);   
            }
            EditablePositionEntity ep = position.AsEditable().SetPriceInPortfolio(positionPrice);
            ep.Save(dataManager);

            return modifiedTransactions;
        }

        /// <summary>
        /// Deletes a portfolio together with all of its positions and the graph series that
        /// reference it. Each position goes through DeletePositionAsync, so its transactions, the
        /// history created from them and instrument price updates cascade too. Every removed entity
        /// is recorded in dataChangedArgs.
        /// </summary>
        public static async Task DeletePortfolioAsync(PortfolioEntity portfolio, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Delete positions
                IEnumerable<PositionEntity> positions = dataManager.GetPositionList(new PositionEntity.Filters { PortfolioId = portfolio.Id });
                foreach (PositionEntity position in positions)
                {
                    // Wait() keeps the nested deletion synchronous, so it finishes within this
                    // delegate before the portfolio row itself is removed.
                    DeletePositionAsync(position, dataChangedArgs).Wait();
                }

                // Delete graph series
                DeleteGraphSeriesAsync(EntityType.PORTFOLIO, portfolio.Id, dataChangedArgs).Wait();

                // Delete portfolio
                portfolio.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(portfolio, DataChangeType.REMOVAL);
            }, $"Deleting portfolio {portfolio.Name}");
        }

        /// <summary>
        /// Deletes a position after its transactions and graph series are gone. It then refreshes
        /// the instrument's price from whatever history remains and records the instrument as
        /// modified if it was saved.
        /// </summary>
        public static async Task DeletePositionAsync(PositionEntity position, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Delete transactions
                IEnumerable<TransactionEntity> transactions = dataManager.GetTransactionList(new TransactionEntity.Filters { PositionId = position.Id }, TransactionEntity.OrderBy.DATE, EntityOrder.DESC);
                foreach (TransactionEntity transaction in transactions)
                {
                    // Each transaction deletion also removes the instrument history rows that
                    // transaction created. The price update further down therefore sees only the
                    // remaining history.
                    DeleteTransactionAsync(transaction, dataChangedArgs).Wait();
                }

                // Delete graph series
                DeleteGraphSeriesAsync(EntityType.POSITION, position.Id, dataChangedArgs).Wait();
                
                // Delete position
                position.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(position, DataChangeType.REMOVAL);
                // The instrument's price may have come from one of the deleted transactions.
                if (UpdateInstrumentPrice(position.Instrument.Id) is InstrumentEntity instrument)
                    dataChangedArgs.AddChangedEntity(instrument, DataChangeType.MODIFICATION);
            }, $"Deleting position for instrument {position.Instrument.Name}");
        }

        /// <summary>
        /// Removes the instrument history entries whose source is this transaction, then the
        /// transaction itself. It does not update the instrument's price; DeletePositionAsync does
        /// that after deleting a position's transactions.
        /// </summary>
        public static async Task DeleteTransactionAsync(TransactionEntity transaction, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Delete instrument history entries created by the transaction
                IEnumerable<InstrumentHistoryEntity> instrumentHistories = dataManager.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters
                {
                    HistorySourceType = HistorySource.TRANSACTION,
                    HistorySourceId = transaction.Id
                }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.DESC);
                foreach (InstrumentHistoryEntity instrumentHistory in instrumentHistories)
                {
                    instrumentHistory.Delete(dataManager);
                    dataChangedArgs.AddChangedEntity(instrumentHistory, DataChangeType.REMOVAL);
                }

                // Delete transaction
                transaction.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(transaction, DataChangeType.REMOVAL);
            }, $"Deleting transaction for instrument {transaction.Position.Instrument.Name} and date {transaction.Date:g}");
        }

        /// <summary>
        /// Refuses deletion while any position still holds the instrument, by throwing
        /// ForeignKeyViolationException before anything is deleted. Otherwise it removes the
        /// instrument's history, downloader tasks and graph series, and then the instrument.
        /// </summary>
        public static async Task DeleteInstrumentAsync(InstrumentEntity instrument, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Check if the instrument is not being used in any position
                IEnumerable<PositionEntity> positions = dataManager.GetPositionList(new PositionEntity.Filters { InstrumentId = instrument.Id }, maxResults: 1);
                if (positions.Any())
                {
                    throw new ForeignKeyViolationException($"The instrument is being used in the portfolio '{positions.First().Portfolio.Name}'.");
                }

                // Delete instrument's history entries
                IEnumerable<InstrumentHistoryEntity> instrumentHistories = dataManager.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters { InstrumentId = instrument.Id }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.DESC);
                foreach (InstrumentHistoryEntity instrumentHistory in instrumentHistories)
                {
                    instrumentHistory.Delete(dataManager);
                    dataChangedArgs.AddChangedEntity(instrumentHistory, DataChangeType.REMOVAL);
                }

                // Delete downloader tasks
                DeleteDownloaderTasksAsync(EntityType.INSTRUMENT, instrument.Id, dataChangedArgs).Wait();

                // Delete graph series
                DeleteGraphSeriesAsync(EntityType.INSTRUMENT, instrument.Id, dataChangedArgs).Wait();

                // Delete instrument
                instrument.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(instrument, DataChangeType.REMOVAL);
            }, $"Deleting instrument {instrument.Name}");
        }

        /// <summary>
        /// Deleting a currency is refused if it is the reference currency or is used by any
        /// portfolio or instrument. All three checks throw before any row is deleted. After that
        /// come its history entries, downloader tasks and graph series, and finally the currency.
        /// </summary>
        public static async Task DeleteCurrencyAsync(CurrencyEntity currency, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Check if the currency is not the reference currency
                CurrencyEntity referenceCurrency = GetReferenceCurrency();
                if (currency == referenceCurrency)
                {
                    throw new ForeignKeyViolationException("Reference currency can not be deleted.");
                }

                // Check if the currency is not being used in any portfolio
                IEnumerable<PortfolioEntity> portfolios = dataManager.GetPortfolioList(new PortfolioEntity.Filters { CurrencyId = currency.Id }, maxResults: 1);
                if (portfolios.Any())
                {
                    throw new ForeignKeyViolationException($"The currency is being used by the portfolio '{portfolios.First().Name}'.");
                }

                // Check if the currency is not being used in any instrument
                IEnumerable<InstrumentEntity> instruments = dataManager.GetInstrumentList(new InstrumentEntity.Filters { CurrencyId = currency.Id }, maxResults: 1);
                if (instruments.Any())
                {
                    throw new ForeignKeyViolationException($"The currency is being used by the instrument '{instruments.First().ShortName}'.");
                }

                // Delete currency's history entries
                IEnumerable<CurrencyHistoryEntity> currencyHistories = dataManager.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters { CurrencyId = currency.Id }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.DESC);
                foreach (CurrencyHistoryEntity currencyHistory in currencyHistories)
                {
                    currencyHistory.Delete(dataManager);
                    dataChangedArgs.AddChangedEntity(currencyHistory, DataChangeType.REMOVAL);
                }

                // Delete downloader tasks
                DeleteDownloaderTasksAsync(EntityType.CURRENCY, currency.Id, dataChangedArgs).Wait();

                // Delete graph series
                DeleteGraphSeriesAsync(EntityType.CURRENCY, currency.Id, dataChangedArgs).Wait();

                // Delete currency
                currency.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(currency, DataChangeType.REMOVAL);
            }, $"Deleting currency {currency.ShortName}");
        }

        /// <summary>
        /// A market can be deleted only when no instrument references it. Nothing else is cascaded,
        /// so it removes just the market row.
        /// </summary>
        public static async Task DeleteMarketAsync(MarketEntity market, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Check if the market is not being used in any instrument
                IEnumerable<InstrumentEntity> instruments = dataManager.GetInstrumentList(new InstrumentEntity.Filters { MarketId = market.Id }, maxResults: 1);
                if (instruments.Any())
                {
                    throw new ForeignKeyViolationException($"The market is being used by the instrument '{instruments.First().ShortName}'.");
                }

                // Delete market
                market.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(market, DataChangeType.REMOVAL);
            }, $"Deleting market {market.Name}");
        }

        /// <summary>
        /// Refuses deletion while a market or currency references the holiday group, or while the
        /// group is the default in the CURRENCY_DEFAULT_HOLIDAYS setting. Otherwise it deletes the
        /// group's holidays and then the group.
        /// </summary>
        public static async Task DeleteHolidayGroupAsync(HolidayGroupEntity holidayGroup, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Check if the holidayGroup is not being used in any market
                IEnumerable<MarketEntity> markets = dataManager.GetMarketList(new MarketEntity.Filters { HolidayGroupId = holidayGroup.Id }, maxResults: 1);
                if (markets.Any())
                {
                    throw new ForeignKeyViolationException($"The holiday group is being used by the market '{markets.First().Name}'.");
                }

                // Check if the holidayGroup is not being used in any currency
                IEnumerable<CurrencyEntity> currencies = dataManager.GetCurrencyList(new CurrencyEntity.Filters { HolidayGroupId = holidayGroup.Id }, maxResults: 1);
                if (currencies.Any())
                {
                    throw new ForeignKeyViolationException($"The holiday group is being used by the currency '{currencies.First().ShortName}'.");
                }

                // Check if the holiday group is not being used as default holiday group for all currencies
                SettingEntity defaultHolidayGroupSetting = dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_HOLIDAYS);
                // The setting keeps the default group's id as text, so it is compared with the
                // id's string form.
                if (defaultHolidayGroupSetting != null && defaultHolidayGroupSetting.Value == holidayGroup.Id.ToString())
                {
                    throw new ForeignKeyViolationException($"The holiday group is being used as the default holiday group for all currencies.");
                }

                // Delete holidays
                IEnumerable<HolidayEntity> holidays = dataManager.GetHolidayList(new HolidayEntity.Filters { HolidayGroupId = holidayGroup.Id }, HolidayEntity.OrderBy.DATE);
                foreach (HolidayEntity holiday in holidays)
                {
                    holiday.Delete(dataManager);
                    dataChangedArgs.AddChangedEntity(holiday, DataChangeType.REMOVAL);
                }

                // Delete holidayGroup
                holidayGroup.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(holidayGroup, DataChangeType.REMOVAL);
            }, $"Deleting holiday group {holidayGroup.Name}");
        }

        /// <summary>
        /// Removes every series attached to the graph before removing the graph itself.
        /// </summary>
        public static async Task DeleteGraphAsync(GraphEntity graph, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Delete graph series
                DeleteGraphSeriesAsync(graph, dataChangedArgs).Wait();

                // Delete graph
                graph.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(graph, DataChangeType.REMOVAL);
            }, "Deleting graph series");
        }

        /// <summary>
        /// Selects series by the graph they belong to, unlike the overload below, which selects
        /// series that plot a given entity.
        /// </summary>
        public static Task DeleteGraphSeriesAsync(GraphEntity graph, DataChangedEventArgs dataChangedArgs)
        {
            return DeleteGraphSeriesAsync(new GraphSeriesEntity.Filters { GraphId = graph.Id }, dataChangedArgs);
        }

        /// <summary>
        /// Used by the entity deletions to drop every graph series that points at the entity being
        /// removed, whatever graph it sits in.
        /// </summary>
        public static Task DeleteGraphSeriesAsync(EntityType entityType, EntityId entityId, DataChangedEventArgs dataChangedArgs)
        {
            return DeleteGraphSeriesAsync(new GraphSeriesEntity.Filters { EntityType = entityType, EntityId = entityId }, dataChangedArgs);
        }

        /// <summary>
        /// Shared worker for both overloads. It deletes every series matching the filter and
        /// records each one as removed. Called from another deletion, it nests a second loading
        /// dialog, lock and transaction inside the outer ones.
        /// </summary>
        private static async Task DeleteGraphSeriesAsync(GraphSeriesEntity.Filters filters, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Delete graph series
                IEnumerable<GraphSeriesEntity> graphSeries = dataManager.GetGraphSeriesList(filters);
                foreach (GraphSeriesEntity gs in graphSeries)
                {
                    gs.Delete(dataManager);
                    dataChangedArgs.AddChangedEntity(gs, DataChangeType.REMOVAL);
                }
            }, "Deleting graph series");
        }

        /// <summary>
        /// Deletes every downloader task bound to the given entity type and id, recording each as
        /// removed. Instrument and currency deletion call it.
        /// </summary>
        public static async Task DeleteDownloaderTasksAsync(EntityType entityType, EntityId entityId, DataChangedEventArgs dataChangedArgs)
        {
            await ExecuteInLoadingWriteLockedTransaction((dataManager) =>
            {
                // Delete tasks
                IEnumerable<DownloaderTaskEntity> downloaderTasks = dataManager.GetDownloaderTaskList(new DownloaderTaskEntity.Filters
                {
                    EntityType = entityType,
                    EntityId = entityId
                });
                foreach (DownloaderTaskEntity downloaderTask in downloaderTasks)
                {
                    downloaderTask.Delete(dataManager);
                    dataChangedArgs.AddChangedEntity(downloaderTask, DataChangeType.REMOVAL);
                }
            }, "Deleting downloader tasks");
        }

        /// <summary>
        /// Common wrapper for all deletions. It shows a loading dialog with the given message, and
        /// while it is open it takes the WRITE lock, opens a data-manager transaction and runs the
        /// action with the data manager. Nested deletions call this again from inside an outer
        /// action.
        /// </summary>
        private static async Task ExecuteInLoadingWriteLockedTransaction(Action<IDataManager> action, string loadingDialogMessage)
        {
            await LoadingDialog.ShowLoading(() =>
            {
                Utils.ExecuteInLock(LockType.WRITE, () =>
                {
                    IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
                    dataManager.ExecuteInTransaction(() =>
                    {
                        action.Invoke(dataManager);
                    });
                });
            }, loadingDialogMessage);
        }

        /// <summary>
        /// Extension shortcut that wraps a single entity into new event args and raises the
        /// application's data-changed event. A null entity raises nothing.
        /// </summary>
        public static void NotifyDataChange<T>(this object sender, T entity, DataChangeType changeType)
            where T : API.Entity.Entity
        {
            if (entity is null)
                return;
            DataChangedEventArgs eventArgs = new();
            eventArgs.AddChangedEntity(entity, changeType);
            NotifyDataChange(sender, eventArgs);
        }

        /// <summary>
        /// Same for a collection, except that it is not an extension method. A null or empty
        /// collection raises nothing, so subscribers never receive an empty change set from this
        /// overload.
        /// </summary>
        public static void NotifyDataChange<T>(object sender, IEnumerable<T> entities, DataChangeType changeType)
            where T : API.Entity.Entity
        {
            if (entities is null || !entities.Any())
                return;
            DataChangedEventArgs eventArgs = new();
            eventArgs.AddChangedEntities(entities, changeType);
            NotifyDataChange(sender, eventArgs);
        }

        /// <summary>
        /// Final step of every notify path: it forwards the args and sender to
        /// IZaldeTiaApp.Instance.OnDataChanged. Null args are ignored.
        /// </summary>
        public static void NotifyDataChange(this object sender, DataChangedEventArgs args)
        {
            if (args is null)
                return;
            IZaldeTiaApp.Instance.OnDataChanged(sender, args);
        }

        public static T GetNewEntityAsNull<T>(this T entity)
            where T : API.Entity.Entity
        {
            return entity is null || !entity.IsNew ? entity : null;
        }
    }
}
