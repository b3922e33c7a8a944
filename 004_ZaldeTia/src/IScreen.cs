/*
 * A disposable screen: a WinForms user control attached to a base form, with asynchronous data
 * loading.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia
{
    public interface IScreen : IDisposable
    {
        #region Properties
        IFormBase BaseForm { get; set; }
        UserControl UserControl { get; }
        #endregion

        Task LoadDataAsync();
    }
}
