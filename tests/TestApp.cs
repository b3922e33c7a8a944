using Newtonsoft.Json.Linq;
using ZaldeTia;
using ZaldeTia.API;

namespace Tests
{
    /// <summary>
    /// The program's own start-up for the tests: IZaldeTiaApp with config.json and the plug-ins from
    /// lib/ beside the tests, the SQLite plug-in pointed at one new database file and its first user
    /// logged in. Entities keep one instance per id for the whole process, so every test works on
    /// this one database.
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
    }
}
