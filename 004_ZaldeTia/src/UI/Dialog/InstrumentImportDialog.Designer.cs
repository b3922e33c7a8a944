namespace ZaldeTia.UI.Dialog
{
    partial class InstrumentImportDialog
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
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.tableLayoutPanelSearch = new System.Windows.Forms.TableLayoutPanel();
            this.comboBoxSource = new System.Windows.Forms.ComboBox();
            this.textBoxSearch = new System.Windows.Forms.TextBox();
            this.comboBoxMarket = new System.Windows.Forms.ComboBox();
            this.comboBoxCurrency = new System.Windows.Forms.ComboBox();
            this.buttonSearch = new System.Windows.Forms.Button();
            this.panelSearchResults = new System.Windows.Forms.Panel();
            this.listViewSearchResults = new System.Windows.Forms.ListView();
            this.panelControls = new System.Windows.Forms.Panel();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panelSumnary = new System.Windows.Forms.Panel();
            this.flowLayoutPanelTaskCheckboxes = new System.Windows.Forms.FlowLayoutPanel();
            this.checkBoxDailyTask = new System.Windows.Forms.CheckBox();
            this.checkBoxIntraDayTask = new System.Windows.Forms.CheckBox();
            this.labelInstrumentPreview = new System.Windows.Forms.Label();
            System.Windows.Forms.ColumnHeader columnHeaderShortName = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeaderName = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.Label labelSource = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelSearch = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelMarket = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelCurrency = new System.Windows.Forms.Label();
            this.tableLayoutPanelSearch.SuspendLayout();
            this.panelSearchResults.SuspendLayout();
            this.panelControls.SuspendLayout();
            this.panelSumnary.SuspendLayout();
            this.flowLayoutPanelTaskCheckboxes.SuspendLayout();
            this.SuspendLayout();
            // 
            // columnHeaderShortName
            // 
            columnHeaderShortName.Text = "Short Name";
            columnHeaderShortName.Width = 75;
            // 
            // columnHeaderName
            // 
            columnHeaderName.Text = "Name";
            columnHeaderName.Width = 44;
            // 
            // columnHeaderDescription
            // 
            columnHeaderDescription.Text = "Description";
            columnHeaderDescription.Width = 200;
            // 
            // labelSource
            // 
            labelSource.AutoSize = true;
            labelSource.Dock = System.Windows.Forms.DockStyle.Fill;
            labelSource.Location = new System.Drawing.Point(3, 0);
            labelSource.Name = "labelSource";
            labelSource.Size = new System.Drawing.Size(105, 29);
            labelSource.TabIndex = 0;
            labelSource.Text = "Source:";
            labelSource.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelSearch
            // 
            labelSearch.AutoSize = true;
            labelSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            labelSearch.Location = new System.Drawing.Point(3, 29);
            labelSearch.Name = "labelSearch";
            labelSearch.Size = new System.Drawing.Size(105, 29);
            labelSearch.TabIndex = 2;
            labelSearch.Text = "Instrument search:";
            labelSearch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMarket
            // 
            labelMarket.AutoSize = true;
            labelMarket.Dock = System.Windows.Forms.DockStyle.Fill;
            labelMarket.Location = new System.Drawing.Point(3, 58);
            labelMarket.Name = "labelMarket";
            labelMarket.Size = new System.Drawing.Size(105, 29);
            labelMarket.TabIndex = 4;
            labelMarket.Text = "Market:";
            labelMarket.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelCurrency
            // 
            labelCurrency.AutoSize = true;
            labelCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
            labelCurrency.Location = new System.Drawing.Point(3, 87);
            labelCurrency.Name = "labelCurrency";
            labelCurrency.Size = new System.Drawing.Size(105, 29);
            labelCurrency.TabIndex = 6;
            labelCurrency.Text = "Currency:";
            labelCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanelSearch
            // 
            this.tableLayoutPanelSearch.AutoSize = true;
            this.tableLayoutPanelSearch.ColumnCount = 3;
            this.tableLayoutPanelSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSearch.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSearch.Controls.Add(labelSource, 0, 0);
            this.tableLayoutPanelSearch.Controls.Add(labelSearch, 0, 1);
            this.tableLayoutPanelSearch.Controls.Add(labelMarket, 0, 2);
            this.tableLayoutPanelSearch.Controls.Add(labelCurrency, 0, 3);
            this.tableLayoutPanelSearch.Controls.Add(this.comboBoxSource, 1, 0);
            this.tableLayoutPanelSearch.Controls.Add(this.textBoxSearch, 1, 1);
            this.tableLayoutPanelSearch.Controls.Add(this.comboBoxMarket, 1, 2);
            this.tableLayoutPanelSearch.Controls.Add(this.comboBoxCurrency, 1, 3);
            this.tableLayoutPanelSearch.Controls.Add(this.buttonSearch, 1, 4);
            this.tableLayoutPanelSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelSearch.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSearch.Name = "tableLayoutPanelSearch";
            this.tableLayoutPanelSearch.RowCount = 5;
            this.tableLayoutPanelSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSearch.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSearch.Size = new System.Drawing.Size(584, 145);
            this.tableLayoutPanelSearch.TabIndex = 0;
            // 
            // comboBoxSource
            // 
            this.comboBoxSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSource.FormattingEnabled = true;
            this.comboBoxSource.Location = new System.Drawing.Point(114, 3);
            this.comboBoxSource.Name = "comboBoxSource";
            this.comboBoxSource.Size = new System.Drawing.Size(150, 23);
            this.comboBoxSource.TabIndex = 1;
            this.comboBoxSource.SelectedIndexChanged += new System.EventHandler(this.DownloaderSourceSourceComboBox_SelectedIndexChanged);
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxSearch.Location = new System.Drawing.Point(114, 32);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(150, 23);
            this.textBoxSearch.TabIndex = 3;
            // 
            // comboBoxMarket
            // 
            this.comboBoxMarket.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxMarket.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMarket.FormattingEnabled = true;
            this.comboBoxMarket.Location = new System.Drawing.Point(114, 61);
            this.comboBoxMarket.Name = "comboBoxMarket";
            this.comboBoxMarket.Size = new System.Drawing.Size(150, 23);
            this.comboBoxMarket.TabIndex = 5;
            this.comboBoxMarket.SelectedIndexChanged += new System.EventHandler(this.InstrumentForImportChanged);
            // 
            // comboBoxCurrency
            // 
            this.comboBoxCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxCurrency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCurrency.FormattingEnabled = true;
            this.comboBoxCurrency.Location = new System.Drawing.Point(114, 90);
            this.comboBoxCurrency.Name = "comboBoxCurrency";
            this.comboBoxCurrency.Size = new System.Drawing.Size(150, 23);
            this.comboBoxCurrency.TabIndex = 7;
            this.comboBoxCurrency.SelectedIndexChanged += new System.EventHandler(this.InstrumentForImportChanged);
            // 
            // buttonSearch
            // 
            this.buttonSearch.Location = new System.Drawing.Point(114, 119);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(75, 23);
            this.buttonSearch.TabIndex = 8;
            this.buttonSearch.Text = "Search";
            this.buttonSearch.UseVisualStyleBackColor = true;
            this.buttonSearch.Click += new System.EventHandler(this.SearchButton_Click);
            // 
            // panelSearchResults
            // 
            this.panelSearchResults.Controls.Add(this.listViewSearchResults);
            this.panelSearchResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSearchResults.Location = new System.Drawing.Point(0, 145);
            this.panelSearchResults.Name = "panelSearchResults";
            this.panelSearchResults.Size = new System.Drawing.Size(584, 338);
            this.panelSearchResults.TabIndex = 1;
            // 
            // listViewSearchResults
            // 
            this.listViewSearchResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeaderShortName,
            columnHeaderName,
            columnHeaderDescription});
            this.listViewSearchResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewSearchResults.FullRowSelect = true;
            this.listViewSearchResults.LabelWrap = false;
            this.listViewSearchResults.Location = new System.Drawing.Point(0, 0);
            this.listViewSearchResults.MultiSelect = false;
            this.listViewSearchResults.Name = "listViewSearchResults";
            this.listViewSearchResults.ShowGroups = false;
            this.listViewSearchResults.Size = new System.Drawing.Size(584, 338);
            this.listViewSearchResults.TabIndex = 0;
            this.listViewSearchResults.UseCompatibleStateImageBehavior = false;
            this.listViewSearchResults.View = System.Windows.Forms.View.Details;
            this.listViewSearchResults.SelectedIndexChanged += new System.EventHandler(this.InstrumentForImportChanged);
            // 
            // panelControls
            // 
            this.panelControls.Controls.Add(this.buttonImport);
            this.panelControls.Controls.Add(this.buttonCancel);
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControls.Location = new System.Drawing.Point(0, 533);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(584, 42);
            this.panelControls.TabIndex = 3;
            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonImport.Location = new System.Drawing.Point(416, 10);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(75, 23);
            this.buttonImport.TabIndex = 0;
            this.buttonImport.Text = "Import";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(497, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // panelSumnary
            // 
            this.panelSumnary.AutoSize = true;
            this.panelSumnary.Controls.Add(this.flowLayoutPanelTaskCheckboxes);
            this.panelSumnary.Controls.Add(this.labelInstrumentPreview);
            this.panelSumnary.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelSumnary.Location = new System.Drawing.Point(0, 483);
            this.panelSumnary.Name = "panelSumnary";
            this.panelSumnary.Size = new System.Drawing.Size(584, 50);
            this.panelSumnary.TabIndex = 2;
            // 
            // flowLayoutPanelTaskCheckboxes
            // 
            this.flowLayoutPanelTaskCheckboxes.AutoSize = true;
            this.flowLayoutPanelTaskCheckboxes.Controls.Add(this.checkBoxDailyTask);
            this.flowLayoutPanelTaskCheckboxes.Controls.Add(this.checkBoxIntraDayTask);
            this.flowLayoutPanelTaskCheckboxes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelTaskCheckboxes.Location = new System.Drawing.Point(0, 25);
            this.flowLayoutPanelTaskCheckboxes.Name = "flowLayoutPanelTaskCheckboxes";
            this.flowLayoutPanelTaskCheckboxes.Size = new System.Drawing.Size(584, 25);
            this.flowLayoutPanelTaskCheckboxes.TabIndex = 1;
            // 
            // checkBoxDailyTask
            // 
            this.checkBoxDailyTask.AutoSize = true;
            this.checkBoxDailyTask.Checked = true;
            this.checkBoxDailyTask.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDailyTask.Location = new System.Drawing.Point(3, 3);
            this.checkBoxDailyTask.Name = "checkBoxDailyTask";
            this.checkBoxDailyTask.Size = new System.Drawing.Size(181, 19);
            this.checkBoxDailyTask.TabIndex = 0;
            this.checkBoxDailyTask.Text = "Generate daily download task";
            this.checkBoxDailyTask.UseVisualStyleBackColor = true;
            // 
            // checkBoxIntraDayTask
            // 
            this.checkBoxIntraDayTask.AutoSize = true;
            this.checkBoxIntraDayTask.Checked = true;
            this.checkBoxIntraDayTask.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIntraDayTask.Location = new System.Drawing.Point(190, 3);
            this.checkBoxIntraDayTask.Name = "checkBoxIntraDayTask";
            this.checkBoxIntraDayTask.Size = new System.Drawing.Size(199, 19);
            this.checkBoxIntraDayTask.TabIndex = 1;
            this.checkBoxIntraDayTask.Text = "Generate intraday download task";
            this.checkBoxIntraDayTask.UseVisualStyleBackColor = true;
            // 
            // labelInstrumentPreview
            // 
            this.labelInstrumentPreview.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelInstrumentPreview.Location = new System.Drawing.Point(0, 0);
            this.labelInstrumentPreview.Name = "labelInstrumentPreview";
            this.labelInstrumentPreview.Size = new System.Drawing.Size(584, 25);
            this.labelInstrumentPreview.TabIndex = 0;
            this.labelInstrumentPreview.Text = "No instrument selected";
            this.labelInstrumentPreview.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // InstrumentImportDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelSearchResults);
            this.Controls.Add(this.panelSumnary);
            this.Controls.Add(this.panelControls);
            this.Controls.Add(this.tableLayoutPanelSearch);
            this.Name = "InstrumentImportDialog";
            this.Size = new System.Drawing.Size(584, 575);
            this.tableLayoutPanelSearch.ResumeLayout(false);
            this.tableLayoutPanelSearch.PerformLayout();
            this.panelSearchResults.ResumeLayout(false);
            this.panelControls.ResumeLayout(false);
            this.panelSumnary.ResumeLayout(false);
            this.panelSumnary.PerformLayout();
            this.flowLayoutPanelTaskCheckboxes.ResumeLayout(false);
            this.flowLayoutPanelTaskCheckboxes.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSearch;
        private System.Windows.Forms.Panel panelSearchResults;
        private System.Windows.Forms.Panel panelControls;
        private System.Windows.Forms.Panel panelSumnary;
        private System.Windows.Forms.ListView listViewSearchResults;
        private System.Windows.Forms.Button buttonSearch;
        private System.Windows.Forms.ComboBox comboBoxSource;
        private System.Windows.Forms.TextBox textBoxSearch;
        private System.Windows.Forms.ComboBox comboBoxMarket;
        private System.Windows.Forms.ComboBox comboBoxCurrency;
        private System.Windows.Forms.CheckBox checkBoxIntraDayTask;
        private System.Windows.Forms.CheckBox checkBoxDailyTask;
        private System.Windows.Forms.Label labelInstrumentPreview;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelTaskCheckboxes;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonCancel;
    }
}
