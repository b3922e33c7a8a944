namespace Downloader.AlphaVantage;

partial class InstrumentDownloadTaskSettings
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
		this.labelStockName = new System.Windows.Forms.Label();
		this.textBoxStockName = new System.Windows.Forms.TextBox();
		this.buttonSearch = new System.Windows.Forms.Button();
		this.linkSearchHelp = new System.Windows.Forms.LinkLabel();
		this.labelWarningApiKey = new System.Windows.Forms.Label();
		this.tableLayoutPanelSettings.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanelSettings
		// 
		this.tableLayoutPanelSettings.ColumnCount = 3;
		this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tableLayoutPanelSettings.Controls.Add(this.labelStockName, 0, 2);
		this.tableLayoutPanelSettings.Controls.Add(this.textBoxStockName, 1, 2);
		this.tableLayoutPanelSettings.Controls.Add(this.buttonSearch, 2, 2);
		this.tableLayoutPanelSettings.Controls.Add(this.linkSearchHelp, 0, 0);
		this.tableLayoutPanelSettings.Controls.Add(this.labelWarningApiKey, 0, 1);
		this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Top;
		this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
		this.tableLayoutPanelSettings.RowCount = 4;
		this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tableLayoutPanelSettings.Size = new System.Drawing.Size(525, 538);
		this.tableLayoutPanelSettings.TabIndex = 0;
		// 
		// labelStockName
		// 
		this.labelStockName.AutoSize = true;
		this.labelStockName.Dock = System.Windows.Forms.DockStyle.Fill;
		this.labelStockName.Location = new System.Drawing.Point(3, 40);
		this.labelStockName.Name = "labelStockName";
		this.labelStockName.Size = new System.Drawing.Size(184, 31);
		this.labelStockName.TabIndex = 0;
		this.labelStockName.Text = "Instrument\'s ticker symbol (name):";
		this.labelStockName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// textBoxStockName
		// 
		this.textBoxStockName.Dock = System.Windows.Forms.DockStyle.Fill;
		this.textBoxStockName.Location = new System.Drawing.Point(193, 43);
		this.textBoxStockName.Name = "textBoxStockName";
		this.textBoxStockName.Size = new System.Drawing.Size(100, 23);
		this.textBoxStockName.TabIndex = 1;
		// 
		// buttonSearch
		// 
		this.buttonSearch.AutoSize = true;
		this.buttonSearch.Location = new System.Drawing.Point(299, 43);
		this.buttonSearch.Name = "buttonSearch";
		this.buttonSearch.Size = new System.Drawing.Size(52, 25);
		this.buttonSearch.TabIndex = 2;
		this.buttonSearch.Text = "Search";
		this.buttonSearch.UseVisualStyleBackColor = true;
		this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_ClickAsync);
		// 
		// linkSearchHelp
		// 
		this.tableLayoutPanelSettings.SetColumnSpan(this.linkSearchHelp, 2);
		this.linkSearchHelp.Location = new System.Drawing.Point(3, 0);
		this.linkSearchHelp.Name = "linkSearchHelp";
		this.linkSearchHelp.Size = new System.Drawing.Size(291, 15);
		this.linkSearchHelp.TabIndex = 3;
		this.linkSearchHelp.TabStop = true;
		this.linkSearchHelp.Text = "How to find correct instrument\'s ticker symbol in Alpha Vantage?";
		// 
		// labelWarningApiKey
		// 
		this.labelWarningApiKey.AutoSize = true;
		this.tableLayoutPanelSettings.SetColumnSpan(this.labelWarningApiKey, 3);
		this.labelWarningApiKey.Dock = System.Windows.Forms.DockStyle.Fill;
		this.labelWarningApiKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
		this.labelWarningApiKey.ForeColor = System.Drawing.Color.Red;
		this.labelWarningApiKey.Location = new System.Drawing.Point(3, 20);
		this.labelWarningApiKey.Name = "labelWarningApiKey";
		this.labelWarningApiKey.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
		this.labelWarningApiKey.Size = new System.Drawing.Size(519, 20);
		this.labelWarningApiKey.TabIndex = 4;
		this.labelWarningApiKey.Text = "API key for access to Alpha Vantage is not set in application settings. You can st" +
	"ill download intrument\'s value and search results will be limited.";
		this.labelWarningApiKey.Visible = false;
		// 
		// InstrumentDownloadTaskSettings
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.tableLayoutPanelSettings);
		this.Name = "InstrumentDownloadTaskSettings";
		this.Size = new System.Drawing.Size(525, 538);
		this.tableLayoutPanelSettings.ResumeLayout(false);
		this.tableLayoutPanelSettings.PerformLayout();
		this.ResumeLayout(false);

	}

	#endregion
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
	private System.Windows.Forms.Label labelStockName;
	private System.Windows.Forms.TextBox textBoxStockName;
	private System.Windows.Forms.Button buttonSearch;
	private System.Windows.Forms.LinkLabel linkSearchHelp;
	private System.Windows.Forms.Label labelWarningApiKey;
}
