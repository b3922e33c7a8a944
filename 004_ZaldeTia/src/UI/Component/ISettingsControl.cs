/*
 * A settings editor control that loads, validates, reports whether its data changed and saves to a
 * T.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Component
{
    public interface ISettingsControl<T>
    {
        UserControl UserControl { get; }

        Task LoadDataAsync();
        T Save();
        void ValidateData();
        bool IsDataChanged();
    }
}
