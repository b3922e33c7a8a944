/*
 * Defines the application-wide singleton and its implementation: a static Instance set once, a
 * shared reader-writer lock, the configuration, logger, logged user, active data manager and a
 * data-change event. Start-up runs InitializeApp, which opens the log, loads the configuration and
 * loads plugins of every type, then InitializeDataManager once a database plugin is selected.
 * DisposeAsync stops the downloader, waits for it, then closes the data manager and the logger.
 * Components publish changes through OnDataChanged and receive them through DataChanged.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI;
using ZaldeTia.UI.Dialog;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZaldeTia
{
    public interface IZaldeTiaApp
    {
        private static IZaldeTiaApp? _instance = null;

        /// <summary>
        /// Throws until InitializeApp has run, so access before start-up fails at once instead of
        /// yielding null.
        /// </summary>
        public static IZaldeTiaApp Instance => _instance ?? throw new InvalidOperationException("Application was not initialized.");

        IDataManager DataManager { get; }

        public static ReaderWriterLockSlim Lock { get; } = new ReaderWriterLockSlim();

        LocalConfig Configuration { get; }

        ILogger Logger { get; }

        UserEntity? LoggedUser { get; set; }

        public static void InitializeApp(IZaldeTiaApp app)
        {
            if (_instance != null)
            {
                throw new InvalidOperationException("Application is already initialized");
            }

            // The instance is stored before Initialize runs, so code called during initialization
            // can reach Instance; if Initialize throws, the instance stays set and a second
            // InitializeApp is rejected.
            _instance = app;
            _instance.Initialize();
        }

        event EventHandler<DataChangedEventArgs> DataChanged;

        void Initialize();

        void InitializeDataManager();

        void DestroyDataManager();

        Task DisposeAsync();

        bool IsDisposed { get; }

        void OnDataChanged(object sender, DataChangedEventArgs eventArgs);
    }

    internal class ZaldeTiaApp : IZaldeTiaApp
    {
        private IDataManager? _dataManager = null;

        public LocalConfig Configuration { get; private set; } = new();

        public ILogger Logger { get; private set; } = new DummyLogger();

        public UserEntity? LoggedUser { get; set; } = null;

        public IDataManager DataManager => _dataManager ?? throw new InvalidOperationException("Data manager is not initialized yet");
        
        public bool IsDisposed { get; private set; } = false;
        
        private EventHandler<DataChangedEventArgs>? _dataChangedEvent;

        public event EventHandler<DataChangedEventArgs> DataChanged
        {
            add
            {
                // A delegate already subscribed is not added again, so one handler is invoked at
                // most once per raised event.
                if (_dataChangedEvent == null || !_dataChangedEvent.GetInvocationList().Contains(value))
                {
                    _dataChangedEvent += value;
                }
            }

            remove
            {
                _dataChangedEvent -= value;
            }
        }

        public void Initialize()
        {
            try
            {
                // If the file cannot be opened, the DummyLogger stays in place, so Logger calls
                // keep working but write nothing.
                Logger = new FileLogger(Path.Combine(AppContext.BaseDirectory, "application.log"), LogLevel.ERROR);
            }
            catch (IOException)
            {
                ScreenUtils.ShowErrorMessageBox("Failed to open log file. Logging will not be available");
            }

            try
            {
                // A configuration failure is fatal: the user is told and the exception propagates
                // out of InitializeApp.
                Configuration.Load();
            }
            catch (Exception e)
            {
                ScreenUtils.ShowErrorMessageBox("Loading of configuration failed: " + e.Message + "\nApplication will be closed.");
                throw;
            }

            foreach (PluginType pluginType in PluginType.Values)
            {
                PluginManager.Instance.LoadPlugins(pluginType);
            }
        }

        public void InitializeDataManager()
        {
            // Repeated calls keep the current manager; switching databases needs
            // DestroyDataManager first.
            if (_dataManager != null)
            {
                return;
            }

            // InitializeDataManager method is called after database
            // is selected in options or on startup so it is safe to cast
            // as plugin with the given id must exist.
            string databasePluginId = Configuration.Data.SelectedDatabase!;
            var databasePlugin = PluginManager.Instance.GetPlugin(PluginType.DATABASE, databasePluginId);
            if (databasePlugin == null)
            {
                throw new PluginNotFoundException("Plugin with id '" + databasePluginId + "' was not found.");
            }

            _dataManager = ((IDatabasePlugin)databasePlugin).GetDataManager(Configuration);
            _dataManager.ParentDataManager = _dataManager;
        }

        public void DestroyDataManager()
        {
            try
            {
                // Disposal errors are swallowed so the reference is still cleared and shutdown
                // continues.
                _dataManager?.Dispose();
            }
            catch { }

            _dataManager = null;
        }

        public async Task DisposeAsync()
        {
            // Set first so code checking IsDisposed during the awaits below already sees the app
            // as closing.
            IsDisposed = true;
            AsyncDataDownloader.Instance.Stop();
            await LoadingDialog.FinishAsync();
            while (AsyncDataDownloader.Instance.IsRunning) Thread.Yield();
            DestroyDataManager();
            Logger.Dispose();
        }

        public void OnDataChanged(object sender, DataChangedEventArgs eventArgs)
        {
            _dataChangedEvent?.Invoke(sender, eventArgs);
        }
    }
}
