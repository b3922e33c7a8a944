namespace ZaldeTia.UI.Screen;

partial class SettingsScreen {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
        if (disposing) {
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            _dataUpdateQueue.Dispose();
            AsyncDataDownloader.Instance.Start();
            if (components != null) {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent() {
        this.tableLayoutPanelGlobal = new System.Windows.Forms.TableLayoutPanel();
        this.labelReferenceCurrency = new System.Windows.Forms.Label();
        this.comboBoxReferenceCurrency = new System.Windows.Forms.ComboBox();
        this.buttonOpenDownloaderSettings = new System.Windows.Forms.Button();
        this.labelDownloaderSettings = new System.Windows.Forms.Label();
        this.labelDownloadBegin = new System.Windows.Forms.Label();
        this.dateTimePickerDownloadBegin = new System.Windows.Forms.DateTimePicker();
        this.panelButtons = new System.Windows.Forms.Panel();
        this.buttonSave = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.groupBoxGlobalSettings = new System.Windows.Forms.GroupBox();
        this.groupBoxCredentials = new System.Windows.Forms.GroupBox();
        this.tableLayoutPanelCredentials = new System.Windows.Forms.TableLayoutPanel();
        this.labelCredentialsOldPassword = new System.Windows.Forms.Label();
        this.labelCredentialsNewLogin = new System.Windows.Forms.Label();
        this.labelCredentialsNewPassword = new System.Windows.Forms.Label();
        this.labelCredentialsNewPasswordAgain = new System.Windows.Forms.Label();
        this.textBoxCredentialsOldPassword = new System.Windows.Forms.TextBox();
        this.textBoxCredentialsNewLogin = new System.Windows.Forms.TextBox();
        this.textBoxCredentialsNewPassword = new System.Windows.Forms.TextBox();
        this.textBoxCredentialsNewPasswordAgain = new System.Windows.Forms.TextBox();
        this.groupBoxCurrencyDefault = new System.Windows.Forms.GroupBox();
        this.tableLayoutPanelCurrency = new System.Windows.Forms.TableLayoutPanel();
        this.checkedListBoxCurrencyWorkingDays = new System.Windows.Forms.CheckedListBox();
        this.dateTimePickerCurrencyCloseTime = new System.Windows.Forms.DateTimePicker();
        this.dateTimePickerCurrencyOpenTime = new System.Windows.Forms.DateTimePicker();
        this.labelCurrencyOpenTime = new System.Windows.Forms.Label();
        this.labelCurrencyCloseTime = new System.Windows.Forms.Label();
        this.labelCurrencyWorkingDays = new System.Windows.Forms.Label();
        this.labelCurrencyHolidays = new System.Windows.Forms.Label();
        this.comboBoxCurrencyHolidays = new System.Windows.Forms.ComboBox();
        this.panelSettingsWrapper = new System.Windows.Forms.Panel();
        this.groupBoxDownloader = new System.Windows.Forms.GroupBox();
        this.tableLayoutPanelDownloader = new System.Windows.Forms.TableLayoutPanel();
        this.labelIntradayInterval = new System.Windows.Forms.Label();
        this.labelDailyInterval = new System.Windows.Forms.Label();
        this.maskedTextBoxIntradayInterval = new System.Windows.Forms.MaskedTextBox();
        this.maskedTextBoxDailyInterval = new System.Windows.Forms.MaskedTextBox();
        this.tableLayoutPanelGlobal.SuspendLayout();
        this.panelButtons.SuspendLayout();
        this.groupBoxGlobalSettings.SuspendLayout();
        this.groupBoxCredentials.SuspendLayout();
        this.tableLayoutPanelCredentials.SuspendLayout();
        this.groupBoxCurrencyDefault.SuspendLayout();
        this.tableLayoutPanelCurrency.SuspendLayout();
        this.panelSettingsWrapper.SuspendLayout();
        this.groupBoxDownloader.SuspendLayout();
        this.tableLayoutPanelDownloader.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelGlobal
        // 
        this.tableLayoutPanelGlobal.AutoSize = true;
        this.tableLayoutPanelGlobal.ColumnCount = 3;
        this.tableLayoutPanelGlobal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGlobal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelGlobal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelGlobal.Controls.Add(this.labelReferenceCurrency, 0, 0);
        this.tableLayoutPanelGlobal.Controls.Add(this.comboBoxReferenceCurrency, 1, 0);
        this.tableLayoutPanelGlobal.Dock = System.Windows.Forms.DockStyle.Top;
        this.tableLayoutPanelGlobal.Location = new System.Drawing.Point(3, 19);
        this.tableLayoutPanelGlobal.Name = "tableLayoutPanelGlobal";
        this.tableLayoutPanelGlobal.RowCount = 1;
        this.tableLayoutPanelGlobal.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelGlobal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelGlobal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelGlobal.Size = new System.Drawing.Size(681, 29);
        this.tableLayoutPanelGlobal.TabIndex = 0;
        // 
        // labelReferenceCurrency
        // 
        this.labelReferenceCurrency.AutoSize = true;
        this.labelReferenceCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelReferenceCurrency.Location = new System.Drawing.Point(3, 0);
        this.labelReferenceCurrency.Name = "labelReferenceCurrency";
        this.labelReferenceCurrency.Size = new System.Drawing.Size(111, 29);
        this.labelReferenceCurrency.TabIndex = 0;
        this.labelReferenceCurrency.Text = "Reference currency:";
        this.labelReferenceCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // comboBoxReferenceCurrency
        // 
        this.comboBoxReferenceCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
        this.comboBoxReferenceCurrency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxReferenceCurrency.FormattingEnabled = true;
        this.comboBoxReferenceCurrency.Location = new System.Drawing.Point(120, 3);
        this.comboBoxReferenceCurrency.Name = "comboBoxReferenceCurrency";
        this.comboBoxReferenceCurrency.Size = new System.Drawing.Size(200, 23);
        this.comboBoxReferenceCurrency.TabIndex = 1;
        // 
        // buttonOpenDownloaderSettings
        // 
        this.buttonOpenDownloaderSettings.AutoSize = true;
        this.buttonOpenDownloaderSettings.Location = new System.Drawing.Point(165, 32);
        this.buttonOpenDownloaderSettings.Name = "buttonOpenDownloaderSettings";
        this.buttonOpenDownloaderSettings.Size = new System.Drawing.Size(163, 25);
        this.buttonOpenDownloaderSettings.TabIndex = 2;
        this.buttonOpenDownloaderSettings.Text = "Open plugin global settings";
        this.buttonOpenDownloaderSettings.UseVisualStyleBackColor = true;
        this.buttonOpenDownloaderSettings.Click += new System.EventHandler(this.buttonOpenDownloaderSettings_Click);
        // 
        // labelDownloaderSettings
        // 
        this.labelDownloaderSettings.AutoSize = true;
        this.labelDownloaderSettings.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelDownloaderSettings.Location = new System.Drawing.Point(3, 29);
        this.labelDownloaderSettings.Name = "labelDownloaderSettings";
        this.labelDownloaderSettings.Size = new System.Drawing.Size(156, 31);
        this.labelDownloaderSettings.TabIndex = 3;
        this.labelDownloaderSettings.Text = "Downloader plugins:";
        this.labelDownloaderSettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelDownloadBegin
        // 
        this.labelDownloadBegin.AutoSize = true;
        this.labelDownloadBegin.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelDownloadBegin.Location = new System.Drawing.Point(3, 0);
        this.labelDownloadBegin.Name = "labelDownloadBegin";
        this.labelDownloadBegin.Size = new System.Drawing.Size(156, 29);
        this.labelDownloadBegin.TabIndex = 4;
        this.labelDownloadBegin.Text = "Download history only after:";
        this.labelDownloadBegin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // dateTimePickerDownloadBegin
        // 
        this.dateTimePickerDownloadBegin.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dateTimePickerDownloadBegin.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        this.dateTimePickerDownloadBegin.Location = new System.Drawing.Point(165, 3);
        this.dateTimePickerDownloadBegin.Name = "dateTimePickerDownloadBegin";
        this.dateTimePickerDownloadBegin.Size = new System.Drawing.Size(200, 23);
        this.dateTimePickerDownloadBegin.TabIndex = 5;
        // 
        // panelButtons
        // 
        this.panelButtons.Controls.Add(this.buttonSave);
        this.panelButtons.Controls.Add(this.buttonCancel);
        this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panelButtons.Location = new System.Drawing.Point(0, 655);
        this.panelButtons.Name = "panelButtons";
        this.panelButtons.Size = new System.Drawing.Size(687, 42);
        this.panelButtons.TabIndex = 1;
        // 
        // buttonSave
        // 
        this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonSave.Location = new System.Drawing.Point(522, 10);
        this.buttonSave.Name = "buttonSave";
        this.buttonSave.Size = new System.Drawing.Size(75, 23);
        this.buttonSave.TabIndex = 0;
        this.buttonSave.Text = "Save";
        this.buttonSave.UseVisualStyleBackColor = true;
        this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
        // 
        // buttonCancel
        // 
        this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonCancel.Location = new System.Drawing.Point(603, 10);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 1;
        this.buttonCancel.Text = "Cancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
        // 
        // groupBoxGlobalSettings
        // 
        this.groupBoxGlobalSettings.AutoSize = true;
        this.groupBoxGlobalSettings.Controls.Add(this.tableLayoutPanelGlobal);
        this.groupBoxGlobalSettings.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupBoxGlobalSettings.Location = new System.Drawing.Point(0, 0);
        this.groupBoxGlobalSettings.Name = "groupBoxGlobalSettings";
        this.groupBoxGlobalSettings.Size = new System.Drawing.Size(687, 51);
        this.groupBoxGlobalSettings.TabIndex = 2;
        this.groupBoxGlobalSettings.TabStop = false;
        this.groupBoxGlobalSettings.Text = "Global settings";
        // 
        // groupBoxCredentials
        // 
        this.groupBoxCredentials.AutoSize = true;
        this.groupBoxCredentials.Controls.Add(this.tableLayoutPanelCredentials);
        this.groupBoxCredentials.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupBoxCredentials.Location = new System.Drawing.Point(0, 456);
        this.groupBoxCredentials.Name = "groupBoxCredentials";
        this.groupBoxCredentials.Size = new System.Drawing.Size(687, 138);
        this.groupBoxCredentials.TabIndex = 4;
        this.groupBoxCredentials.TabStop = false;
        this.groupBoxCredentials.Text = "Credentials";
        // 
        // tableLayoutPanelCredentials
        // 
        this.tableLayoutPanelCredentials.AutoSize = true;
        this.tableLayoutPanelCredentials.ColumnCount = 3;
        this.tableLayoutPanelCredentials.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelCredentials.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelCredentials.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelCredentials.Controls.Add(this.labelCredentialsOldPassword, 0, 0);
        this.tableLayoutPanelCredentials.Controls.Add(this.labelCredentialsNewLogin, 0, 1);
        this.tableLayoutPanelCredentials.Controls.Add(this.labelCredentialsNewPassword, 0, 2);
        this.tableLayoutPanelCredentials.Controls.Add(this.labelCredentialsNewPasswordAgain, 0, 3);
        this.tableLayoutPanelCredentials.Controls.Add(this.textBoxCredentialsOldPassword, 1, 0);
        this.tableLayoutPanelCredentials.Controls.Add(this.textBoxCredentialsNewLogin, 1, 1);
        this.tableLayoutPanelCredentials.Controls.Add(this.textBoxCredentialsNewPassword, 1, 2);
        this.tableLayoutPanelCredentials.Controls.Add(this.textBoxCredentialsNewPasswordAgain, 1, 3);
        this.tableLayoutPanelCredentials.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelCredentials.Location = new System.Drawing.Point(3, 19);
        this.tableLayoutPanelCredentials.Name = "tableLayoutPanelCredentials";
        this.tableLayoutPanelCredentials.RowCount = 4;
        this.tableLayoutPanelCredentials.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCredentials.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCredentials.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCredentials.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCredentials.Size = new System.Drawing.Size(681, 116);
        this.tableLayoutPanelCredentials.TabIndex = 0;
        // 
        // labelCredentialsOldPassword
        // 
        this.labelCredentialsOldPassword.AutoSize = true;
        this.labelCredentialsOldPassword.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCredentialsOldPassword.Location = new System.Drawing.Point(3, 0);
        this.labelCredentialsOldPassword.Name = "labelCredentialsOldPassword";
        this.labelCredentialsOldPassword.Size = new System.Drawing.Size(119, 29);
        this.labelCredentialsOldPassword.TabIndex = 0;
        this.labelCredentialsOldPassword.Text = "Old password:";
        this.labelCredentialsOldPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCredentialsNewLogin
        // 
        this.labelCredentialsNewLogin.AutoSize = true;
        this.labelCredentialsNewLogin.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCredentialsNewLogin.Location = new System.Drawing.Point(3, 29);
        this.labelCredentialsNewLogin.Name = "labelCredentialsNewLogin";
        this.labelCredentialsNewLogin.Size = new System.Drawing.Size(119, 29);
        this.labelCredentialsNewLogin.TabIndex = 1;
        this.labelCredentialsNewLogin.Text = "New login name:";
        this.labelCredentialsNewLogin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCredentialsNewPassword
        // 
        this.labelCredentialsNewPassword.AutoSize = true;
        this.labelCredentialsNewPassword.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCredentialsNewPassword.Location = new System.Drawing.Point(3, 58);
        this.labelCredentialsNewPassword.Name = "labelCredentialsNewPassword";
        this.labelCredentialsNewPassword.Size = new System.Drawing.Size(119, 29);
        this.labelCredentialsNewPassword.TabIndex = 2;
        this.labelCredentialsNewPassword.Text = "New password:";
        this.labelCredentialsNewPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCredentialsNewPasswordAgain
        // 
        this.labelCredentialsNewPasswordAgain.AutoSize = true;
        this.labelCredentialsNewPasswordAgain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCredentialsNewPasswordAgain.Location = new System.Drawing.Point(3, 87);
        this.labelCredentialsNewPasswordAgain.Name = "labelCredentialsNewPasswordAgain";
        this.labelCredentialsNewPasswordAgain.Size = new System.Drawing.Size(119, 29);
        this.labelCredentialsNewPasswordAgain.TabIndex = 3;
        this.labelCredentialsNewPasswordAgain.Text = "New password again:";
        this.labelCredentialsNewPasswordAgain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // textBoxCredentialsOldPassword
        // 
        this.textBoxCredentialsOldPassword.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBoxCredentialsOldPassword.Location = new System.Drawing.Point(128, 3);
        this.textBoxCredentialsOldPassword.Name = "textBoxCredentialsOldPassword";
        this.textBoxCredentialsOldPassword.Size = new System.Drawing.Size(100, 23);
        this.textBoxCredentialsOldPassword.TabIndex = 4;
        this.textBoxCredentialsOldPassword.UseSystemPasswordChar = true;
        // 
        // textBoxCredentialsNewLogin
        // 
        this.textBoxCredentialsNewLogin.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBoxCredentialsNewLogin.Location = new System.Drawing.Point(128, 32);
        this.textBoxCredentialsNewLogin.Name = "textBoxCredentialsNewLogin";
        this.textBoxCredentialsNewLogin.Size = new System.Drawing.Size(100, 23);
        this.textBoxCredentialsNewLogin.TabIndex = 5;
        // 
        // textBoxCredentialsNewPassword
        // 
        this.textBoxCredentialsNewPassword.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBoxCredentialsNewPassword.Location = new System.Drawing.Point(128, 61);
        this.textBoxCredentialsNewPassword.Name = "textBoxCredentialsNewPassword";
        this.textBoxCredentialsNewPassword.Size = new System.Drawing.Size(100, 23);
        this.textBoxCredentialsNewPassword.TabIndex = 6;
        this.textBoxCredentialsNewPassword.UseSystemPasswordChar = true;
        // 
        // textBoxCredentialsNewPasswordAgain
        // 
        this.textBoxCredentialsNewPasswordAgain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBoxCredentialsNewPasswordAgain.Location = new System.Drawing.Point(128, 90);
        this.textBoxCredentialsNewPasswordAgain.Name = "textBoxCredentialsNewPasswordAgain";
        this.textBoxCredentialsNewPasswordAgain.Size = new System.Drawing.Size(100, 23);
        this.textBoxCredentialsNewPasswordAgain.TabIndex = 7;
        this.textBoxCredentialsNewPasswordAgain.UseSystemPasswordChar = true;
        // 
        // groupBoxCurrencyDefault
        // 
        this.groupBoxCurrencyDefault.AutoSize = true;
        this.groupBoxCurrencyDefault.Controls.Add(this.tableLayoutPanelCurrency);
        this.groupBoxCurrencyDefault.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupBoxCurrencyDefault.Location = new System.Drawing.Point(0, 191);
        this.groupBoxCurrencyDefault.Name = "groupBoxCurrencyDefault";
        this.groupBoxCurrencyDefault.Size = new System.Drawing.Size(687, 265);
        this.groupBoxCurrencyDefault.TabIndex = 3;
        this.groupBoxCurrencyDefault.TabStop = false;
        this.groupBoxCurrencyDefault.Text = "Currency defaults";
        // 
        // tableLayoutPanelCurrency
        // 
        this.tableLayoutPanelCurrency.AutoSize = true;
        this.tableLayoutPanelCurrency.ColumnCount = 3;
        this.tableLayoutPanelCurrency.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelCurrency.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelCurrency.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelCurrency.Controls.Add(this.checkedListBoxCurrencyWorkingDays, 1, 3);
        this.tableLayoutPanelCurrency.Controls.Add(this.dateTimePickerCurrencyCloseTime, 1, 1);
        this.tableLayoutPanelCurrency.Controls.Add(this.dateTimePickerCurrencyOpenTime, 1, 0);
        this.tableLayoutPanelCurrency.Controls.Add(this.labelCurrencyOpenTime, 0, 0);
        this.tableLayoutPanelCurrency.Controls.Add(this.labelCurrencyCloseTime, 0, 1);
        this.tableLayoutPanelCurrency.Controls.Add(this.labelCurrencyWorkingDays, 0, 3);
        this.tableLayoutPanelCurrency.Controls.Add(this.labelCurrencyHolidays, 0, 2);
        this.tableLayoutPanelCurrency.Controls.Add(this.comboBoxCurrencyHolidays, 1, 2);
        this.tableLayoutPanelCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelCurrency.Location = new System.Drawing.Point(3, 19);
        this.tableLayoutPanelCurrency.Name = "tableLayoutPanelCurrency";
        this.tableLayoutPanelCurrency.RowCount = 4;
        this.tableLayoutPanelCurrency.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCurrency.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCurrency.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCurrency.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelCurrency.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanelCurrency.Size = new System.Drawing.Size(681, 243);
        this.tableLayoutPanelCurrency.TabIndex = 0;
        // 
        // checkedListBoxCurrencyWorkingDays
        // 
        this.checkedListBoxCurrencyWorkingDays.BackColor = System.Drawing.SystemColors.Control;
        this.checkedListBoxCurrencyWorkingDays.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.checkedListBoxCurrencyWorkingDays.CheckOnClick = true;
        this.checkedListBoxCurrencyWorkingDays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.checkedListBoxCurrencyWorkingDays.FormattingEnabled = true;
        this.checkedListBoxCurrencyWorkingDays.Location = new System.Drawing.Point(91, 90);
        this.checkedListBoxCurrencyWorkingDays.Name = "checkedListBoxCurrencyWorkingDays";
        this.checkedListBoxCurrencyWorkingDays.Size = new System.Drawing.Size(200, 150);
        this.checkedListBoxCurrencyWorkingDays.TabIndex = 13;
        // 
        // dateTimePickerCurrencyCloseTime
        // 
        this.dateTimePickerCurrencyCloseTime.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dateTimePickerCurrencyCloseTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dateTimePickerCurrencyCloseTime.Location = new System.Drawing.Point(91, 32);
        this.dateTimePickerCurrencyCloseTime.Name = "dateTimePickerCurrencyCloseTime";
        this.dateTimePickerCurrencyCloseTime.ShowUpDown = true;
        this.dateTimePickerCurrencyCloseTime.Size = new System.Drawing.Size(200, 23);
        this.dateTimePickerCurrencyCloseTime.TabIndex = 11;
        this.dateTimePickerCurrencyCloseTime.Value = new System.DateTime(2021, 12, 8, 8, 0, 0, 0);
        // 
        // dateTimePickerCurrencyOpenTime
        // 
        this.dateTimePickerCurrencyOpenTime.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dateTimePickerCurrencyOpenTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dateTimePickerCurrencyOpenTime.Location = new System.Drawing.Point(91, 3);
        this.dateTimePickerCurrencyOpenTime.Name = "dateTimePickerCurrencyOpenTime";
        this.dateTimePickerCurrencyOpenTime.ShowUpDown = true;
        this.dateTimePickerCurrencyOpenTime.Size = new System.Drawing.Size(200, 23);
        this.dateTimePickerCurrencyOpenTime.TabIndex = 9;
        this.dateTimePickerCurrencyOpenTime.Value = new System.DateTime(2021, 12, 8, 8, 0, 0, 0);
        // 
        // labelCurrencyOpenTime
        // 
        this.labelCurrencyOpenTime.AutoSize = true;
        this.labelCurrencyOpenTime.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCurrencyOpenTime.Location = new System.Drawing.Point(3, 0);
        this.labelCurrencyOpenTime.Name = "labelCurrencyOpenTime";
        this.labelCurrencyOpenTime.Size = new System.Drawing.Size(82, 29);
        this.labelCurrencyOpenTime.TabIndex = 0;
        this.labelCurrencyOpenTime.Text = "Open time:";
        this.labelCurrencyOpenTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCurrencyCloseTime
        // 
        this.labelCurrencyCloseTime.AutoSize = true;
        this.labelCurrencyCloseTime.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCurrencyCloseTime.Location = new System.Drawing.Point(3, 29);
        this.labelCurrencyCloseTime.Name = "labelCurrencyCloseTime";
        this.labelCurrencyCloseTime.Size = new System.Drawing.Size(82, 29);
        this.labelCurrencyCloseTime.TabIndex = 10;
        this.labelCurrencyCloseTime.Text = "Close time:";
        this.labelCurrencyCloseTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCurrencyWorkingDays
        // 
        this.labelCurrencyWorkingDays.AutoSize = true;
        this.labelCurrencyWorkingDays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCurrencyWorkingDays.Location = new System.Drawing.Point(3, 87);
        this.labelCurrencyWorkingDays.Name = "labelCurrencyWorkingDays";
        this.labelCurrencyWorkingDays.Size = new System.Drawing.Size(82, 156);
        this.labelCurrencyWorkingDays.TabIndex = 12;
        this.labelCurrencyWorkingDays.Text = "Working days:";
        // 
        // labelCurrencyHolidays
        // 
        this.labelCurrencyHolidays.AutoSize = true;
        this.labelCurrencyHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCurrencyHolidays.Location = new System.Drawing.Point(3, 58);
        this.labelCurrencyHolidays.Name = "labelCurrencyHolidays";
        this.labelCurrencyHolidays.Size = new System.Drawing.Size(82, 29);
        this.labelCurrencyHolidays.TabIndex = 16;
        this.labelCurrencyHolidays.Text = "Holidays:";
        this.labelCurrencyHolidays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // comboBoxCurrencyHolidays
        // 
        this.comboBoxCurrencyHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.comboBoxCurrencyHolidays.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxCurrencyHolidays.FormattingEnabled = true;
        this.comboBoxCurrencyHolidays.Location = new System.Drawing.Point(91, 61);
        this.comboBoxCurrencyHolidays.Name = "comboBoxCurrencyHolidays";
        this.comboBoxCurrencyHolidays.Size = new System.Drawing.Size(200, 23);
        this.comboBoxCurrencyHolidays.TabIndex = 17;
        // 
        // panelSettingsWrapper
        // 
        this.panelSettingsWrapper.AutoScroll = true;
        this.panelSettingsWrapper.AutoScrollMinSize = new System.Drawing.Size(380, 0);
        this.panelSettingsWrapper.Controls.Add(this.groupBoxCredentials);
        this.panelSettingsWrapper.Controls.Add(this.groupBoxCurrencyDefault);
        this.panelSettingsWrapper.Controls.Add(this.groupBoxDownloader);
        this.panelSettingsWrapper.Controls.Add(this.groupBoxGlobalSettings);
        this.panelSettingsWrapper.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelSettingsWrapper.Location = new System.Drawing.Point(0, 0);
        this.panelSettingsWrapper.Name = "panelSettingsWrapper";
        this.panelSettingsWrapper.Size = new System.Drawing.Size(687, 655);
        this.panelSettingsWrapper.TabIndex = 4;
        // 
        // groupBoxDownloader
        // 
        this.groupBoxDownloader.AutoSize = true;
        this.groupBoxDownloader.Controls.Add(this.tableLayoutPanelDownloader);
        this.groupBoxDownloader.Dock = System.Windows.Forms.DockStyle.Top;
        this.groupBoxDownloader.Location = new System.Drawing.Point(0, 51);
        this.groupBoxDownloader.Name = "groupBoxDownloader";
        this.groupBoxDownloader.Size = new System.Drawing.Size(687, 140);
        this.groupBoxDownloader.TabIndex = 3;
        this.groupBoxDownloader.TabStop = false;
        this.groupBoxDownloader.Text = "Downloaders";
        // 
        // tableLayoutPanelDownloader
        // 
        this.tableLayoutPanelDownloader.AutoSize = true;
        this.tableLayoutPanelDownloader.ColumnCount = 3;
        this.tableLayoutPanelDownloader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelDownloader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelDownloader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelDownloader.Controls.Add(this.labelDownloadBegin, 0, 0);
        this.tableLayoutPanelDownloader.Controls.Add(this.dateTimePickerDownloadBegin, 1, 0);
        this.tableLayoutPanelDownloader.Controls.Add(this.buttonOpenDownloaderSettings, 1, 1);
        this.tableLayoutPanelDownloader.Controls.Add(this.labelDownloaderSettings, 0, 1);
        this.tableLayoutPanelDownloader.Controls.Add(this.labelIntradayInterval, 0, 2);
        this.tableLayoutPanelDownloader.Controls.Add(this.labelDailyInterval, 0, 3);
        this.tableLayoutPanelDownloader.Controls.Add(this.maskedTextBoxIntradayInterval, 1, 2);
        this.tableLayoutPanelDownloader.Controls.Add(this.maskedTextBoxDailyInterval, 1, 3);
        this.tableLayoutPanelDownloader.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelDownloader.Location = new System.Drawing.Point(3, 19);
        this.tableLayoutPanelDownloader.Name = "tableLayoutPanelDownloader";
        this.tableLayoutPanelDownloader.RowCount = 4;
        this.tableLayoutPanelDownloader.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDownloader.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDownloader.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDownloader.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelDownloader.Size = new System.Drawing.Size(681, 118);
        this.tableLayoutPanelDownloader.TabIndex = 0;
        // 
        // labelIntradayInterval
        // 
        this.labelIntradayInterval.AutoSize = true;
        this.labelIntradayInterval.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelIntradayInterval.Location = new System.Drawing.Point(3, 60);
        this.labelIntradayInterval.Name = "labelIntradayInterval";
        this.labelIntradayInterval.Size = new System.Drawing.Size(156, 29);
        this.labelIntradayInterval.TabIndex = 6;
        this.labelIntradayInterval.Text = "Default intraday interval:";
        this.labelIntradayInterval.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelDailyInterval
        // 
        this.labelDailyInterval.AutoSize = true;
        this.labelDailyInterval.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelDailyInterval.Location = new System.Drawing.Point(3, 89);
        this.labelDailyInterval.Name = "labelDailyInterval";
        this.labelDailyInterval.Size = new System.Drawing.Size(156, 29);
        this.labelDailyInterval.TabIndex = 7;
        this.labelDailyInterval.Text = "Default daily interval:";
        this.labelDailyInterval.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // maskedTextBoxIntradayInterval
        // 
        this.maskedTextBoxIntradayInterval.Dock = System.Windows.Forms.DockStyle.Fill;
        this.maskedTextBoxIntradayInterval.Location = new System.Drawing.Point(165, 63);
        this.maskedTextBoxIntradayInterval.Mask = "90\\, 00:00";
        this.maskedTextBoxIntradayInterval.Name = "maskedTextBoxIntradayInterval";
        this.maskedTextBoxIntradayInterval.Size = new System.Drawing.Size(200, 23);
        this.maskedTextBoxIntradayInterval.TabIndex = 16;
        this.maskedTextBoxIntradayInterval.Text = "000100";
        // 
        // maskedTextBoxDailyInterval
        // 
        this.maskedTextBoxDailyInterval.Dock = System.Windows.Forms.DockStyle.Fill;
        this.maskedTextBoxDailyInterval.Location = new System.Drawing.Point(165, 92);
        this.maskedTextBoxDailyInterval.Mask = "90\\, 00:00";
        this.maskedTextBoxDailyInterval.Name = "maskedTextBoxDailyInterval";
        this.maskedTextBoxDailyInterval.Size = new System.Drawing.Size(200, 23);
        this.maskedTextBoxDailyInterval.TabIndex = 17;
        this.maskedTextBoxDailyInterval.Text = "000100";
        // 
        // SettingsScreen
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panelSettingsWrapper);
        this.Controls.Add(this.panelButtons);
        this.Name = "SettingsScreen";
        this.Size = new System.Drawing.Size(687, 697);
        this.tableLayoutPanelGlobal.ResumeLayout(false);
        this.tableLayoutPanelGlobal.PerformLayout();
        this.panelButtons.ResumeLayout(false);
        this.groupBoxGlobalSettings.ResumeLayout(false);
        this.groupBoxGlobalSettings.PerformLayout();
        this.groupBoxCredentials.ResumeLayout(false);
        this.groupBoxCredentials.PerformLayout();
        this.tableLayoutPanelCredentials.ResumeLayout(false);
        this.tableLayoutPanelCredentials.PerformLayout();
        this.groupBoxCurrencyDefault.ResumeLayout(false);
        this.groupBoxCurrencyDefault.PerformLayout();
        this.tableLayoutPanelCurrency.ResumeLayout(false);
        this.tableLayoutPanelCurrency.PerformLayout();
        this.panelSettingsWrapper.ResumeLayout(false);
        this.panelSettingsWrapper.PerformLayout();
        this.groupBoxDownloader.ResumeLayout(false);
        this.groupBoxDownloader.PerformLayout();
        this.tableLayoutPanelDownloader.ResumeLayout(false);
        this.tableLayoutPanelDownloader.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGlobal;
    private System.Windows.Forms.Label labelReferenceCurrency;
    private System.Windows.Forms.ComboBox comboBoxReferenceCurrency;
    private System.Windows.Forms.Panel panelButtons;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonSave;
    private System.Windows.Forms.GroupBox groupBoxGlobalSettings;
    private System.Windows.Forms.GroupBox groupBoxCurrencyDefault;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCurrency;
    private System.Windows.Forms.Label labelCurrencyOpenTime;
    private System.Windows.Forms.DateTimePicker dateTimePickerCurrencyOpenTime;
    private System.Windows.Forms.Label labelCurrencyCloseTime;
    private System.Windows.Forms.DateTimePicker dateTimePickerCurrencyCloseTime;
    private System.Windows.Forms.Label labelCurrencyWorkingDays;
    private System.Windows.Forms.CheckedListBox checkedListBoxCurrencyWorkingDays;
    private System.Windows.Forms.Panel panelSettingsWrapper;
    private System.Windows.Forms.Button buttonOpenDownloaderSettings;
    private System.Windows.Forms.Label labelDownloaderSettings;
    private System.Windows.Forms.Label labelDownloadBegin;
    private System.Windows.Forms.DateTimePicker dateTimePickerDownloadBegin;
    private System.Windows.Forms.Label labelCurrencyHolidays;
    private System.Windows.Forms.ComboBox comboBoxCurrencyHolidays;
    private System.Windows.Forms.GroupBox groupBoxCredentials;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCredentials;
    private System.Windows.Forms.Label labelCredentialsOldPassword;
    private System.Windows.Forms.Label labelCredentialsNewLogin;
    private System.Windows.Forms.Label labelCredentialsNewPassword;
    private System.Windows.Forms.Label labelCredentialsNewPasswordAgain;
    private System.Windows.Forms.TextBox textBoxCredentialsOldPassword;
    private System.Windows.Forms.TextBox textBoxCredentialsNewLogin;
    private System.Windows.Forms.TextBox textBoxCredentialsNewPassword;
    private System.Windows.Forms.TextBox textBoxCredentialsNewPasswordAgain;
    private System.Windows.Forms.GroupBox groupBoxDownloader;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelDownloader;
    private System.Windows.Forms.Label labelIntradayInterval;
    private System.Windows.Forms.Label labelDailyInterval;
    private System.Windows.Forms.MaskedTextBox maskedTextBoxIntradayInterval;
    private System.Windows.Forms.MaskedTextBox maskedTextBoxDailyInterval;
}
