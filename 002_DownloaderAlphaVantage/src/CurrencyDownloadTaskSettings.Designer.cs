namespace Downloader.AlphaVantage;

partial class CurrencyDownloadTaskSettings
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
		this.labelCurrencyShortName = new System.Windows.Forms.Label();
		this.textBoxCurrencyShortName = new System.Windows.Forms.TextBox();
		this.buttonSearch = new System.Windows.Forms.Button();
		this.labelWarningApiKey = new System.Windows.Forms.Label();
		this.labelWarningReferenceCurrency = new System.Windows.Forms.Label();
		this.tableLayoutPanelSettings.SuspendLayout();
		this.SuspendLayout();
		// 
		// tableLayoutPanelSettings
		// 
		this.tableLayoutPanelSettings.ColumnCount = 3;
		this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tableLayoutPanelSettings.Controls.Add(this.labelCurrencyShortName, 0, 2);
		this.tableLayoutPanelSettings.Controls.Add(this.textBoxCurrencyShortName, 1, 2);
		this.tableLayoutPanelSettings.Controls.Add(this.buttonSearch, 2, 2);
		this.tableLayoutPanelSettings.Controls.Add(this.labelWarningApiKey, 0, 0);
		this.tableLayoutPanelSettings.Controls.Add(this.labelWarningReferenceCurrency, 0, 1);
		this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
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
		// labelCurrencyShortName
		// 
		this.labelCurrencyShortName.AutoSize = true;
		this.labelCurrencyShortName.Dock = System.Windows.Forms.DockStyle.Fill;
		this.labelCurrencyShortName.Location = new System.Drawing.Point(3, 40);
		this.labelCurrencyShortName.Name = "labelCurrencyShortName";
		this.labelCurrencyShortName.Size = new System.Drawing.Size(184, 31);
		this.labelCurrencyShortName.TabIndex = 0;
		this.labelCurrencyShortName.Text = "Currency\'s short name (e.g. USD):";
		this.labelCurrencyShortName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// textBoxCurrencyShortName
		// 
		this.textBoxCurrencyShortName.Dock = System.Windows.Forms.DockStyle.Fill;
		this.textBoxCurrencyShortName.Location = new System.Drawing.Point(193, 43);
		this.textBoxCurrencyShortName.Name = "textBoxCurrencyShortName";
		this.textBoxCurrencyShortName.Size = new System.Drawing.Size(100, 23);
		this.textBoxCurrencyShortName.TabIndex = 1;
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
		this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
		// 
		// labelWarningApiKey
		// 
		this.labelWarningApiKey.AutoSize = true;
		this.tableLayoutPanelSettings.SetColumnSpan(this.labelWarningApiKey, 3);
		this.labelWarningApiKey.Dock = System.Windows.Forms.DockStyle.Fill;
		this.labelWarningApiKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
		this.labelWarningApiKey.ForeColor = System.Drawing.Color.Red;
		this.labelWarningApiKey.Location = new System.Drawing.Point(3, 0);
		this.labelWarningApiKey.Name = "labelWarningApiKey";
		this.labelWarningApiKey.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
		this.labelWarningApiKey.Size = new System.Drawing.Size(519, 20);
		this.labelWarningApiKey.TabIndex = 3;
		this.labelWarningApiKey.Text = "API key for access to Alpha Vantage is not set in application settings!";
		this.labelWarningApiKey.Visible = false;
		// 
		// labelWarningReferenceCurrency
		// 
		this.labelWarningReferenceCurrency.AutoSize = true;
		this.tableLayoutPanelSettings.SetColumnSpan(this.labelWarningReferenceCurrency, 3);
		this.labelWarningReferenceCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
		this.labelWarningReferenceCurrency.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
		this.labelWarningReferenceCurrency.ForeColor = System.Drawing.Color.Red;
		this.labelWarningReferenceCurrency.Location = new System.Drawing.Point(3, 20);
		this.labelWarningReferenceCurrency.Name = "labelWarningReferenceCurrency";
		this.labelWarningReferenceCurrency.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
		this.labelWarningReferenceCurrency.Size = new System.Drawing.Size(519, 20);
		this.labelWarningReferenceCurrency.TabIndex = 4;
		this.labelWarningReferenceCurrency.Text = "Reference currency name is not set for Alpha Vantage in application settings!";
		this.labelWarningReferenceCurrency.Visible = false;
		// 
		// CurrencyDownloadTaskSettings
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.tableLayoutPanelSettings);
		this.Name = "CurrencyDownloadTaskSettings";
		this.Size = new System.Drawing.Size(525, 538);
		this.tableLayoutPanelSettings.ResumeLayout(false);
		this.tableLayoutPanelSettings.PerformLayout();
		this.ResumeLayout(false);

	}

	#endregion
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
	private System.Windows.Forms.Label labelCurrencyShortName;
	private System.Windows.Forms.TextBox textBoxCurrencyShortName;
	private System.Windows.Forms.Button buttonSearch;
	private System.Windows.Forms.Label labelWarningApiKey;
	private System.Windows.Forms.Label labelWarningReferenceCurrency;
}
