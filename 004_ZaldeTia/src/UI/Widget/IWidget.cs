/*
 * A widget: a user control with a type and a JSON configuration, which loads its data
 * asynchronously.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Widget
{
    public interface IWidget
    {
        #region Properties
        UserControl UserControl { get; }
        WidgetType Type { get; }
        string ConfigJson { get; }
        #endregion

        Task LoadDataAsync();
    }
}
