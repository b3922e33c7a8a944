namespace Downloader.StockDataOrg
{
    partial class DownloadTaskSettings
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
            this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
            this.labelWarningReferenceCurrency = new System.Windows.Forms.Label();
            this.labelWarningApiKey = new System.Windows.Forms.Label();
            this.labelSymbol = new System.Windows.Forms.Label();
            this.textBoxSymbol = new System.Windows.Forms.TextBox();
            this.buttonSearch = new System.Windows.Forms.Button();
            this.labelInfoCurrencyIntraday = new System.Windows.Forms.Label();
            this.tableLayoutPanelSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelSettings
            // 
            this.tableLayoutPanelSettings.ColumnCount = 4;
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSettings.Controls.Add(this.labelWarningReferenceCurrency, 0, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.labelWarningApiKey, 0, 1);
            this.tableLayoutPanelSettings.Controls.Add(this.labelSymbol, 0, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.textBoxSymbol, 1, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.buttonSearch, 2, 3);
            this.tableLayoutPanelSettings.Controls.Add(this.labelInfoCurrencyIntraday, 0, 0);
            this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            this.tableLayoutPanelSettings.RowCount = 5;
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelSettings.Size = new System.Drawing.Size(486, 442);
            this.tableLayoutPanelSettings.TabIndex = 0;
            // 
            // labelWarningReferenceCurrency
            // 
            this.labelWarningReferenceCurrency.AutoSize = true;
            this.tableLayoutPanelSettings.SetColumnSpan(this.labelWarningReferenceCurrency, 4);
            this.labelWarningReferenceCurrency.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelWarningReferenceCurrency.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.labelWarningReferenceCurrency.ForeColor = System.Drawing.Color.Red;
            this.labelWarningReferenceCurrency.Location = new System.Drawing.Point(3, 20);
            this.labelWarningReferenceCurrency.Name = "labelWarningReferenceCurrency";
            this.labelWarningReferenceCurrency.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.labelWarningReferenceCurrency.Size = new System.Drawing.Size(480, 20);
            this.labelWarningReferenceCurrency.TabIndex = 5;
            this.labelWarningReferenceCurrency.Text = "Reference currency name is not set for StockData in application settings!";
            this.labelWarningReferenceCurrency.Visible = false;
            // 
            // labelWarningApiKey
            // 
            this.labelWarningApiKey.AutoSize = true;
            this.tableLayoutPanelSettings.SetColumnSpan(this.labelWarningApiKey, 4);
            this.labelWarningApiKey.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelWarningApiKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.labelWarningApiKey.ForeColor = System.Drawing.Color.Red;
            this.labelWarningApiKey.Location = new System.Drawing.Point(3, 40);
            this.labelWarningApiKey.Name = "labelWarningApiKey";
            this.labelWarningApiKey.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.labelWarningApiKey.Size = new System.Drawing.Size(480, 20);
            this.labelWarningApiKey.TabIndex = 4;
            this.labelWarningApiKey.Text = "API key for access to StockData is not set in application settings!";
            this.labelWarningApiKey.Visible = false;
            // 
            // labelSymbol
            // 
            this.labelSymbol.AutoSize = true;
            this.labelSymbol.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelSymbol.Location = new System.Drawing.Point(3, 60);
            this.labelSymbol.Name = "labelSymbol";
            this.labelSymbol.Size = new System.Drawing.Size(104, 29);
            this.labelSymbol.TabIndex = 0;
            this.labelSymbol.Text = "Symbol (e.g. IBM):";
            this.labelSymbol.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxSymbol
            // 
            this.textBoxSymbol.Location = new System.Drawing.Point(113, 63);
            this.textBoxSymbol.Name = "textBoxSymbol";
            this.textBoxSymbol.Size = new System.Drawing.Size(100, 23);
            this.textBoxSymbol.TabIndex = 1;
            // 
            // buttonSearch
            // 
            this.buttonSearch.Location = new System.Drawing.Point(219, 63);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(75, 23);
            this.buttonSearch.TabIndex = 2;
            this.buttonSearch.Text = "Search";
            this.buttonSearch.UseVisualStyleBackColor = true;
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // labelInfoCurrencyIntraday
            // 
            this.labelInfoCurrencyIntraday.AutoSize = true;
            this.tableLayoutPanelSettings.SetColumnSpan(this.labelInfoCurrencyIntraday, 4);
            this.labelInfoCurrencyIntraday.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelInfoCurrencyIntraday.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.labelInfoCurrencyIntraday.Location = new System.Drawing.Point(3, 0);
            this.labelInfoCurrencyIntraday.Name = "labelInfoCurrencyIntraday";
            this.labelInfoCurrencyIntraday.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.labelInfoCurrencyIntraday.Size = new System.Drawing.Size(480, 20);
            this.labelInfoCurrencyIntraday.TabIndex = 6;
            this.labelInfoCurrencyIntraday.Text = "(Intraday resolution is not supported for currencies by StockData.org)";
            this.labelInfoCurrencyIntraday.Visible = false;
            // 
            // DownloadTaskSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelSettings);
            this.Name = "DownloadTaskSettings";
            this.Size = new System.Drawing.Size(486, 442);
            this.tableLayoutPanelSettings.ResumeLayout(false);
            this.tableLayoutPanelSettings.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayoutPanelSettings;
        private Label labelSymbol;
        private TextBox textBoxSymbol;
        private Button buttonSearch;
        private Label labelWarningApiKey;
        private Label labelWarningReferenceCurrency;
        private Label labelInfoCurrencyIntraday;
    }
}
