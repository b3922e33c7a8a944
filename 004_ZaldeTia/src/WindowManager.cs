using System.Windows.Forms;

namespace ZaldeTia;

// Singleton class that is used to manage system Windows forms
public class WindowManager : ApplicationContext
{
    // ReSharper disable once AutoPropertyCanBeMadeGetOnly.Global
    public static WindowManager Instance { get; } = new ();

    private readonly List<IFormBase> _forms = new ();

    internal IEnumerable<IFormBase> Forms => _forms.AsReadOnly();

    public IFormBase? ActiveForm { get; private set; }

    private WindowManager()
    {
    }

    public IFormBase CreateNewForm()
    {
        // Get current window settings
        var config = IZaldeTiaApp.Instance.Configuration.Data;
        
        // Create new instance of form
        var form = new FormBase(config.WindowBounds, config.WindowMaximized);
        
        // Add new instance to list of forms
        _forms.Add(form);

        // Register handlers
        form.FormClosed += FormClosedEvent;
        form.Activated += FormActivatedEvent;

        // Show the form
        form.Show();
        
        // Return the form
        return form;
    }

    public DialogResult ShowAsDialog(IScreen screen)
    {
        var form = new FormBase
            {
                FormMode = FormMode.DIALOG
            };
        
        // Add new instance to list of forms
        _forms.Add(form);

        // Dialogs get no FormClosed handler, so closing one never saves the layout or exits the
        // application.
        form.Activated += FormActivatedEvent;

        form.SwitchScreen(screen, true, true);

        // ShowDialog blocks until the dialog closes and is owned by the active window, or by none
        // if no window has been activated yet.
        var owner = ActiveForm;
        var result = form.ShowDialog(owner?.Form);
        
        _forms.Remove(form);
        form.Activated -= FormActivatedEvent;
        if (ReferenceEquals(ActiveForm, form))
            ActiveForm = owner;
        form.Dispose();

        return result;
    }

    private async void FormClosedEvent(object? sender, FormClosedEventArgs e)
    {
        // Remove form from list
        if (sender is not IFormBase form)
            return;
        
        _forms.Remove(form);

        var winForm = form.Form;
        // Handlers are detached so the closed form does not stay referenced by this manager.
        winForm.FormClosed -= FormClosedEvent;
        winForm.Activated -= FormActivatedEvent;

        // Exit thread if list is empty
        if (_forms.Count == 0)
        {
            // A maximized or minimized window reports RestoreBounds, so the saved bounds are
            // always the normal, unmaximized size.
            var config = IZaldeTiaApp.Instance.Configuration.Data;
            // Remember window settings
            config.WindowBounds = winForm.WindowState == FormWindowState.Normal
                ? winForm.DesktopBounds
                : winForm.RestoreBounds;
            config.WindowMaximized = winForm.WindowState == FormWindowState.Maximized;
            
            // Settings are saved before the application is disposed, because disposing may release
            // the configuration.
            IZaldeTiaApp.Instance.Configuration.SaveConfig();
            
            await IZaldeTiaApp.Instance.DisposeAsync();
            // ExitThread comes last so the message loop ends only after saving and disposal have
            // finished.
            ExitThread();
        }
    }

    private void FormActivatedEvent(object? sender, EventArgs e)
    {
        if (sender is not IFormBase form)
            return;

        ActiveForm = form;
    }

}
