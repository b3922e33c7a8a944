namespace ZaldeTia;

/// <summary>
/// The window behind IFormBase: hosts one screen at a time, the sidebar and the downloader's
/// status strip.
/// </summary>
public class FormBase : Form, IFormBase
{
    private FormMode _formMode = FormMode.BASIC;
    private string _screenTitle = "";
    private bool _sidebar = false;
    private bool _statusStrip = false;
    /// <summary>
    /// Set once the current screen agreed to close, so the closing is not asked twice.
    /// </summary>
    private bool _closeConfirmed = false;
    /// <summary>
    /// The downloader's last status, so a window opened later shows it at once.
    /// </summary>
    private static string s_lastStatus = "";

    public Form Form => this;

    public IScreen? CurrentScreen { get; private set; }

    public event EventHandler<KeyEventArgs>? PreviewKeyUp;

    public string ScreenTitle
    {
        get => _screenTitle;
        set
        {
            _screenTitle = value;
            Text = value.Length == 0 ? "ZaldeTia" : $"ZaldeTia - {value}";
        }
    }

    /// <summary>
    /// Visible reads false until the window is shown, so the flag is returned from the
    /// visibility that was set.
    /// </summary>
    public bool Sidebar
    {
        get => _sidebar;
        set => sidebar.Visible = _sidebar = value;
    }

    public bool StatusStrip
    {
        get => _statusStrip;
        set => statusStrip.Visible = _statusStrip = value;
    }

    public bool Resizeble
    {
        get => FormBorderStyle == FormBorderStyle.Sizable;
        set => FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
    }

    /// <summary>
    /// A dialog is fixed in size, has no minimize or maximize box and no taskbar button.
    /// </summary>
    public FormMode FormMode
    {
        get => _formMode;
        set
        {
            _formMode = value;
            bool basic = value == FormMode.BASIC;
            Resizeble = basic;
            MinimizeBox = basic;
            MaximizeBox = basic;
            ShowInTaskbar = basic;
        }
    }

    /// <summary>
    /// A dialog or helper window: no sidebar, no status strip, centred on its owner.
    /// </summary>
    public FormBase()
    {
        InitializeComponent();
        sidebar.BaseForm = this;
        StatusStrip = false;
        StartPosition = FormStartPosition.CenterParent;
        ScreenTitle = "";
        AsyncDataDownloader.Instance.Status.ProgressChanged += Downloader_StatusChanged;
    }

    /// <summary>
    /// A main window at the remembered bounds; empty bounds (first run) keep the default size,
    /// centred on the screen.
    /// </summary>
    public FormBase(Rectangle bounds, bool maximized) : this()
    {
        StatusStrip = true;
        if (bounds.IsEmpty)
            StartPosition = FormStartPosition.CenterScreen;
        else
        {
            StartPosition = FormStartPosition.Manual;
            DesktopBounds = bounds;
        }
        if (maximized)
            WindowState = FormWindowState.Maximized;
    }

    /// <summary>
    /// A null screen leaves the window empty. The switch is cancelled when the current closeable
    /// screen refuses to close.
    /// </summary>
    public async void SwitchScreen(IScreen? screen, bool disposePrevious = true, bool askForClose = true)
    {
        var previous = CurrentScreen;
        if (askForClose && previous is ICloseableScreen closeable && !await closeable.PrepareCloseAsync())
            return;

        if (previous != null)
        {
            panelScreen.Controls.Remove(previous.UserControl);
            if (disposePrevious)
                previous.Dispose();
        }

        CurrentScreen = screen;
        ScreenTitle = "";
        if (screen == null)
            return;

        screen.BaseForm = this;
        var control = screen.UserControl;
        control.Dock = DockStyle.Fill;
        // A dialog takes the size of its screen; the screen may still set another one while loading.
        if (FormMode == FormMode.DIALOG)
            ClientSize = control.Size;
        panelScreen.Controls.Add(control);
        await screen.LoadDataAsync();
    }

    /// <summary>
    /// Called by screens that have already prepared for closing themselves.
    /// </summary>
    public void CloseForm()
    {
        _closeConfirmed = true;
        Close();
    }

    protected override async void OnFormClosing(FormClosingEventArgs e)
    {
        base.OnFormClosing(e);
        if (_closeConfirmed || e.Cancel || CurrentScreen is not ICloseableScreen screen)
            return;

        var prepareClose = screen.PrepareCloseAsync();
        if (prepareClose.IsCompleted)
        {
            e.Cancel = !prepareClose.Result;
            return;
        }
        // The answer comes later (e.g. after saving), so this closing is cancelled and repeated.
        e.Cancel = true;
        if (await prepareClose)
            CloseForm();
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        PreviewKeyUp?.Invoke(this, e);
        base.OnKeyUp(e);
    }

    private void Downloader_StatusChanged(object? sender, string status)
    {
        s_lastStatus = status;
        if (IsDisposed)
            return;
        if (InvokeRequired)
            BeginInvoke(new Action(() => toolStripStatusLabel.Text = status));
        else
            toolStripStatusLabel.Text = status;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            AsyncDataDownloader.Instance.Status.ProgressChanged -= Downloader_StatusChanged;
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        panelScreen = new Panel();
        sidebar = new UI.Sidebar();
        statusStrip = new System.Windows.Forms.StatusStrip();
        toolStripStatusLabel = new ToolStripStatusLabel();
        statusStrip.SuspendLayout();
        SuspendLayout();
        // 
        // panelScreen
        // 
        panelScreen.Dock = DockStyle.Fill;
        panelScreen.Name = "panelScreen";
        panelScreen.TabIndex = 0;
        // 
        // sidebar
        // 
        sidebar.Dock = DockStyle.Left;
        sidebar.Name = "sidebar";
        sidebar.Size = new Size(180, 433);
        sidebar.TabIndex = 1;
        sidebar.Visible = false;
        // 
        // statusStrip
        // 
        statusStrip.Items.Add(toolStripStatusLabel);
        statusStrip.Name = "statusStrip";
        statusStrip.TabIndex = 2;
        // 
        // toolStripStatusLabel
        // 
        toolStripStatusLabel.Name = "toolStripStatusLabel";
        toolStripStatusLabel.Text = s_lastStatus;
        // 
        // FormBase
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1000, 650);
        Controls.Add(panelScreen);
        Controls.Add(sidebar);
        Controls.Add(statusStrip);
        KeyPreview = true;
        Name = "FormBase";
        statusStrip.ResumeLayout(false);
        statusStrip.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    private Panel panelScreen = null!;
    private UI.Sidebar sidebar = null!;
    private System.Windows.Forms.StatusStrip statusStrip = null!;
    private ToolStripStatusLabel toolStripStatusLabel = null!;
}
