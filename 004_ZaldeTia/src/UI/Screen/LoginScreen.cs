/*
 * Logs the user into the database behind the app. LoadDataAsync prefills the saved credentials and
 * hides the status strip; a click on Login or Enter in a text box runs LoginAsync. It initializes
 * the data manager, logs in under a loading dialog and, on success, saves credentials, starts the
 * background downloader and switches to the dashboard. On failure it shows an error, brings back
 * the Settings button and destroys the data manager, so the next attempt initializes it again.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZaldeTia.API;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.UI.Screen;

[ToolboxItem(false)]
public partial class LoginScreen : UserControl, IScreen
{
    public LoginScreen()
    {
        InitializeComponent();
    }
    
    public UserControl UserControl => this;
    public IFormBase? BaseForm { get; set; } = null!;

    public Task LoadDataAsync()
    {
        // The status strip stays hidden until a login succeeds.
        BaseForm!.StatusStrip = false;

        var config = IZaldeTiaApp.Instance.Configuration.Data;
        checkBoxCredentials.Checked = config.RememberCredentials;
        if (config.RememberCredentials)
        {
            // SavedCredentials is read as non-null whenever RememberCredentials is true;
            // SaveCredentials writes both together.
            var (username, password) = Utils.DecodeCredentials(config.SavedCredentials!);
            textBoxUsername.Text = username;
            textBoxPassword.Text = password;
        }

        return Task.CompletedTask;
    }

    private async Task LoginAsync()
    {
        var app = IZaldeTiaApp.Instance;

        // InitializeDataManager has already shown the error, and Settings is still visible at this
        // point.
        if (!InitializeDataManager()) return;

        buttonSettings.Visible = false;

        // The exception is captured inside the lambda that ShowLoading runs and handled only after
        // the await.
        Exception? exception = null;
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                app.LoggedUser = app.DataManager!.LoginUser(textBoxUsername.Text, textBoxPassword.Text);
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Logging in");

        if (exception != null)
        {
            // Wrong credentials get a plain message; any other error is reported as a database
            // settings problem with its message.
            if (exception is IncorrectCredentialsException)
                ScreenUtils.ShowErrorMessageBox("Wrong username or password!");
            else
                ScreenUtils.ShowErrorMessageBox("Check your database settings.\nError: " + exception.Message);
            buttonSettings.Visible = true;
            app.DestroyDataManager();
            return;
        }

        // Credentials are stored only after a successful login.
        SaveCredentials();
        AsyncDataDownloader.Instance.Start();
        BaseForm!.Sidebar = true;
        BaseForm!.StatusStrip = true;
        BaseForm!.SwitchScreen(new DashboardScreen(), true, true);
    }

    private bool InitializeDataManager()
    {
        var app = IZaldeTiaApp.Instance;

        try
        {
            app.InitializeDataManager();
        }
        catch (PluginNotFoundException)
        {
            ScreenUtils.ShowErrorMessageBox("The selected plugin for communication with the database was not found.");
            return false;
        }
        catch (Exception e)
        {
            ScreenUtils.ShowErrorMessageBox("An error occurred while initializing the database connection: " +
                                            e.Message);
            return false;
        }

        return true;
    }

    private void SaveCredentials()
    {
        var config = IZaldeTiaApp.Instance.Configuration;
        var configData = config.Data;
        configData.RememberCredentials = checkBoxCredentials.Checked;
        // Unchecking the box clears any stored credentials to null.
        configData.SavedCredentials = configData.RememberCredentials
            ? Utils.EncodeCredentials(textBoxUsername.Text, textBoxPassword.Text)
            : null;
        config.SaveConfig();
    }

    private async void buttonLogin_Click(object sender, EventArgs e)
    {
        await LoginAsync();
    }

    private void buttonSettings_Click(object sender, EventArgs e)
    {
        var settings = new DatabaseSettingsDialog();
        WindowManager.Instance.ShowAsDialog(settings);
    }

    private async void textBox_KeyUp(object sender, KeyEventArgs e)
    {
        // Enter in either text box starts the same login as the button.
        if (e.KeyCode == Keys.Enter) await LoginAsync();
    }
}
