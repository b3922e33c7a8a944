/*
 * Describes a window that hosts screens: its title, optional sidebar and status strip, resizing,
 * sizes, mode and the underlying WinForms Form. Screens are swapped in through SwitchScreen, whose
 * defaults dispose the previous screen and ask before closing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaldeTia
{
    public interface IFormBase
    {
        #region Properties
        string ScreenTitle { get; set; }
        bool Sidebar { get; set; }
        bool StatusStrip { get; set; }
        bool Resizeble { get; set; }
        FormMode FormMode { get; set; }
        Size Size { get; set; }
        Size MinimumSize { get; set; }
        Form Form { get; }
        IScreen CurrentScreen { get; }
        #endregion

        void SwitchScreen(IScreen screen, bool disposePrevious = true, bool askForClose = true);
        void CloseForm();
        event EventHandler<KeyEventArgs> PreviewKeyUp;
    }
}
