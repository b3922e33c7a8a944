using System.Reflection;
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
            SetDefaultFont(new Font("Segoe UI", 9F));

            IZaldeTiaApp.InitializeApp(new ZaldeTiaApp());
            WindowManager.Instance.CreateNewForm().SwitchScreen(new LoginScreen());
            Application.Run(WindowManager.Instance);
        }

        /// <summary>
        /// The designers are laid out for the Segoe UI 9 pt default font of current WinForms. Mono's
        /// default is 8.25 pt, which scales the buttons below the height Mono draws their text in, and
        /// net48 has no Application.SetDefaultFont, so Mono's theme gets the font.
        /// </summary>
        private static void SetDefaultFont(Font font)
        {
            var assembly = typeof(Control).Assembly;
            object? theme = assembly.GetType("System.Windows.Forms.ThemeEngine")?.GetProperty("Current", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
            assembly.GetType("System.Windows.Forms.Theme")?.GetField("default_font", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(theme, font);
        }
    }
}
