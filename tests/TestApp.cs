using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using ZaldeTia;
using Xunit;
using ZaldeTia.API;
using ZaldeTia.UI.Dialog;

namespace Tests
{
    /// <summary>
    /// The program's own start-up for the tests: IZaldeTiaApp with config.json and the plug-ins from
    /// lib/ beside the tests, the SQLite plug-in pointed at one new database file and its first user
    /// logged in. Entities keep one instance per id for the whole process, so every test works on
    /// this one database. Screens run on one UI thread with a message loop for the whole run (Mono's
    /// X11 driver doesn't take several).
    /// </summary>
    internal static class TestApp
    {
        public static readonly string DBPath = Path.Combine(Path.GetTempPath(), $"zaldetia-{Guid.NewGuid():N}.sqlite");

        public static IZaldeTiaApp App { get; }

        public static IDataManager DataManager => App.DataManager;

        static TestApp()
        {
            File.Delete(Path.Combine(AppContext.BaseDirectory, "config.json"));
            IZaldeTiaApp.InitializeApp(new ZaldeTiaApp());
            App = IZaldeTiaApp.Instance;
            IPlugin sqlite = PluginManager.Instance.GetPlugin(PluginType.DATABASE, "sqlite")!;
            App.Configuration.SavePluginConfig(sqlite, new JObject { ["DBPath"] = DBPath });
            App.InitializeDataManager();
            App.LoggedUser = App.DataManager.LoginUser("admin", "admin");
        }

        private static readonly Control s_ui = StartUi();

        private static Control StartUi()
        {
            Control? invoker = null;
            using var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                invoker = new Control();
                _ = invoker.Handle;
                // The loading dialog's window lives on the thread that first touches the class.
                RuntimeHelpers.RunClassConstructor(typeof(LoadingDialog).TypeHandle);
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return invoker!;
        }

        /// <summary>Runs the body on the UI thread and waits for it.</summary>
        public static void OnUi(Func<Task> body)
        {
            var done = new TaskCompletionSource<bool>();
            s_ui.BeginInvoke(new Action(async () =>
            {
                try { await body(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            }));
            done.Task.GetAwaiter().GetResult();
        }

        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        /// <summary>A name no other test uses.</summary>
        public static string Unique(string name) => $"{name}{Guid.NewGuid():N}".Substring(0, 12);

        /// <summary>A private field of a screen, e.g. one of its controls.</summary>
        public static T F<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(o)!;
    }
}
