namespace ZaldeTia.UI.Screen;

partial class CurrencyDetailScreen
{
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            _dataUpdateQueue.Dispose();
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
        ZaldeTia.UI.Component.MultiLevelDataGridView.TableConfig tableConfig1 = new ZaldeTia.UI.Component.MultiLevelDataGridView.TableConfig();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurrencyDetailScreen));
        this.panelBasicInfo = new System.Windows.Forms.GroupBox();
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.labelShortName = new System.Windows.Forms.Label();
        this.labelName = new System.Windows.Forms.Label();
        this.textBoxShortName = new System.Windows.Forms.TextBox();
        this.textBoxName = new System.Windows.Forms.TextBox();
        this.buttonDownloaderSettings = new System.Windows.Forms.Button();
        this.panelButtons = new System.Windows.Forms.Panel();
        this.buttonSave = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.multiLevelDataGridViewHistory = new ZaldeTia.UI.Component.MultiLevelDataGridView.MultiLevelDataGridView();
        this.panelHistory = new System.Windows.Forms.GroupBox();
        this.panelHistoryControls = new System.Windows.Forms.Panel();
        this.tableLayoutPanelHistoryEdit = new System.Windows.Forms.TableLayoutPanel();
        this.labelHistoryDate = new System.Windows.Forms.Label();
        this.labelHistoryPrice = new System.Windows.Forms.Label();
        this.dateTimePickerHistoryDate = new System.Windows.Forms.DateTimePicker();
        this.textBoxHistoryPrice = new System.Windows.Forms.TextBox();
        this.buttonHistoryAdd = new System.Windows.Forms.Button();
        this.buttonHistoryUpdate = new System.Windows.Forms.Button();
        this.buttonHistoryDelete = new System.Windows.Forms.Button();
        this.checkedGroupBoxTimes = new ZaldeTia.UI.Component.CheckedGroupBox();
        this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
        this.labelWorkingDays = new System.Windows.Forms.Label();
        this.labelCloseTime = new System.Windows.Forms.Label();
        this.labelOpenTime = new System.Windows.Forms.Label();
        this.dateTimePickerOpenTime = new System.Windows.Forms.DateTimePicker();
        this.dateTimePickerCloseTime = new System.Windows.Forms.DateTimePicker();
        this.horizontalCheckedListBoxWorkingDays = new ZaldeTia.UI.Component.HorizontalCheckedListBox();
        this.labelHolidays = new System.Windows.Forms.Label();
        this.comboBoxHolidays = new System.Windows.Forms.ComboBox();
        this.panelWrapper = new System.Windows.Forms.Panel();
        this.panelBasicInfo.SuspendLayout();
        this.tableLayoutPanel1.SuspendLayout();
        this.panelButtons.SuspendLayout();
        this.panelHistory.SuspendLayout();
        this.panelHistoryControls.SuspendLayout();
        this.tableLayoutPanelHistoryEdit.SuspendLayout();
        this.checkedGroupBoxTimes.SuspendLayout();
        this.tableLayoutPanel2.SuspendLayout();
        this.panelWrapper.SuspendLayout();
        this.SuspendLayout();
        // 
        // panelBasicInfo
        // 
        this.panelBasicInfo.AutoSize = true;
        this.panelBasicInfo.Controls.Add(this.tableLayoutPanel1);
        this.panelBasicInfo.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelBasicInfo.Location = new System.Drawing.Point(0, 0);
        this.panelBasicInfo.Name = "panelBasicInfo";
        this.panelBasicInfo.Size = new System.Drawing.Size(545, 82);
        this.panelBasicInfo.TabIndex = 0;
        this.panelBasicInfo.TabStop = false;
        this.panelBasicInfo.Text = "Currency's basic information";
        // 
        // tableLayoutPanel1
        // 
        this.tableLayoutPanel1.AutoSize = true;
        this.tableLayoutPanel1.ColumnCount = 4;
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.Controls.Add(this.labelShortName, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this.labelName, 0, 1);
        this.tableLayoutPanel1.Controls.Add(this.textBoxShortName, 1, 0);
        this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 1);
        this.tableLayoutPanel1.Controls.Add(this.buttonDownloaderSettings, 3, 0);
        this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 19);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        this.tableLayoutPanel1.RowCount = 2;
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.Size = new System.Drawing.Size(539, 60);
        this.tableLayoutPanel1.TabIndex = 0;
        // 
        // labelShortName
        // 
        this.labelShortName.AutoSize = true;
        this.labelShortName.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelShortName.Location = new System.Drawing.Point(3, 0);
        this.labelShortName.Name = "labelShortName";
        this.labelShortName.Size = new System.Drawing.Size(73, 31);
        this.labelShortName.TabIndex = 0;
        this.labelShortName.Text = "Short Name:";
        this.labelShortName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelName
        // 
        this.labelName.AutoSize = true;
        this.labelName.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelName.Location = new System.Drawing.Point(3, 31);
        this.labelName.Name = "labelName";
        this.labelName.Size = new System.Drawing.Size(73, 29);
        this.labelName.TabIndex = 2;
        this.labelName.Text = "Name:";
        this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // textBoxShortName
        // 
        this.textBoxShortName.Location = new System.Drawing.Point(82, 3);
        this.textBoxShortName.Name = "textBoxShortName";
        this.textBoxShortName.Size = new System.Drawing.Size(100, 23);
        this.textBoxShortName.TabIndex = 1;
        // 
        // textBoxName
        // 
        this.textBoxName.Location = new System.Drawing.Point(82, 34);
        this.textBoxName.Name = "textBoxName";
        this.textBoxName.Size = new System.Drawing.Size(100, 23);
        this.textBoxName.TabIndex = 3;
        // 
        // buttonDownloaderSettings
        // 
        this.buttonDownloaderSettings.AutoSize = true;
        this.buttonDownloaderSettings.Dock = System.Windows.Forms.DockStyle.Fill;
        this.buttonDownloaderSettings.Location = new System.Drawing.Point(411, 3);
        this.buttonDownloaderSettings.Name = "buttonDownloaderSettings";
        this.buttonDownloaderSettings.Size = new System.Drawing.Size(125, 25);
        this.buttonDownloaderSettings.TabIndex = 4;
        this.buttonDownloaderSettings.Text = "Downloader settings";
        this.buttonDownloaderSettings.UseVisualStyleBackColor = true;
        this.buttonDownloaderSettings.Click += new System.EventHandler(this.buttonDownloaderSettings_Click);
        // 
        // panelButtons
        // 
        this.panelButtons.Controls.Add(this.buttonSave);
        this.panelButtons.Controls.Add(this.buttonCancel);
        this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panelButtons.Location = new System.Drawing.Point(0, 386);
        this.panelButtons.Name = "panelButtons";
        this.panelButtons.Size = new System.Drawing.Size(545, 42);
        this.panelButtons.TabIndex = 2;
        // 
        // buttonSave
        // 
        this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonSave.Location = new System.Drawing.Point(377, 10);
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
        this.buttonCancel.Location = new System.Drawing.Point(458, 10);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 1;
        this.buttonCancel.Text = "Cancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
        // 
        // multiLevelDataGridViewHistory
        // 
        this.multiLevelDataGridViewHistory.Config = tableConfig1;
        this.multiLevelDataGridViewHistory.DataGridFiller = null;
        this.multiLevelDataGridViewHistory.Dock = System.Windows.Forms.DockStyle.Fill;
        this.multiLevelDataGridViewHistory.Location = new System.Drawing.Point(3, 73);
        this.multiLevelDataGridViewHistory.MultiSelect = true;
        this.multiLevelDataGridViewHistory.Name = "multiLevelDataGridViewHistory";
        this.multiLevelDataGridViewHistory.SelectedIndices = ((System.Collections.Generic.IList<int>)(resources.GetObject("multiLevelDataGridViewHistory.SelectedIndices")));
        this.multiLevelDataGridViewHistory.Size = new System.Drawing.Size(539, 104);
        this.multiLevelDataGridViewHistory.TabIndex = 1;
        this.multiLevelDataGridViewHistory.SelectionChanged += new System.EventHandler<ZaldeTia.UI.Component.MultiLevelDataGridView.MultiLevelDataGridViewMultipleRowEventArgs>(this.multiLevelDataGridViewHistory_SelectionChanged);
        this.multiLevelDataGridViewHistory.ColumnWidthChanged += new System.EventHandler<System.Windows.Forms.DataGridViewColumnEventArgs>(this.multiLevelDataGridViewHistory_ColumnWidthChanged);
        // 
        // panelHistory
        // 
        this.panelHistory.Controls.Add(this.multiLevelDataGridViewHistory);
        this.panelHistory.Controls.Add(this.panelHistoryControls);
        this.panelHistory.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelHistory.Location = new System.Drawing.Point(0, 206);
        this.panelHistory.Name = "panelHistory";
        this.panelHistory.Size = new System.Drawing.Size(545, 180);
        this.panelHistory.TabIndex = 1;
        this.panelHistory.TabStop = false;
        this.panelHistory.Text = "Currency's value history";
        // 
        // panelHistoryControls
        // 
        this.panelHistoryControls.Controls.Add(this.tableLayoutPanelHistoryEdit);
        this.panelHistoryControls.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelHistoryControls.Location = new System.Drawing.Point(3, 19);
        this.panelHistoryControls.Name = "panelHistoryControls";
        this.panelHistoryControls.Padding = new System.Windows.Forms.Padding(5);
        this.panelHistoryControls.Size = new System.Drawing.Size(539, 54);
        this.panelHistoryControls.TabIndex = 0;
        // 
        // tableLayoutPanelHistoryEdit
        // 
        this.tableLayoutPanelHistoryEdit.ColumnCount = 6;
        this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelHistoryEdit.Controls.Add(this.labelHistoryDate, 0, 0);
        this.tableLayoutPanelHistoryEdit.Controls.Add(this.labelHistoryPrice, 1, 0);
        this.tableLayoutPanelHistoryEdit.Controls.Add(this.dateTimePickerHistoryDate, 0, 1);
        this.tableLayoutPanelHistoryEdit.Controls.Add(this.textBoxHistoryPrice, 1, 1);
        this.tableLayoutPanelHistoryEdit.Controls.Add(this.buttonHistoryAdd, 2, 1);
        this.tableLayoutPanelHistoryEdit.Controls.Add(this.buttonHistoryUpdate, 3, 1);
        this.tableLayoutPanelHistoryEdit.Controls.Add(this.buttonHistoryDelete, 4, 1);
        this.tableLayoutPanelHistoryEdit.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelHistoryEdit.Location = new System.Drawing.Point(5, 5);
        this.tableLayoutPanelHistoryEdit.Name = "tableLayoutPanelHistoryEdit";
        this.tableLayoutPanelHistoryEdit.RowCount = 2;
        this.tableLayoutPanelHistoryEdit.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelHistoryEdit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanelHistoryEdit.Size = new System.Drawing.Size(529, 44);
        this.tableLayoutPanelHistoryEdit.TabIndex = 0;
        // 
        // labelHistoryDate
        // 
        this.labelHistoryDate.AutoSize = true;
        this.labelHistoryDate.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelHistoryDate.Location = new System.Drawing.Point(3, 0);
        this.labelHistoryDate.Name = "labelHistoryDate";
        this.labelHistoryDate.Size = new System.Drawing.Size(162, 15);
        this.labelHistoryDate.TabIndex = 0;
        this.labelHistoryDate.Text = "Date and time:";
        this.labelHistoryDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelHistoryPrice
        // 
        this.labelHistoryPrice.AutoSize = true;
        this.labelHistoryPrice.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelHistoryPrice.Location = new System.Drawing.Point(171, 0);
        this.labelHistoryPrice.Name = "labelHistoryPrice";
        this.labelHistoryPrice.Size = new System.Drawing.Size(100, 15);
        this.labelHistoryPrice.TabIndex = 2;
        this.labelHistoryPrice.Text = "Value:";
        this.labelHistoryPrice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // dateTimePickerHistoryDate
        // 
        this.dateTimePickerHistoryDate.CustomFormat = "";
        this.dateTimePickerHistoryDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dateTimePickerHistoryDate.Location = new System.Drawing.Point(3, 18);
        this.dateTimePickerHistoryDate.Name = "dateTimePickerHistoryDate";
        this.dateTimePickerHistoryDate.Size = new System.Drawing.Size(162, 23);
        this.dateTimePickerHistoryDate.TabIndex = 1;
        // 
        // textBoxHistoryPrice
        // 
        this.textBoxHistoryPrice.Location = new System.Drawing.Point(171, 18);
        this.textBoxHistoryPrice.Name = "textBoxHistoryPrice";
        this.textBoxHistoryPrice.Size = new System.Drawing.Size(100, 23);
        this.textBoxHistoryPrice.TabIndex = 3;
        this.textBoxHistoryPrice.Enter += new System.EventHandler(this.textBoxHistoryPrice_Enter);
        // 
        // buttonHistoryAdd
        // 
        this.buttonHistoryAdd.Location = new System.Drawing.Point(277, 18);
        this.buttonHistoryAdd.Name = "buttonHistoryAdd";
        this.buttonHistoryAdd.Size = new System.Drawing.Size(75, 23);
        this.buttonHistoryAdd.TabIndex = 4;
        this.buttonHistoryAdd.Text = "Add new";
        this.buttonHistoryAdd.UseVisualStyleBackColor = true;
        this.buttonHistoryAdd.Click += new System.EventHandler(this.buttonHistoryAdd_Click);
        // 
        // buttonHistoryUpdate
        // 
        this.buttonHistoryUpdate.Location = new System.Drawing.Point(358, 18);
        this.buttonHistoryUpdate.Name = "buttonHistoryUpdate";
        this.buttonHistoryUpdate.Size = new System.Drawing.Size(75, 23);
        this.buttonHistoryUpdate.TabIndex = 5;
        this.buttonHistoryUpdate.Text = "Modify";
        this.buttonHistoryUpdate.UseVisualStyleBackColor = true;
        this.buttonHistoryUpdate.Click += new System.EventHandler(this.buttonHistoryUpdate_Click);
        // 
        // buttonHistoryDelete
        // 
        this.buttonHistoryDelete.Location = new System.Drawing.Point(439, 18);
        this.buttonHistoryDelete.Name = "buttonHistoryDelete";
        this.buttonHistoryDelete.Size = new System.Drawing.Size(75, 23);
        this.buttonHistoryDelete.TabIndex = 6;
        this.buttonHistoryDelete.Text = "Delete";
        this.buttonHistoryDelete.UseVisualStyleBackColor = true;
        this.buttonHistoryDelete.Click += new System.EventHandler(this.buttonHistoryDelete_Click);
        // 
        // checkedGroupBoxTimes
        // 
        this.checkedGroupBoxTimes.AutoSize = true;
        this.checkedGroupBoxTimes.Checked = false;
        this.checkedGroupBoxTimes.Controls.Add(this.tableLayoutPanel2);
        this.checkedGroupBoxTimes.Dock = System.Windows.Forms.DockStyle.Top;
        this.checkedGroupBoxTimes.Location = new System.Drawing.Point(0, 82);
        this.checkedGroupBoxTimes.Name = "checkedGroupBoxTimes";
        this.checkedGroupBoxTimes.Size = new System.Drawing.Size(545, 124);
        this.checkedGroupBoxTimes.TabIndex = 3;
        this.checkedGroupBoxTimes.TabStop = false;
        this.checkedGroupBoxTimes.Text = "Currency's custom market times";
        // 
        // tableLayoutPanel2
        // 
        this.tableLayoutPanel2.AutoSize = true;
        this.tableLayoutPanel2.ColumnCount = 3;
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel2.Controls.Add(this.labelWorkingDays, 0, 3);
        this.tableLayoutPanel2.Controls.Add(this.labelCloseTime, 0, 1);
        this.tableLayoutPanel2.Controls.Add(this.labelOpenTime, 0, 0);
        this.tableLayoutPanel2.Controls.Add(this.dateTimePickerOpenTime, 1, 0);
        this.tableLayoutPanel2.Controls.Add(this.dateTimePickerCloseTime, 1, 1);
        this.tableLayoutPanel2.Controls.Add(this.horizontalCheckedListBoxWorkingDays, 1, 3);
        this.tableLayoutPanel2.Controls.Add(this.labelHolidays, 0, 2);
        this.tableLayoutPanel2.Controls.Add(this.comboBoxHolidays, 1, 2);
        this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 19);
        this.tableLayoutPanel2.Name = "tableLayoutPanel2";
        this.tableLayoutPanel2.RowCount = 4;
        this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel2.Size = new System.Drawing.Size(539, 102);
        this.tableLayoutPanel2.TabIndex = 1;
        // 
        // labelWorkingDays
        // 
        this.labelWorkingDays.AutoSize = true;
        this.labelWorkingDays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelWorkingDays.Location = new System.Drawing.Point(3, 87);
        this.labelWorkingDays.Name = "labelWorkingDays";
        this.labelWorkingDays.Size = new System.Drawing.Size(82, 15);
        this.labelWorkingDays.TabIndex = 6;
        this.labelWorkingDays.Text = "Working days:";
        this.labelWorkingDays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCloseTime
        // 
        this.labelCloseTime.AutoSize = true;
        this.labelCloseTime.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelCloseTime.Location = new System.Drawing.Point(3, 29);
        this.labelCloseTime.Name = "labelCloseTime";
        this.labelCloseTime.Size = new System.Drawing.Size(82, 29);
        this.labelCloseTime.TabIndex = 5;
        this.labelCloseTime.Text = "Close time:";
        this.labelCloseTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelOpenTime
        // 
        this.labelOpenTime.AutoSize = true;
        this.labelOpenTime.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelOpenTime.Location = new System.Drawing.Point(3, 0);
        this.labelOpenTime.Name = "labelOpenTime";
        this.labelOpenTime.Size = new System.Drawing.Size(82, 29);
        this.labelOpenTime.TabIndex = 4;
        this.labelOpenTime.Text = "Open time:";
        this.labelOpenTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // dateTimePickerOpenTime
        // 
        this.dateTimePickerOpenTime.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dateTimePickerOpenTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dateTimePickerOpenTime.Location = new System.Drawing.Point(91, 3);
        this.dateTimePickerOpenTime.Name = "dateTimePickerOpenTime";
        this.dateTimePickerOpenTime.ShowUpDown = true;
        this.dateTimePickerOpenTime.Size = new System.Drawing.Size(150, 23);
        this.dateTimePickerOpenTime.TabIndex = 8;
        this.dateTimePickerOpenTime.Value = new System.DateTime(2021, 12, 8, 8, 0, 0, 0);
        // 
        // dateTimePickerCloseTime
        // 
        this.dateTimePickerCloseTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dateTimePickerCloseTime.Location = new System.Drawing.Point(91, 32);
        this.dateTimePickerCloseTime.Name = "dateTimePickerCloseTime";
        this.dateTimePickerCloseTime.ShowUpDown = true;
        this.dateTimePickerCloseTime.Size = new System.Drawing.Size(150, 23);
        this.dateTimePickerCloseTime.TabIndex = 9;
        this.dateTimePickerCloseTime.Value = new System.DateTime(2021, 12, 8, 16, 0, 0, 0);
        // 
        // horizontalCheckedListBoxWorkingDays
        // 
        this.horizontalCheckedListBoxWorkingDays.AutoSize = true;
        this.tableLayoutPanel2.SetColumnSpan(this.horizontalCheckedListBoxWorkingDays, 2);
        this.horizontalCheckedListBoxWorkingDays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.horizontalCheckedListBoxWorkingDays.Location = new System.Drawing.Point(91, 90);
        this.horizontalCheckedListBoxWorkingDays.Name = "horizontalCheckedListBoxWorkingDays";
        this.horizontalCheckedListBoxWorkingDays.Size = new System.Drawing.Size(445, 9);
        this.horizontalCheckedListBoxWorkingDays.TabIndex = 10;
        // 
        // labelHolidays
        // 
        this.labelHolidays.AutoSize = true;
        this.labelHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelHolidays.Location = new System.Drawing.Point(3, 58);
        this.labelHolidays.Name = "labelHolidays";
        this.labelHolidays.Size = new System.Drawing.Size(82, 29);
        this.labelHolidays.TabIndex = 11;
        this.labelHolidays.Text = "Holidays:";
        this.labelHolidays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // comboBoxHolidays
        // 
        this.comboBoxHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.comboBoxHolidays.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxHolidays.FormattingEnabled = true;
        this.comboBoxHolidays.Location = new System.Drawing.Point(91, 61);
        this.comboBoxHolidays.Name = "comboBoxHolidays";
        this.comboBoxHolidays.Size = new System.Drawing.Size(150, 23);
        this.comboBoxHolidays.TabIndex = 12;
        // 
        // panelWrapper
        // 
        this.panelWrapper.AutoScroll = true;
        this.panelWrapper.AutoScrollMinSize = new System.Drawing.Size(540, 380);
        this.panelWrapper.Controls.Add(this.panelHistory);
        this.panelWrapper.Controls.Add(this.checkedGroupBoxTimes);
        this.panelWrapper.Controls.Add(this.panelBasicInfo);
        this.panelWrapper.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelWrapper.Location = new System.Drawing.Point(0, 0);
        this.panelWrapper.Name = "panelWrapper";
        this.panelWrapper.Size = new System.Drawing.Size(545, 386);
        this.panelWrapper.TabIndex = 4;
        // 
        // CurrencyDetailScreen
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panelWrapper);
        this.Controls.Add(this.panelButtons);
        this.Name = "CurrencyDetailScreen";
        this.Size = new System.Drawing.Size(545, 428);
        this.panelBasicInfo.ResumeLayout(false);
        this.panelBasicInfo.PerformLayout();
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.panelButtons.ResumeLayout(false);
        this.panelHistory.ResumeLayout(false);
        this.panelHistoryControls.ResumeLayout(false);
        this.tableLayoutPanelHistoryEdit.ResumeLayout(false);
        this.tableLayoutPanelHistoryEdit.PerformLayout();
        this.checkedGroupBoxTimes.ResumeLayout(false);
        this.checkedGroupBoxTimes.PerformLayout();
        this.tableLayoutPanel2.ResumeLayout(false);
        this.tableLayoutPanel2.PerformLayout();
        this.panelWrapper.ResumeLayout(false);
        this.panelWrapper.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.GroupBox panelBasicInfo;
    private System.Windows.Forms.Panel panelButtons;
    private ZaldeTia.UI.Component.MultiLevelDataGridView.MultiLevelDataGridView multiLevelDataGridViewHistory;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label labelShortName;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.TextBox textBoxShortName;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonSave;
    private System.Windows.Forms.GroupBox panelHistory;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelHistoryEdit;
    private System.Windows.Forms.Label labelHistoryDate;
    private System.Windows.Forms.Label labelHistoryPrice;
    private System.Windows.Forms.DateTimePicker dateTimePickerHistoryDate;
    private System.Windows.Forms.Panel panelHistoryControls;
    private System.Windows.Forms.TextBox textBoxHistoryPrice;
    private System.Windows.Forms.Button buttonHistoryAdd;
    private System.Windows.Forms.Button buttonHistoryUpdate;
    private System.Windows.Forms.Button buttonHistoryDelete;
    private ZaldeTia.UI.Component.CheckedGroupBox checkedGroupBoxTimes;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.Label labelWorkingDays;
    private System.Windows.Forms.Label labelCloseTime;
    private System.Windows.Forms.Label labelOpenTime;
    private System.Windows.Forms.DateTimePicker dateTimePickerOpenTime;
    private System.Windows.Forms.DateTimePicker dateTimePickerCloseTime;
    private ZaldeTia.UI.Component.HorizontalCheckedListBox horizontalCheckedListBoxWorkingDays;
    private System.Windows.Forms.Label labelHolidays;
    private System.Windows.Forms.ComboBox comboBoxHolidays;
    private System.Windows.Forms.Button buttonDownloaderSettings;
    private System.Windows.Forms.Panel panelWrapper;
}
