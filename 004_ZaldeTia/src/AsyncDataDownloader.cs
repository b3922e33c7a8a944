/*
 * Runs one background worker that repeatedly picks the enabled downloader task with the earliest
 * next run, waits until that task's interval has passed, and uses the task's plugin to download
 * prices for an instrument or a currency. Start and Stop coordinate the worker through _lock:
 * Monitor.PulseAll wakes any wait, and IsCurrentWorker lets a replaced or stopped thread leave its
 * loop. For each task, Run calls the matching Initialize method, which loads entities under the
 * application read lock. ProcessTask then matches the stored downloaded history against the
 * market's trading times and decides which records to add or remove. A Save method writes those
 * changes in a write-locked transaction and raises a change notification, and finally the task's
 * last-run time is bumped.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace ZaldeTia
{
    internal class AsyncDataDownloader
    {
        /// <summary>
        /// Single shared instance that the application starts and stops.
        /// </summary>
        public static AsyncDataDownloader Instance { get; } = new AsyncDataDownloader();

        /// <summary>
        /// Receives the status strings "Running", "Checking...", "Idle", "Processing task ..." and
        /// "Stopped" from the worker thread; Progress&lt;T&gt; hands them to the synchronization
        /// context captured when it was constructed.
        /// </summary>
        public Progress<string> Status { get; set; } = new Progress<string>();

        /// <summary>
        /// Guards _thread and _running, and is also the monitor the worker waits on, so PulseAll
        /// from Start or Stop cuts any wait short.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// The thread currently allowed to work; Stop sets it to null so an older thread, once it
        /// wakes, no longer counts as current.
        /// </summary>
        private Thread _thread = null;
        /// <summary>
        /// Cleared by Stop and by Run when no task exists; read without the lock through
        /// IsCurrentWorker.
        /// </summary>
        private bool _running = false;
        /// <summary>
        /// Captured from the application in Start before the thread begins, so the worker always
        /// sees it set.
        /// </summary>
        private IDataManager _dataManager = null;
        private ILogger _logger = null;
        /// <summary>
        /// Supplies the seconds jitter for BumpTaskLastRunTime.
        /// </summary>
        private readonly Random _random = new Random();

        /// <summary>
        /// Builds a fresh editable history record already bound to its instrument or currency, so
        /// the generic ProcessTask can create records without knowing which entity type it handles.
        /// </summary>
        private delegate IEditableHistoryEntity<T> HistoryEntityCreator<T>() 
            where T : Entity, IHistoryEntity;

        /// <summary>
        /// Bundles everything ProcessTask needs: the values loaded under the read lock by an
        /// Initialize method, plus the task, downloader and record factory set afterwards.
        /// </summary>
        private struct DownloaderTaskProcessingData<T> where T : Entity, IHistoryEntity
        {
            public EditableDownloaderTaskEntity Task;
            public IDataDownloader Downloader;
            public DateTime DownloadBeginDate;
            public EditableMarketEntity Market;
            /// <summary>
            /// Only downloaded records from DownloadBeginDate, in ascending date order; ProcessTask
            /// relies on that order to walk them alongside its download cursor.
            /// </summary>
            public IEnumerable<IHistoryEntity> History;
            public IEnumerable<HolidayEntity> Holidays;
            /// <summary>
            /// Every task for the same entity; IsOverwriteNeeded looks up the task that produced a
            /// stored record here.
            /// </summary>
            public IEnumerable<DownloaderTaskEntity> OtherTasks;
            public HistoryEntityCreator<T> CreateHistoryRecord;
        }

        /// <summary>
        /// If a worker is alive, only pulses it so a waiting worker re-reads the task list at once;
        /// otherwise it captures the services and starts a new thread. Because Stop clears _thread,
        /// a Start after Stop creates a new worker even while the old one is still finishing.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_thread != null && _thread.IsAlive)
                {
                    Monitor.PulseAll(_lock);
                    return;
                }
                _dataManager = IZaldeTiaApp.Instance.DataManager;
                _logger = IZaldeTiaApp.Instance.Logger;
                _thread = new Thread(Run);
                _running = true;
                _thread.Start();
            }
        }

        /// <summary>
        /// Does not wait for the thread to end; the pulse makes a worker blocked in Monitor.Wait
        /// return, and its loop then ends because IsCurrentWorker is false.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _running = false;
                Monitor.PulseAll(_lock);
                // IsAlive=false is reached only when Run method finishes;
                // so it can not be used to indicate Stop.
                _thread = null;
            }
        }

        /// <summary>
        /// Reports false right after Stop even if the old thread has not exited, because _thread is
        /// already null.
        /// </summary>
        public bool IsRunning => _thread?.IsAlive ?? false;

        /// <summary>
        /// Both checks are needed: _running ends the loop after Stop, and the thread identity check
        /// ends an old thread after Start has set _running back to true for a newer worker.
        /// </summary>
        private bool IsCurrentWorker => _running && _thread == Thread.CurrentThread;

        /// <summary>
        /// Main loop of the worker thread; each pass handles at most one task and then fetches
        /// again, so it picks up tasks added or changed in the meantime.
        /// </summary>
        private void Run()
        {
            OnStatusChanged("Running");
            while (IsCurrentWorker)
            {
                OnStatusChanged("Checking...");
                DownloaderTaskEntity task;
                try
                {
                    // Read errors are retried rather than ending the thread: the worker waits up
                    // to 60 seconds, or until pulsed, and then tries again.
                    task = GetNextDownloaderTask();
                }
                catch (Exception e)
                {
                    _logger.Warn("Failed to retrieve next task from database", e);
                    lock (_lock)
                    {
                        Monitor.Wait(_lock, 60 * 1000);
                    }
                    continue;
                }
                // With no enabled task the worker stops itself; continue then re-tests the loop
                // condition, which is now false.
                if (task == null)
                {
                    Stop();
                    continue;
                }
                // After sleeping, the task is fetched again instead of processed, since Start may
                // have pulsed early or the tasks may have changed.
                if (WaitUntilNextTask(task)) continue;
                var plugin = (IDownloaderPlugin)PluginManager.Instance.GetPlugin(PluginType.DOWNLOADER, task.PluginId);
                if (plugin == null)
                {
                    _logger.Error("Can not process task because the required plugin is not available");
                    // Moving the last run forward keeps a task whose plugin is missing from being
                    // selected again at once.
                    BumpTaskLastRunTime(task);
                    continue;
                }
                OnStatusChanged($"Processing task {task.Name} using plugin {plugin.Name}");
                InitializeTaskProcessing(task, plugin);
                // A task interrupted by Stop keeps its old last-run time, so it comes first again
                // on the next Start.
                if (_running) BumpTaskLastRunTime(task);
            }
            OnStatusChanged("Stopped");
        }

        /// <summary>
        /// Hands the task to the instrument or currency path with a downloader for that entity
        /// type; an unknown type is only logged at debug level, and Run still bumps its last-run
        /// time.
        /// </summary>
        private void InitializeTaskProcessing(DownloaderTaskEntity task, IDownloaderPlugin plugin)
        {
            IConfig pluginConfig = DownloaderPluginSettingsConfig.Instance;
            switch (task.EntityType)
            {
                case EntityType.INSTRUMENT:
                    ProcessInstrumentTask(task, plugin.GetDataDownloader(pluginConfig, EntityType.INSTRUMENT));
                    break;
                case EntityType.CURRENCY:
                    ProcessCurrencyTask(task, plugin.GetDataDownloader(pluginConfig, EntityType.CURRENCY));
                    break;
                default:
                    _logger.Debug($"Task has unknown entity type {task.EntityType}");
                    break;
            }
        }

        /// <summary>
        /// Loads the data, lets ProcessTask compute the changes, and saves them; nothing is
        /// downloaded when loading fails.
        /// </summary>
        private void ProcessInstrumentTask(DownloaderTaskEntity task, IDataDownloader downloader)
        {
            if (!InitializeInstrumentTaskProcessing(task, out var instrument, out var data))
                return;
            // The lambda captures the loaded instrument, so every downloaded record is attached to
            // it.
            data.CreateHistoryRecord = () => InstrumentHistoryEntity.CreateNew().AsEditable().SetInstrument(instrument);
            data.Task = task.AsEditable();
            data.Downloader = downloader;
            var (newRecords, removedRecords) = ProcessTask(data);
            // Cast is lazy and only checks each element when the Save method enumerates it; it
            // expects the records made by CreateHistoryRecord and the items of History to have
            // these concrete types.
            SaveInstrumentHistoryRecords(instrument, newRecords.Cast<EditableInstrumentHistoryEntity>(), removedRecords.Cast<InstrumentHistoryEntity>());
        }

        /// <summary>
        /// Holds the application read lock only while loading, and releases it in finally on every
        /// path, including the early return. It returns false, after logging, when the instrument
        /// is missing or any load throws; the out values are then not to be used.
        /// </summary>
        private bool InitializeInstrumentTaskProcessing(DownloaderTaskEntity task, [NotNullWhen(true)] out InstrumentEntity instrument, out DownloaderTaskProcessingData<InstrumentHistoryEntity> data)
        {
            instrument = null;
            data = default;
            IZaldeTiaApp.Lock.EnterReadLock();
            try
            {
                instrument = EntityUtils.GetInstrument(task.EntityId);
                if (instrument == null)
                {
                    _logger.Error($"Could not load instrument with id {task.EntityId} needed for task ({task.Id}, {task.Name})");
                    return false;
                }

                // Taken from the download begin date setting, or Utils.DefaultDownloadBeginDate
                // when that setting is absent.
                data.DownloadBeginDate = GetBeginDateTime();
                data.Market = instrument.Market.AsEditable();
                data.History = GetInstrumentHistoryEntitiesFromDate(instrument, data.DownloadBeginDate);
                data.Holidays = GetHolidayEntitiesForGroup(instrument.Market.HolidayGroup);
                data.OtherTasks = GetDownloaderTasksForEntity(instrument.Id, EntityType.INSTRUMENT);
            }
            catch (Exception e)
            {
                _logger.Error($"An error occurred while loading necessary entities to process the task ({task.Id}, {task.Name})", e);
                return false;
            }
            finally
            {
                IZaldeTiaApp.Lock.ExitReadLock();
            }
            return true;
        }

        /// <summary>
        /// Does nothing when there are no changes. Otherwise it deletes and saves inside one
        /// transaction under the write lock. If the instrument no longer exists, the transaction
        /// body returns before writing anything. Errors are logged and not rethrown.
        /// </summary>
        private void SaveInstrumentHistoryRecords(
            InstrumentEntity instrument,
            IEnumerable<EditableInstrumentHistoryEntity> newRecords,
            IEnumerable<InstrumentHistoryEntity> removedRecords)
        {
            var newEntities = new List<InstrumentHistoryEntity>();
            if (newRecords.Any() || removedRecords.Any())
            {
                try
                {
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        _dataManager.ExecuteInTransaction(() =>
                        {
                            var updatedInstrument = EntityUtils.GetInstrument(instrument.Id);
                            if (updatedInstrument == null) return;
                            foreach (var record in removedRecords)
                            {
                                record.Delete(_dataManager);
                            }
                            foreach (var record in newRecords)
                            {
                                record.Save(_dataManager);
                                newEntities.Add(record.BaseEntity);
                            }
                            // Refreshes the instrument's price after the new history is saved; if
                            // the update returns null, the previously loaded instrument is kept
                            // for the notification.
                            instrument = EntityUtils.UpdateInstrumentPrice(instrument.Id) ?? instrument;
                        });
                        // Database clean-up runs only when records were deleted, after the
                        // transaction but still inside the write lock.
                        if (removedRecords.Any()) _dataManager.CleanUpDatabase();
                        NotifyAboutEntityHistoryChange(instrument, newEntities, removedRecords);
                    });
                }
                catch (Exception e)
                {
                    _logger.Error("An error occurred while saving downloaded instrument records to the database", e);
                }
            }
        }

        /// <summary>
        /// Only DOWNLOAD-sourced records are returned, so history from other sources is never
        /// removed or replaced by this worker.
        /// </summary>
        private IList<InstrumentHistoryEntity> GetInstrumentHistoryEntitiesFromDate(InstrumentEntity instrument, DateTime beginDate)
        {
            return _dataManager.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters
            {
                InstrumentId = instrument.Id,
                DateGreaterThanOrEqualTo = beginDate,
                HistorySourceType = HistorySource.DOWNLOAD
            }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.ASC);
        }

        /// <summary>
        /// Same flow as ProcessInstrumentTask, but with a market built from the currency's settings
        /// instead of a stored market.
        /// </summary>
        private void ProcessCurrencyTask(DownloaderTaskEntity task, IDataDownloader downloader)
        {
            if (!InitializeCurrencyTaskProcessing(task, out var currency, out var data))
                return;
            data.Task = task.AsEditable();
            data.Downloader = downloader;
            data.CreateHistoryRecord = () => CurrencyHistoryEntity.CreateNew().AsEditable().SetCurrency(currency);
            var (newRecords, removedRecords) = ProcessTask(data);
            SaveCurrencyHistoryRecords(currency, newRecords.Cast<EditableCurrencyHistoryEntity>(), removedRecords.Cast<CurrencyHistoryEntity>());
        }

        private bool InitializeCurrencyTaskProcessing(DownloaderTaskEntity task, [NotNullWhen(true)] out CurrencyEntity currency, out DownloaderTaskProcessingData<CurrencyHistoryEntity> data)
        {
            currency = null;
            data = default;
            IZaldeTiaApp.Lock.EnterReadLock();
            try
            {
                currency = EntityUtils.GetCurrency(task.EntityId);
                if (currency == null)
                {
                    _logger.Error($"Could not load currency with id {task.EntityId} needed for task ({task.Id}, {task.Name})");
                    return false;
                }

                data.DownloadBeginDate = GetBeginDateTime();
                data.History = GetCurrencyHistoryEntitiesFromDate(currency, data.DownloadBeginDate);
                // Market must be set before the next line, which reads its holiday group.
                data.Market = GetCurrencyMarket(currency);
                data.Holidays = GetHolidayEntitiesForGroup(data.Market.HolidayGroup);
                data.OtherTasks = GetDownloaderTasksForEntity(currency.Id, EntityType.CURRENCY);
            }
            catch (Exception e)
            {
                _logger.Error($"An error occurred while loading necessary entities to process the task ({task.Id}, {task.Name})", e);
                return false;
            }
            finally
            {
                IZaldeTiaApp.Lock.ExitReadLock();
            }
            return true;
        }

        /// <summary>
        /// Like SaveInstrumentHistoryRecords, and it also tracks the earliest and latest date it
        /// touches so converted prices can be recalculated for just that span. For example,
        /// removing 3 Jan and adding 2 Jan and 5 Jan gives periodStart 2 Jan and periodEnd 5 Jan;
        /// MaxValue and MinValue let the first record set both.
        /// </summary>
        private void SaveCurrencyHistoryRecords(
            CurrencyEntity currency,
            IEnumerable<EditableCurrencyHistoryEntity> newRecords,
            IEnumerable<CurrencyHistoryEntity> removedRecords)
        {
            var dataChangedArgs = new DataChangedEventArgs();
            var newEntities = new List<CurrencyHistoryEntity>();
            if (newRecords.Any() || removedRecords.Any())
            {
                try
                {
                    var periodStart = DateTime.MaxValue;
                    var periodEnd = DateTime.MinValue;
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        _dataManager.ExecuteInTransaction(() =>
                        {
                            var updatedCurrency = EntityUtils.GetCurrency(currency.Id);
                            if (updatedCurrency == null) return;
                            foreach (var record in removedRecords)
                            {
                                periodStart = periodStart > record.Date ? record.Date : periodStart;
                                periodEnd = periodEnd < record.Date ? record.Date : periodEnd;
                                record.Delete(_dataManager);
                            }
                            foreach (var record in newRecords)
                            {
                                periodStart = periodStart > record.Date ? record.Date : periodStart;
                                periodEnd = periodEnd < record.Date ? record.Date : periodEnd;
                                record.Save(_dataManager);
                                newEntities.Add(record.BaseEntity);
                            }
                            currency = EntityUtils.UpdateCurrencyPrice(currency.Id) ?? currency;
                            // Fills dataChangedArgs with the effects of the recalculation, which
                            // the notification below then sends together with the history changes.
                            EntityUtils.RecalculateConvertedPrices(currency, periodStart, periodEnd, dataChangedArgs);
                        });
                        if (removedRecords.Any()) _dataManager.CleanUpDatabase();
                        NotifyAboutEntityHistoryChange(currency, newEntities, removedRecords, dataChangedArgs);
                    });
                }
                catch (Exception e)
                {
                    _logger.Error("An error occurred while saving downloaded currency records to the database", e);
                }
            }
        }

        /// <summary>
        /// Builds an unsaved market used only for the time checks. A currency without OpenTime
        /// takes open time, close time, working days and holiday group from the currency default
        /// settings, each falling back to a Utils default; the holiday group is null when its
        /// setting is missing. Otherwise CloseTime and WorkingDays must also be set, since .Value
        /// is read on them.
        /// </summary>
        private EditableMarketEntity GetCurrencyMarket(CurrencyEntity currency)
        {
            DateTime openTime;
            DateTime closeTime;
            DaysSelector workingDays;
            HolidayGroupEntity holidayGroup;

            if (currency.OpenTime == null)
            {
                openTime = _dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_OPEN)?.GetValue<DateTime>() ?? Utils.DefaultCurrencyOpenTime;
                closeTime = _dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_CLOSE)?.GetValue<DateTime>() ?? Utils.DefaultCurrencyCloseTime;
                workingDays = _dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS)?.GetValue<DaysSelector>() ?? Utils.DefaultCurrencyWorkingDays;
                holidayGroup = _dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_HOLIDAYS)?.GetValue<EntityId?>() is EntityId holidayGroupId ?
                      EntityUtils.GetHolidayGroup(holidayGroupId) : null;
            }
            else
            {
                openTime = currency.OpenTime.Value;
                closeTime = currency.CloseTime.Value;
                workingDays = currency.WorkingDays.Value;
                holidayGroup = currency.HolidayGroup;
            }

            return MarketEntity.CreateNew()
                .AsEditable()
                .SetOpenTime(openTime)
                .SetCloseTime(closeTime)
                .SetWorkingDays(workingDays)
                .SetHolidayGroup(holidayGroup);
        }

        private IList<CurrencyHistoryEntity> GetCurrencyHistoryEntitiesFromDate(CurrencyEntity currency, DateTime beginDate)
        {
            return _dataManager.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters
            {
                CurrencyId = currency.Id,
                DateGreaterThanOrEqualTo = beginDate,
                HistorySourceType = HistorySource.DOWNLOAD
            }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC);
        }

        /// <summary>
        /// Walks the stored records in date order with a download cursor. A record is removed if it
        /// is too old or falls outside trading time. Before each kept record, every missing
        /// scheduled time is downloaded. A record at the cursor time is re-downloaded when a better
        /// or unknown task produced it. After the last record, missing values are downloaded up to
        /// now. Any exception ends the walk, but the records gathered so far are still returned and
        /// saved.
        /// </summary>
        private (List<IEditableHistoryEntity<T>> newRecords, List<IHistoryEntity> removedRecords)
            ProcessTask<T>(DownloaderTaskProcessingData<T> data) where T : Entity, IHistoryEntity
        {
            var downloadType = GetInitialDownloadType(data.Task);
            // The cursor starts at the begin date plus the market's opening time of day, e.g. 1
            // Jan 2020 and 09:00 give 1 Jan 2020 09:00.
            var dateOfDownload = data.DownloadBeginDate + data.Market.OpenTime.TimeOfDay;
            var newRecords = new List<IEditableHistoryEntity<T>>();
            var removedRecords = new List<IHistoryEntity>();
            try
            {
                foreach (var record in data.History)
                {
                    // A Stop ends the walk; the final fill below downloads nothing either, because
                    // its loop checks the same flag.
                    if (!IsCurrentWorker)
                    {
                        // task is canceled
                        break;
                    }
                    if (IsRecordTooOld(record.Date, data.Market.OpenTime, data.Market.CloseTime) 
                        || !IsValidTime(record.Date, data.Market, data.Holidays))
                    {
                        removedRecords.Add(record);
                        continue;
                    }
                    // Leaves the cursor at the first scheduled time not earlier than this record;
                    // equality below means the record sits exactly on the schedule.
                    DownloadValuesUpToDateIntoContainer(ref dateOfDownload, ref downloadType, newRecords, record.Date, data);
                    if (record.Date == dateOfDownload)
                    {
                        if (IsOverwriteNeeded(record.SourceId, data.Task, data.OtherTasks))
                        {
                            // The old record is replaced only if the download succeeds; a skipped
                            // value (null) keeps it.
                            var newRecord = DownloadValue(dateOfDownload, downloadType, new DownloaderTaskConfig(data.Task, a => { }), data);
                            if (newRecord != null)
                            {
                                removedRecords.Add(record);
                                newRecords.Add(newRecord);
                            }
                        }
                        // The cursor moves past the matched record, and for daily tasks the
                        // download type alternates between open and close.
                        dateOfDownload = GetNextTime(dateOfDownload, data.Market.OpenTime, data.Market.CloseTime, data.Task.Resolution);
                        downloadType = GetNextDownloadType(data.Task, downloadType);
                    }
                    else
                    {
                        // this situation can happen when history gap is present in time between this record and the next
                    }
                }
                // Downloads every remaining scheduled time after the last stored record up to the
                // current time.
                DownloadValuesUpToDateIntoContainer(ref dateOfDownload, ref downloadType, newRecords, DateTime.Now, data);
            }
            catch 
            {
            }
            return (newRecords, removedRecords);
        }

        /// <summary>
        /// Advances the cursor and download type through the ref parameters, so the caller
        /// continues where this stopped. Only valid trading times are downloaded; exact-time steps
        /// older than 5 days are skipped without a download.
        /// </summary>
        private void DownloadValuesUpToDateIntoContainer<T>(ref DateTime date, ref DownloadType downloadType,
            List<IEditableHistoryEntity<T>> newRecordsContainer, DateTime upToDate, DownloaderTaskProcessingData<T> data) 
            where T : Entity, IHistoryEntity
        {
            var taskConfig = new DownloaderTaskConfig(data.Task);
            while (IsCurrentWorker && date < upToDate)
            {
                if (data.Task.Resolution == DownloadResolution.EXACT_TIME && (DateTime.Now - date).TotalDays > 5)
                {
                    // intraday values older than 5 days are skipped
                    date = GetNextTime(date, data.Market.OpenTime, data.Market.CloseTime, data.Task.Resolution);
                    continue;
                }
                if (IsValidTime(date, data.Market, data.Holidays))
                {
                    var newRecord = DownloadValue(date, downloadType, taskConfig, data);
                    if (newRecord != null) newRecordsContainer.Add(newRecord);
                }
                date = GetNextTime(date, data.Market.OpenTime, data.Market.CloseTime, data.Task.Resolution);
                downloadType = GetNextDownloadType(data.Task, downloadType);
            }
        }

        /// <summary>
        /// A ValueNotAvailableException with Continue set skips only this time by returning null.
        /// Any other failure is logged and rethrown, which ends ProcessTask's walk. The task id
        /// stored as source id is what IsOverwriteNeeded compares later.
        /// </summary>
        private IEditableHistoryEntity<T> DownloadValue<T>(
            DateTime neededTime,
            DownloadType downloadType,
            IConfig taskConfig,
            DownloaderTaskProcessingData<T> data) where T : Entity, IHistoryEntity
        {
            decimal price;
            try
            {
                price = data.Downloader.DownloadValue(neededTime, downloadType, taskConfig);
            }
            catch (ValueNotAvailableException e)
            {
                _logger.Error($"Can not download value for date and time {neededTime} using task {data.Task.Id} ({data.Task.Name})", e);
                if (e.Continue) return null;
                throw;
            }
            catch (Exception e)
            {
                _logger.Error($"Can not download value using task {data.Task.Id} ({data.Task.Name})", e);
                throw;
            }
            return data.CreateHistoryRecord().SetDate(neededTime).SetValue(price)
                .SetSourceType(HistorySource.DOWNLOAD).SetSourceId(data.Task.Id);
        }

        /// <summary>
        /// Sends one notification that holds the added records, the removed records and the master
        /// entity as modified, merged into any arguments the caller already filled.
        /// </summary>
        private void NotifyAboutEntityHistoryChange<MasterEntity, History>(
            MasterEntity entity, IEnumerable<History> newRecords, IEnumerable<History> removedRecords, DataChangedEventArgs dataChangedArgs = null)
                where MasterEntity : Entity where History : Entity
        {
            dataChangedArgs ??= new DataChangedEventArgs();
            dataChangedArgs.AddChangedEntities(newRecords, DataChangeType.ADDITION);
            dataChangedArgs.AddChangedEntities(removedRecords, DataChangeType.REMOVAL);
            dataChangedArgs.AddChangedEntity(entity, DataChangeType.MODIFICATION);
            EntityUtils.NotifyDataChange(this, dataChangedArgs);
        }

        /// <summary>
        /// Records made by this same task are never replaced. A record from another task is
        /// replaced when that task is not among the entity's tasks or has a lower priority. For
        /// example, a daily task with Priority 5 scores 1005 and an exact-time task with Priority
        /// 50 scores 50, so the exact-time task does not overwrite the daily value.
        /// </summary>
        private static bool IsOverwriteNeeded(long sourceTaskId, DownloaderTaskEntity task, IEnumerable<DownloaderTaskEntity> otherTasks)
        {
            if (sourceTaskId != task.Id)
            {
                var sourceTask = otherTasks.FirstOrDefault(x => x?.Id == sourceTaskId);
                return sourceTask == null || GetTaskPriority(sourceTask) < GetTaskPriority(task);
            }
            return false;
        }

        /// <summary>
        /// Records exactly at opening or closing time are kept at any age. Other records are
        /// dropped after 5 days, or after 1 day unless on a full hour. For example, with open 09:00
        /// and close 17:30, a record from 2 days ago at 14:05 is dropped, while one at 14:00 stays
        /// until it is 5 days old, matching the 60-minute steps GetNextTime uses for older times.
        /// </summary>
        private static bool IsRecordTooOld(DateTime recordDate, DateTime openTime, DateTime closeTime)
        {
            // daily interval is special case
            return recordDate.TimeOfDay != openTime.TimeOfDay && recordDate.TimeOfDay != closeTime.TimeOfDay
                && ((DateTime.Now - recordDate).TotalDays > 5
                || ((DateTime.Now - recordDate).TotalDays > 1 && recordDate.Minute != 0));
        }

        /// <summary>
        /// Valid means inside the session bounds (inclusive) and on a session whose opening day,
        /// converted to the market time zone, is a working day and not a holiday. An overnight
        /// session is therefore judged by the day it opens. Holidays are compared by date only.
        /// </summary>
        private static bool IsValidTime(DateTime dateTime, MarketEntity market, IEnumerable<HolidayEntity> holidays)
        {
            var (openTradingDate, closeTradingDate) = CalculateTradingDate(dateTime, market.OpenTime.TimeOfDay, market.CloseTime.TimeOfDay);
            if (openTradingDate > dateTime || closeTradingDate < dateTime) return false;
            var dayOpenMarketTimeZone = TimeZoneInfo.ConvertTime(openTradingDate, market.TimeZone);
            if (!market.WorkingDays.IsSelected(dayOpenMarketTimeZone.DayOfWeek)) return false;
            if (holidays != null && holidays.Any(holiday => holiday.Date.Date == dayOpenMarketTimeZone.Date)) return false;
            return true;
        }

        /// <summary>
        /// Without a holiday group an empty list is returned, so IsValidTime treats no day as a
        /// holiday.
        /// </summary>
        private IList<HolidayEntity> GetHolidayEntitiesForGroup(HolidayGroupEntity holidayGroup)
        {
            if (holidayGroup == null) return new List<HolidayEntity>();
            return _dataManager.GetHolidayList(new HolidayEntity.Filters
            {
                HolidayGroupId = holidayGroup.Id
            }, HolidayEntity.OrderBy.DATE, EntityOrder.ASC);
        }

        /// <summary>
        /// Daily resolution alternates open, then close on the same day, then next day's open: with
        /// open 09:00 and close 17:30, 1 Jan 09:00 becomes 1 Jan 17:30, then 2 Jan 09:00. Any time
        /// that is not the opening time goes to the next day's open.
        /// </summary>
        private static DateTime GetNextTime(DateTime dateTime, DateTime openTime, DateTime closeTime, DownloadResolution downloadResolution)
        {
            if (downloadResolution == DownloadResolution.DAILY)
            {
                if (dateTime.TimeOfDay == openTime.TimeOfDay)
                    return dateTime.Date + closeTime.TimeOfDay;
                return dateTime.AddDays(1).Date + openTime.TimeOfDay;
            }
            var (openTradingDate, closeTradingDate) = CalculateTradingDate(dateTime, openTime.TimeOfDay, closeTime.TimeOfDay);
            // align times to be multiple of minutes
            const int MIN_5_AWAIT_TIME_MIN = 5;
            const int MIN_60_AWAIT_TIME_MIN = 60;
            int nextAwaitTimeMinutes = MIN_5_AWAIT_TIME_MIN;
            // The step is 5 minutes, or 60 when the time is over a day old. For example, a recent
            // 10:07 aligns to 10:10, while an old 10:00 is already aligned and becomes 11:00; an
            // old 17:00 in a 09:00–17:30 session gives 18:00, past the close, so it moves to the
            // next day's 09:00.
            if ((DateTime.Now - dateTime).TotalDays > 1)
                nextAwaitTimeMinutes = MIN_60_AWAIT_TIME_MIN;
            var origDateTime = dateTime;
            dateTime = AlignToMinutesMultiple(dateTime, nextAwaitTimeMinutes);
            if (origDateTime == dateTime)
                dateTime = AlignToMinutesMultiple(dateTime.AddMinutes(nextAwaitTimeMinutes), nextAwaitTimeMinutes);
            // Bounds come from the session of the time before stepping; a time before the open
            // snaps to the open, and a time past the close snaps to the next day's open.
            if (dateTime < openTradingDate)
                dateTime = AlignToMinutesMultiple(openTradingDate, MIN_5_AWAIT_TIME_MIN);
            else if(dateTime > closeTradingDate)
                dateTime = AlignToMinutesMultiple(openTradingDate.AddDays(1), MIN_5_AWAIT_TIME_MIN);
            return dateTime;
        }

        /// <summary>
        /// Daily tasks start with OPEN because the cursor starts at the opening time; other
        /// resolutions always use TIME.
        /// </summary>
        private static DownloadType GetInitialDownloadType(DownloaderTaskEntity task)
        {
            return task.Resolution == DownloadResolution.DAILY ? DownloadType.OPEN : DownloadType.TIME;
        }

        private static DownloadType GetNextDownloadType(DownloaderTaskEntity task, DownloadType actualDownloadType)
        {
            // Close or open
            return task.Resolution == DownloadResolution.DAILY ?
                (actualDownloadType == DownloadType.OPEN ? DownloadType.CLOSE : DownloadType.OPEN) :
                actualDownloadType;
        }

        /// <summary>
        /// Returns the session bounds for the day of dateTime. When open is later than close, the
        /// session spans midnight: with open 22:00 and close 06:00, 2 Jan 03:00 gives 1 Jan 22:00
        /// to 2 Jan 06:00. Both 2 Jan 12:00 and 2 Jan 23:00 give 2 Jan 22:00 to 3 Jan 06:00, so
        /// IsValidTime rejects 12:00 as before the open.
        /// </summary>
        private static (DateTime openTradingDate, DateTime closeTradingDate) CalculateTradingDate(DateTime dateTime, TimeSpan openTime, TimeSpan closeTime)
        {
            var openTradingDate = dateTime.Date + openTime;
            var closeTradingDate = dateTime.Date + closeTime;
            if (openTime > closeTime)
            {
                // trading session spans midnight
                if (dateTime <= closeTradingDate)
                    openTradingDate = openTradingDate.AddDays(-1);
                else
                    closeTradingDate = closeTradingDate.AddDays(1);
            }
            return (openTradingDate, closeTradingDate);
        }

        /// <summary>
        /// Filters only on entity type and id, so it returns this task as well as the others for
        /// the same entity.
        /// </summary>
        private IList<DownloaderTaskEntity> GetDownloaderTasksForEntity(long entityId, EntityType entityType)
        {
            return _dataManager.GetDownloaderTaskList(new DownloaderTaskEntity.Filters
            {
                EntityType = entityType,
                EntityId = entityId
            });
        }

        /// <summary>
        /// Adding 1000 to daily tasks makes them outrank intraday tasks whose Priority is below
        /// 1000.
        /// </summary>
        private static int GetTaskPriority(DownloaderTaskEntity task)
        {
            return task.Priority + (task.Resolution == DownloadResolution.DAILY ? 1000 : 0);
        }

        private DateTime GetBeginDateTime()
        {
            return _dataManager.GetSetting(SettingEntity.DOWNLOAD_BEGIN_DATE)?.GetValue<DateTime>() ?? Utils.DefaultDownloadBeginDate;
        }

        private DownloaderTaskEntity GetNextDownloaderTask()
        {
            IList<DownloaderTaskEntity> downloaderTaskList = Array.Empty<DownloaderTaskEntity>();
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                // Only the single enabled task with the earliest next run is fetched.
                downloaderTaskList = _dataManager.GetDownloaderTaskList(
                    new DownloaderTaskEntity.Filters { Enabled = true }, DownloaderTaskEntity.OrderBy.NEXT_RUN, EntityOrder.ASC, 1);
            });
            // Null tells Run that no enabled task exists.
            return downloaderTaskList.Count > 0 ? downloaderTaskList[0] : null;
        }

        /// <summary>
        /// Returns true after waiting until LastRun + Interval, or until Start or Stop pulses;
        /// returns false when the task is already due. Run always re-fetches after a wait.
        /// </summary>
        private bool WaitUntilNextTask(DownloaderTaskEntity task)
        {
            var nextRun = task.LastRun + task.Interval;                
            if (nextRun > DateTime.Now)
            {
                OnStatusChanged("Idle");
                lock (_lock)
                {
                    var sleepTime = nextRun - DateTime.Now;
                    // Monitor.Wait rejects timeouts of Int32.MaxValue milliseconds or more, so
                    // long waits are capped at one hour, and Run simply waits again afterwards.
                    if (sleepTime.TotalMilliseconds >= Int32.MaxValue )
                    {
                        sleepTime = new TimeSpan(1, 0, 0);
                    }
                    Monitor.Wait(_lock, sleepTime);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rounds only the minute up to the next multiple and keeps the seconds: 10:07:30 with 5
        /// gives 10:10:30, and 10:07 with 60 gives 11:00.
        /// </summary>
        private static DateTime AlignToMinutesMultiple(DateTime dateTime, int multiple)
        {
            var remainder = dateTime.Minute % multiple;
            if (remainder == 0) return dateTime;
            return dateTime.AddMinutes(multiple - remainder);
        }

        /// <summary>
        /// Sets the task's last run to now within the current minute. It does nothing once this
        /// thread is no longer the current worker, and save failures are only logged, so the same
        /// task can be picked again on the next fetch.
        /// </summary>
        private void BumpTaskLastRunTime(DownloaderTaskEntity task)
        {
            if (!IsCurrentWorker) return;
            var lastRunDateTime = DateTime.Now;
            // bump LastRunDateTime to some varying value so all jobs do not run at the same time
            lastRunDateTime = lastRunDateTime.AddSeconds(-lastRunDateTime.Second).AddSeconds(_random.Next(60));
            // Saving starts from the base entity rather than from an editable wrapper that
            // ProcessTask may have made.
            if (task is EditableDownloaderTaskEntity editableTask)
            {
                task = editableTask.BaseEntity;
            }
            try
            {
                Utils.ExecuteInLock(LockType.WRITE, () =>
                {
                    task.AsEditable().SetLastRun(lastRunDateTime).Save(_dataManager);
                    EntityUtils.NotifyDataChange(this, task, DataChangeType.MODIFICATION);
                });
            }
            catch (Exception e)
            {
                _logger.Error("Saving of DownloaderTaskEntity failed.", e);
            }
        }

        /// <summary>
        /// The cast is required because Progress&lt;T&gt; implements Report only explicitly through
        /// IProgress&lt;T&gt;.
        /// </summary>
        private void OnStatusChanged(string status)
        {
            ((IProgress<string>)Status).Report(status);
        }

    }
}
