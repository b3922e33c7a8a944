/*
 * Edits the single setting of an instrument download task, its symbol, and stores it as JSON in
 * the task's config. The constructor reads both the task config and the plugin-wide config. The
 * plugin-wide config is used only to show a red warning when no API key is set and to pass to the
 * symbol search. The search button queries InstrumentDataDownloader.FindSymbolAsync and reports
 * the outcome in message boxes, changing the text box only on a near-exact match.
 */
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Downloader.AlphaVantage
{
    public class InstrumentDownloadTaskSettings : UserControl, IPluginSettingsControl
    {
        readonly IPlugin? _plugin;
        readonly IConfig? _config;
        readonly IConfig? _globalConfig;

        readonly AlphaVantageConfig? _pluginConfig;
        readonly AlphaVantageTaskConfig? _taskConfig;

        private TableLayoutPanel tableLayoutPanelSettings = null!;
        private Label labelSymbol = null!;
        private TextBox textBoxSymbol = null!;
        private Button buttonSearch = null!;
        private Label labelWarningApiKey = null!;

        private System.ComponentModel.IContainer? components = null;

        public UserControl UserControl => this;

        /// <summary>
        /// Private, so the control can only be created through the three-argument constructor,
        /// which chains here to build the layout first.
        /// </summary>
        private InstrumentDownloadTaskSettings()
        {
            InitializeComponent();

            _plugin = null;
            _config = null;
            _globalConfig = null;
            _pluginConfig = null;
            _taskConfig = null;
        }

        public InstrumentDownloadTaskSettings(IPlugin plugin, IConfig config, IConfig globalConfig)
            : this()
        {
            _plugin = plugin;
            _config = config;
            _globalConfig = globalConfig;
            _taskConfig = CommonUtils.ParseConfig<AlphaVantageTaskConfig>(plugin, config);
            _pluginConfig = CommonUtils.ParseConfig<AlphaVantageConfig>(plugin, globalConfig);

            textBoxSymbol.Text = _taskConfig.Symbol;

            // The warning row stays hidden unless the stored API key is blank.
            if (string.IsNullOrWhiteSpace(_pluginConfig!.ApiKey))
                labelWarningApiKey.Visible = true;
        }

        public bool IsDataChanged()
        {
            // Compares raw text, so trailing spaces the user typed count as a change even though
            // Save trims them.
            return textBoxSymbol.Text != _taskConfig!.Symbol;
        }

        public void ValidateData()
        {
            if (string.IsNullOrWhiteSpace(textBoxSymbol.Text))
            {
                throw new InvalidInputException("Symbol can not be empty");
            }
        }

        public void Save()
        {
            // Builds a fresh object holding only the trimmed symbol rather than updating the
            // loaded task config.
            var config = new AlphaVantageTaskConfig()
            {
                Symbol = textBoxSymbol.Text.Trim(),
            };
            _config!.SavePluginConfig(_plugin!, JObject.FromObject(config));
        }

        private async void buttonSearch_Click(object? sender, EventArgs e)
        {
            var symbol = await FindSymbolAsync(textBoxSymbol.Text);
            textBoxSymbol.Text = symbol;
        }

        /// <summary>
        /// Any failure offers Retry, which repeats the same search by calling itself, while Cancel
        /// keeps the typed text. Only the first match is taken, and only when its score is at least
        /// 0.999, which treats scores within 0.001 of 1 as exact. Otherwise up to ten matches are
        /// listed and the text is left unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task<string> FindSymbolAsync(string text)
        {
            InstrumentDataDownloader.SymbolResult[] symbols;
            try
            {
                symbols = await InstrumentDataDownloader.FindSymbolAsync(text, _plugin!, _globalConfig!);
            }
            catch (Exception ex)
            {
                var result = MessageBox.Show($"An error occurred while performing the search: {ex.Message}",
                    "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                if (result == DialogResult.Retry)
                    return await FindSymbolAsync(text);
                return text;
            }
            if (symbols.Length == 0)
            {
                MessageBox.Show($"Symbol '{text}' was not found.", "Symbol not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return text;
            }
            else if (symbols[0].MatchScore >= 0.999f)
            {
                MessageBox.Show($"Symbol found:\n{symbols[0].Name} ({symbols[0].Symbol}, {symbols[0].Region}, {symbols[0].Currency})",
                    "Symbol found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return symbols[0].Symbol;
            }
            else
            {
                var stringBuilder = new StringBuilder("Symbol not found. Did you mean:\n");
                for (int i = 0; i < 10 && i < symbols.Length; i++)
                {
                    stringBuilder.AppendLine($"{symbols[i].Name} ({symbols[i].Symbol}, {symbols[i].Region}, {symbols[i].Currency})");
                }
                MessageBox.Show(stringBuilder.ToString(), "Symbol not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return text;
            }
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
        /// Row 0 holds the warning spanning all four columns, and row 1 holds the label, text box
        /// and search button.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanelSettings = new TableLayoutPanel();
            labelSymbol = new Label();
            textBoxSymbol = new TextBox();
            buttonSearch = new Button();
            labelWarningApiKey = new Label();
            tableLayoutPanelSettings.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelSettings
            // 
            tableLayoutPanelSettings.ColumnCount = 4;
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelSettings.Controls.Add(labelSymbol, 0, 1);
            tableLayoutPanelSettings.Controls.Add(textBoxSymbol, 1, 1);
            tableLayoutPanelSettings.Controls.Add(buttonSearch, 2, 1);
            tableLayoutPanelSettings.Controls.Add(labelWarningApiKey, 0, 0);
            tableLayoutPanelSettings.Dock = DockStyle.Fill;
            tableLayoutPanelSettings.Location = new Point(0, 0);
            tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            tableLayoutPanelSettings.RowCount = 3;
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanelSettings.Size = new Size(486, 442);
            tableLayoutPanelSettings.TabIndex = 0;
            // 
            // labelSymbol
            // 
            labelSymbol.AutoSize = true;
            labelSymbol.Dock = DockStyle.Fill;
            labelSymbol.Location = new Point(3, 20);
            labelSymbol.Name = "labelSymbol";
            labelSymbol.Size = new Size(104, 29);
            labelSymbol.TabIndex = 0;
            labelSymbol.Text = "Symbol (e.g. IBM):";
            labelSymbol.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxSymbol
            // 
            textBoxSymbol.Location = new Point(113, 23);
            textBoxSymbol.Name = "textBoxSymbol";
            textBoxSymbol.Size = new Size(100, 23);
            textBoxSymbol.TabIndex = 1;
            // 
            // buttonSearch
            // 
            buttonSearch.Location = new Point(219, 23);
            buttonSearch.Name = "buttonSearch";
            buttonSearch.Size = new Size(75, 23);
            buttonSearch.TabIndex = 2;
            buttonSearch.Text = "Search";
            buttonSearch.UseVisualStyleBackColor = true;
            buttonSearch.Click += new EventHandler(buttonSearch_Click);
            // 
            // labelWarningApiKey
            // 
            labelWarningApiKey.AutoSize = true;
            tableLayoutPanelSettings.SetColumnSpan(labelWarningApiKey, 4);
            labelWarningApiKey.Dock = DockStyle.Fill;
            labelWarningApiKey.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            labelWarningApiKey.ForeColor = Color.Red;
            labelWarningApiKey.Location = new Point(3, 0);
            labelWarningApiKey.Name = "labelWarningApiKey";
            labelWarningApiKey.Padding = new Padding(0, 0, 0, 5);
            labelWarningApiKey.Size = new Size(480, 20);
            labelWarningApiKey.TabIndex = 3;
            labelWarningApiKey.Text = "API key for access to Alpha Vantage is not set in application settings!";
            labelWarningApiKey.Visible = false;
            // 
            // InstrumentDownloadTaskSettings
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelSettings);
            Name = "InstrumentDownloadTaskSettings";
            Size = new Size(486, 442);
            tableLayoutPanelSettings.ResumeLayout(false);
            tableLayoutPanelSettings.PerformLayout();
            ResumeLayout(false);
        }
    }
}
