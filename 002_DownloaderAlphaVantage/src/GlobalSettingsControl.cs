/*
 * Lets a user edit the plugin-wide API key and reference currency symbol, which are stored as a
 * JSON object in the host configuration. The two-argument constructor loads the stored values into
 * the text boxes. IsDataChanged and ValidateData check the current text, and Save trims it and
 * writes it back through the config. The search button replaces the currency text with a lookup
 * result, and the link opens the key page in the default browser.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Downloader.AlphaVantage
{
    public class GlobalSettingsControl : UserControl, IPluginSettingsControl
    {
        readonly IPlugin? _plugin;
        readonly IConfig? _config;

        /// <summary>
        /// Loaded once in the constructor and reused by Save, so properties this control does not
        /// edit keep their loaded values when the object is written back.
        /// </summary>
        AlphaVantageConfig _pluginConfig;

        private TableLayoutPanel tableLayoutPanel1 = null!;
        private Label labelApiKey = null!;
        private TextBox textBoxApiKey = null!;
        private Label labelReferenceCurrency = null!;
        private Button buttonReferenceCurrencySearch = null!;
        private TextBox textBoxReferenceCurrency = null!;
        private LinkLabel linkLabelApiKey = null!;

        private System.ComponentModel.IContainer? components = null;

        public UserControl UserControl => this;

        /// <summary>
        /// Leaves plugin and config null; only the two-argument constructor below loads settings.
        /// </summary>
        public GlobalSettingsControl()
        {  
            InitializeComponent();

            _plugin = null;
            _config = null;
            _pluginConfig = null!;
        }

        public GlobalSettingsControl(IPlugin plugin, IConfig config) : this()
        {
            _plugin = plugin;
            _config = config;

            var pluginConfig = config.GetPluginConfig(plugin);
            // When no config is stored for the plugin yet, a default AlphaVantageConfig is used
            // instead.
            _pluginConfig = pluginConfig?.ToObject<AlphaVantageConfig>() ?? new AlphaVantageConfig();
            textBoxApiKey.Text = _pluginConfig.ApiKey;
            textBoxReferenceCurrency.Text = _pluginConfig.ReferenceCurrencySymbol;
        }

        public bool IsDataChanged()
        {
            // Compares raw text with the stored trimmed values, so a saved "USD" against a typed
            // "USD " counts as a change.
            return _pluginConfig.ApiKey != textBoxApiKey.Text || _pluginConfig.ReferenceCurrencySymbol != textBoxReferenceCurrency.Text;
        }

        public void ValidateData()
        {
            if (!IsApiKeyValueValid())
            {
                throw new InvalidInputException("API key can not be empty");
            }
            if (!IsReferenceCurrencySymbolValueValid())
            {
                throw new InvalidInputException("Reference currency's symbol can not be empty");
            }
        }

        private bool IsApiKeyValueValid() => !string.IsNullOrWhiteSpace(textBoxApiKey.Text);
        private bool IsReferenceCurrencySymbolValueValid() => !string.IsNullOrWhiteSpace(textBoxReferenceCurrency.Text);

        /// <summary>
        /// Does no validation itself: whitespace-only input is stored as an empty string rather
        /// than rejected.
        /// </summary>
        public void Save()
        {
            _pluginConfig.ApiKey = IsApiKeyValueValid() ? textBoxApiKey.Text.Trim() : string.Empty;
            _pluginConfig.ReferenceCurrencySymbol = IsReferenceCurrencySymbolValueValid() ? textBoxReferenceCurrency.Text.Trim() : string.Empty;
            _config!.SavePluginConfig(_plugin!, JObject.FromObject(_pluginConfig));
        }

        private async void buttonReferenceCurrencySearch_Click(object sender, EventArgs e)
        {
            var shortName = await Utils.FindCurrencyAsync(textBoxReferenceCurrency.Text);
            textBoxReferenceCurrency.Text = shortName;
        }

        private void linkLabelApiKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // UseShellExecute lets the operating system open the address with the default browser
            // instead of trying to start it as an executable.
            Process.Start(new ProcessStartInfo(@"https://www.alphavantage.co/support/#api-key")
            {
                UseShellExecute = true
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LinkArea(8, 4) covers characters 8 to 11 of "Get key here.", so only the word "here" is
        /// clickable.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            labelApiKey = new Label();
            textBoxApiKey = new TextBox();
            labelReferenceCurrency = new Label();
            buttonReferenceCurrencySearch = new Button();
            textBoxReferenceCurrency = new TextBox();
            linkLabelApiKey = new LinkLabel();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelApiKey, 0, 0);
            tableLayoutPanel1.Controls.Add(textBoxApiKey, 1, 0);
            tableLayoutPanel1.Controls.Add(labelReferenceCurrency, 0, 1);
            tableLayoutPanel1.Controls.Add(buttonReferenceCurrencySearch, 2, 1);
            tableLayoutPanel1.Controls.Add(textBoxReferenceCurrency, 1, 1);
            tableLayoutPanel1.Controls.Add(linkLabelApiKey, 2, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(500, 500);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // labelApiKey
            // 
            labelApiKey.AutoSize = true;
            labelApiKey.Dock = DockStyle.Fill;
            labelApiKey.Location = new Point(3, 0);
            labelApiKey.Name = "labelApiKey";
            labelApiKey.Size = new Size(182, 29);
            labelApiKey.TabIndex = 0;
            labelApiKey.Text = "API key:";
            labelApiKey.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxApiKey
            // 
            textBoxApiKey.Location = new Point(191, 3);
            textBoxApiKey.Name = "textBoxApiKey";
            textBoxApiKey.Size = new Size(200, 23);
            textBoxApiKey.TabIndex = 1;
            // 
            // labelReferenceCurrency
            // 
            labelReferenceCurrency.AutoSize = true;
            labelReferenceCurrency.Dock = DockStyle.Fill;
            labelReferenceCurrency.Location = new Point(3, 29);
            labelReferenceCurrency.Name = "labelReferenceCurrency";
            labelReferenceCurrency.Size = new Size(182, 31);
            labelReferenceCurrency.TabIndex = 2;
            labelReferenceCurrency.Text = "Reference currency's short name:\r\n(e.g. USD)";
            labelReferenceCurrency.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonReferenceCurrencySearch
            // 
            buttonReferenceCurrencySearch.AutoSize = true;
            buttonReferenceCurrencySearch.Location = new Point(397, 32);
            buttonReferenceCurrencySearch.Name = "buttonReferenceCurrencySearch";
            buttonReferenceCurrencySearch.Size = new Size(75, 25);
            buttonReferenceCurrencySearch.TabIndex = 3;
            buttonReferenceCurrencySearch.Text = "Search";
            buttonReferenceCurrencySearch.UseVisualStyleBackColor = true;
            buttonReferenceCurrencySearch.Click += new EventHandler(buttonReferenceCurrencySearch_Click);
            // 
            // textBoxReferenceCurrency
            // 
            textBoxReferenceCurrency.Dock = DockStyle.Fill;
            textBoxReferenceCurrency.Location = new Point(191, 32);
            textBoxReferenceCurrency.Name = "textBoxReferenceCurrency";
            textBoxReferenceCurrency.Size = new Size(200, 23);
            textBoxReferenceCurrency.TabIndex = 4;
            // 
            // linkLabelApiKey
            // 
            linkLabelApiKey.AutoSize = true;
            linkLabelApiKey.Dock = DockStyle.Fill;
            linkLabelApiKey.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            linkLabelApiKey.LinkArea = new LinkArea(8, 4);
            linkLabelApiKey.Location = new Point(397, 0);
            linkLabelApiKey.Name = "linkLabelApiKey";
            linkLabelApiKey.Size = new Size(100, 29);
            linkLabelApiKey.TabIndex = 5;
            linkLabelApiKey.TabStop = true;
            linkLabelApiKey.Text = "Get key here.";
            linkLabelApiKey.TextAlign = ContentAlignment.MiddleLeft;
            linkLabelApiKey.UseCompatibleTextRendering = true;
            linkLabelApiKey.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabelApiKey_LinkClicked);
            // 
            // GlobalSettingsControl
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(tableLayoutPanel1);
            Name = "GlobalSettingsControl";
            Size = new Size(500, 500);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
