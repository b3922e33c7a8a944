using ZaldeTia.UI.Screen;

namespace ZaldeTia
{
    internal static class Program
    {
        /// <summary>
        /// Initializes the application (log, config.json, plug-ins), opens the first window on the
        /// login screen and runs until WindowManager ends the message loop after the last window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            IZaldeTiaApp.InitializeApp(new ZaldeTiaApp());
            WindowManager.Instance.CreateNewForm().SwitchScreen(new LoginScreen());
            Application.Run(WindowManager.Instance);
        }
    }
}
