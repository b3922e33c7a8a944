namespace ZaldeTia.UI.Screen
{
    partial class HolidayGroupDetailScreen
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            UI.Component.MultiLevelDataGridView.TableConfig tableConfig1 = new UI.Component.MultiLevelDataGridView.TableConfig();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HolidayGroupDetailScreen));
            this.panelBasicInfo = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelName = new System.Windows.Forms.Label();
            this.labelNote = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxNote = new System.Windows.Forms.TextBox();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.multiLevelDataGridViewHolidays = new UI.Component.MultiLevelDataGridView.MultiLevelDataGridView();
            this.panelDays = new System.Windows.Forms.GroupBox();
            this.panelHistoryControls = new System.Windows.Forms.Panel();
            this.tableLayoutPanelHistoryEdit = new System.Windows.Forms.TableLayoutPanel();
            this.buttonClonePrevious = new System.Windows.Forms.Button();
            this.labelHolidayDate = new System.Windows.Forms.Label();
            this.labelHolidayName = new System.Windows.Forms.Label();
            this.dateTimePickerHolidayDate = new System.Windows.Forms.DateTimePicker();
            this.textBoxHolidayName = new System.Windows.Forms.TextBox();
            this.buttonHolidayAdd = new System.Windows.Forms.Button();
            this.buttonHolidayUpdate = new System.Windows.Forms.Button();
            this.buttonHolidayDelete = new System.Windows.Forms.Button();
            this.panelWrapper = new System.Windows.Forms.Panel();
            this.panelBasicInfo.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelDays.SuspendLayout();
            this.panelHistoryControls.SuspendLayout();
            this.tableLayoutPanelHistoryEdit.SuspendLayout();
            this.panelWrapper.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBasicInfo
            // 
            this.panelBasicInfo.Controls.Add(this.tableLayoutPanel1);
            this.panelBasicInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelBasicInfo.Location = new System.Drawing.Point(0, 0);
            this.panelBasicInfo.Name = "panelBasicInfo";
            this.panelBasicInfo.Size = new System.Drawing.Size(620, 112);
            this.panelBasicInfo.TabIndex = 0;
            this.panelBasicInfo.TabStop = false;
            this.panelBasicInfo.Text = "Holidays group basic information";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelNote, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxNote, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 19);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(614, 90);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelName.Location = new System.Drawing.Point(3, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(42, 29);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Name:";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelNote
            // 
            this.labelNote.AutoSize = true;
            this.labelNote.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelNote.Location = new System.Drawing.Point(3, 29);
            this.labelNote.Name = "labelNote";
            this.labelNote.Size = new System.Drawing.Size(42, 56);
            this.labelNote.TabIndex = 2;
            this.labelNote.Text = "Note:";
            this.labelNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            this.textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxName.Location = new System.Drawing.Point(51, 3);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(200, 23);
            this.textBoxName.TabIndex = 1;
            // 
            // textBoxNote
            // 
            this.textBoxNote.Location = new System.Drawing.Point(51, 32);
            this.textBoxNote.Multiline = true;
            this.textBoxNote.Name = "textBoxNote";
            this.textBoxNote.Size = new System.Drawing.Size(200, 50);
            this.textBoxNote.TabIndex = 3;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonSave);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 329);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(620, 42);
            this.panelButtons.TabIndex = 2;
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Location = new System.Drawing.Point(455, 10);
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
            this.buttonCancel.Location = new System.Drawing.Point(536, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // multiLevelDataGridViewHolidays
            // 
            this.multiLevelDataGridViewHolidays.Config = tableConfig1;
            this.multiLevelDataGridViewHolidays.DataGridFiller = null;
            this.multiLevelDataGridViewHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
            this.multiLevelDataGridViewHolidays.Location = new System.Drawing.Point(3, 73);
            this.multiLevelDataGridViewHolidays.MultiSelect = true;
            this.multiLevelDataGridViewHolidays.Name = "multiLevelDataGridViewHolidays";
            this.multiLevelDataGridViewHolidays.SelectedIndices = ((System.Collections.Generic.IList<int>)(resources.GetObject("multiLevelDataGridViewHolidays.SelectedIndices")));
            this.multiLevelDataGridViewHolidays.Size = new System.Drawing.Size(614, 141);
            this.multiLevelDataGridViewHolidays.TabIndex = 1;
            this.multiLevelDataGridViewHolidays.SelectionChanged += new System.EventHandler<UI.Component.MultiLevelDataGridView.MultiLevelDataGridViewMultipleRowEventArgs>(this.multiLevelDataGridViewHolidays_SelectionChanged);
            this.multiLevelDataGridViewHolidays.ColumnWidthChanged += new System.EventHandler<System.Windows.Forms.DataGridViewColumnEventArgs>(this.multiLevelDataGridViewHolidays_ColumnWidthChanged);
            // 
            // panelDays
            // 
            this.panelDays.Controls.Add(this.multiLevelDataGridViewHolidays);
            this.panelDays.Controls.Add(this.panelHistoryControls);
            this.panelDays.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDays.Location = new System.Drawing.Point(0, 112);
            this.panelDays.Name = "panelDays";
            this.panelDays.Size = new System.Drawing.Size(620, 217);
            this.panelDays.TabIndex = 1;
            this.panelDays.TabStop = false;
            this.panelDays.Text = "Holidays";
            // 
            // panelHistoryControls
            // 
            this.panelHistoryControls.Controls.Add(this.tableLayoutPanelHistoryEdit);
            this.panelHistoryControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHistoryControls.Location = new System.Drawing.Point(3, 19);
            this.panelHistoryControls.Name = "panelHistoryControls";
            this.panelHistoryControls.Padding = new System.Windows.Forms.Padding(5);
            this.panelHistoryControls.Size = new System.Drawing.Size(614, 54);
            this.panelHistoryControls.TabIndex = 0;
            // 
            // tableLayoutPanelHistoryEdit
            // 
            this.tableLayoutPanelHistoryEdit.ColumnCount = 7;
            this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelHistoryEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.buttonClonePrevious, 5, 1);
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.labelHolidayDate, 1, 0);
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.labelHolidayName, 0, 0);
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.dateTimePickerHolidayDate, 1, 1);
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.textBoxHolidayName, 0, 1);
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.buttonHolidayAdd, 2, 1);
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.buttonHolidayUpdate, 3, 1);
            this.tableLayoutPanelHistoryEdit.Controls.Add(this.buttonHolidayDelete, 4, 1);
            this.tableLayoutPanelHistoryEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelHistoryEdit.Location = new System.Drawing.Point(5, 5);
            this.tableLayoutPanelHistoryEdit.Name = "tableLayoutPanelHistoryEdit";
            this.tableLayoutPanelHistoryEdit.RowCount = 2;
            this.tableLayoutPanelHistoryEdit.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelHistoryEdit.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelHistoryEdit.Size = new System.Drawing.Size(604, 44);
            this.tableLayoutPanelHistoryEdit.TabIndex = 0;
            // 
            // buttonClonePrevious
            // 
            this.buttonClonePrevious.Location = new System.Drawing.Point(451, 18);
            this.buttonClonePrevious.Name = "buttonClonePrevious";
            this.buttonClonePrevious.Size = new System.Drawing.Size(129, 23);
            this.buttonClonePrevious.TabIndex = 7;
            this.buttonClonePrevious.Text = "Clone previous year";
            this.buttonClonePrevious.UseVisualStyleBackColor = true;
            this.buttonClonePrevious.Click += new System.EventHandler(this.buttonClonePrevious_Click);
            // 
            // labelHolidayDate
            // 
            this.labelHolidayDate.AutoSize = true;
            this.labelHolidayDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelHolidayDate.Location = new System.Drawing.Point(109, 0);
            this.labelHolidayDate.Name = "labelHolidayDate";
            this.labelHolidayDate.Size = new System.Drawing.Size(93, 15);
            this.labelHolidayDate.TabIndex = 2;
            this.labelHolidayDate.Text = "Date:";
            this.labelHolidayDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelHolidayName
            // 
            this.labelHolidayName.AutoSize = true;
            this.labelHolidayName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelHolidayName.Location = new System.Drawing.Point(3, 0);
            this.labelHolidayName.Name = "labelHolidayName";
            this.labelHolidayName.Size = new System.Drawing.Size(100, 15);
            this.labelHolidayName.TabIndex = 0;
            this.labelHolidayName.Text = "Name:";
            this.labelHolidayName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dateTimePickerHolidayDate
            // 
            this.dateTimePickerHolidayDate.CustomFormat = "";
            this.dateTimePickerHolidayDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerHolidayDate.Location = new System.Drawing.Point(109, 18);
            this.dateTimePickerHolidayDate.Name = "dateTimePickerHolidayDate";
            this.dateTimePickerHolidayDate.Size = new System.Drawing.Size(93, 23);
            this.dateTimePickerHolidayDate.TabIndex = 3;
            // 
            // textBoxHolidayName
            // 
            this.textBoxHolidayName.Location = new System.Drawing.Point(3, 18);
            this.textBoxHolidayName.Name = "textBoxHolidayName";
            this.textBoxHolidayName.Size = new System.Drawing.Size(100, 23);
            this.textBoxHolidayName.TabIndex = 1;
            this.textBoxHolidayName.Enter += new System.EventHandler(this.textBoxHolidayName_Enter);
            // 
            // buttonHolidayAdd
            // 
            this.buttonHolidayAdd.Location = new System.Drawing.Point(208, 18);
            this.buttonHolidayAdd.Name = "buttonHolidayAdd";
            this.buttonHolidayAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonHolidayAdd.TabIndex = 4;
            this.buttonHolidayAdd.Text = "Add new";
            this.buttonHolidayAdd.UseVisualStyleBackColor = true;
            this.buttonHolidayAdd.Click += new System.EventHandler(this.buttonHolidayAdd_Click);
            // 
            // buttonHolidayUpdate
            // 
            this.buttonHolidayUpdate.Location = new System.Drawing.Point(289, 18);
            this.buttonHolidayUpdate.Name = "buttonHolidayUpdate";
            this.buttonHolidayUpdate.Size = new System.Drawing.Size(75, 23);
            this.buttonHolidayUpdate.TabIndex = 5;
            this.buttonHolidayUpdate.Text = "Modify";
            this.buttonHolidayUpdate.UseVisualStyleBackColor = true;
            this.buttonHolidayUpdate.Click += new System.EventHandler(this.buttonHolidayUpdate_Click);
            // 
            // buttonHolidayDelete
            // 
            this.buttonHolidayDelete.Location = new System.Drawing.Point(370, 18);
            this.buttonHolidayDelete.Name = "buttonHolidayDelete";
            this.buttonHolidayDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonHolidayDelete.TabIndex = 6;
            this.buttonHolidayDelete.Text = "Delete";
            this.buttonHolidayDelete.UseVisualStyleBackColor = true;
            this.buttonHolidayDelete.Click += new System.EventHandler(this.buttonHolidayDelete_Click);
            // 
            // panelWrapper
            // 
            this.panelWrapper.AutoScroll = true;
            this.panelWrapper.AutoScrollMinSize = new System.Drawing.Size(610, 300);
            this.panelWrapper.Controls.Add(this.panelDays);
            this.panelWrapper.Controls.Add(this.panelBasicInfo);
            this.panelWrapper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWrapper.Location = new System.Drawing.Point(0, 0);
            this.panelWrapper.Name = "panelWrapper";
            this.panelWrapper.Size = new System.Drawing.Size(620, 329);
            this.panelWrapper.TabIndex = 3;
            // 
            // HolidayGroupDetailScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelWrapper);
            this.Controls.Add(this.panelButtons);
            this.Name = "HolidayGroupDetailScreen";
            this.Size = new System.Drawing.Size(620, 371);
            this.panelBasicInfo.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.panelDays.ResumeLayout(false);
            this.panelHistoryControls.ResumeLayout(false);
            this.tableLayoutPanelHistoryEdit.ResumeLayout(false);
            this.tableLayoutPanelHistoryEdit.PerformLayout();
            this.panelWrapper.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox panelBasicInfo;
        private System.Windows.Forms.Panel panelButtons;
        private UI.Component.MultiLevelDataGridView.MultiLevelDataGridView multiLevelDataGridViewHolidays;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelNote;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.TextBox textBoxNote;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.GroupBox panelDays;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelHistoryEdit;
        private System.Windows.Forms.Label labelHolidayDate;
        private System.Windows.Forms.Label labelHolidayName;
        private System.Windows.Forms.DateTimePicker dateTimePickerHolidayDate;
        private System.Windows.Forms.Panel panelHistoryControls;
        private System.Windows.Forms.TextBox textBoxHolidayName;
        private System.Windows.Forms.Button buttonHolidayAdd;
        private System.Windows.Forms.Button buttonHolidayUpdate;
        private System.Windows.Forms.Button buttonHolidayDelete;
        private System.Windows.Forms.Button buttonClonePrevious;
        private System.Windows.Forms.Panel panelWrapper;
    }
}
