/*
 * Settings screen for a plugin: a WinForms UserControl together with save, validate and
 * change-check operations.
 */
namespace ZaldeTia.API
{
    public interface IPluginSettingsControl
    {
        System.Windows.Forms.UserControl UserControl { get; }

        void Save();
        void ValidateData();
        bool IsDataChanged();
    }
}
