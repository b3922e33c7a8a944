/*
 * Renders a vertical navigation strip of nine buttons, each wrapped in its own panel. Eight
 * buttons ask the host form in BaseForm to switch to a newly built screen. The ninth opens another
 * window through WindowManager. BaseForm must be assigned before any screen button is clicked.
 */
using ZaldeTia.UI.Screen;

namespace ZaldeTia.UI
{
    public class Sidebar : UserControl
    {

        /// <summary>
        /// Stays null until the host assigns it. Every screen handler calls SwitchScreen on it
        /// without a check, so a click before assignment throws NullReferenceException.
        /// </summary>
        public IFormBase BaseForm { get; set; } = null;

        public Sidebar()
        {
            InitializeComponent();
        }

        private void buttonDashboard_Click(object sender, EventArgs e)
        {
            // A new screen object is constructed on every click rather than reusing one.
            BaseForm.SwitchScreen(new DashboardScreen(), true, true);
        }

        private void buttonPortfolio_Click(object sender, EventArgs e)
        {
            BaseForm.SwitchScreen(new PortfolioListScreen(), true, true);
        }

        private void buttonInstrument_Click(object sender, EventArgs e)
        {
            BaseForm.SwitchScreen(new InstrumentListScreen(), true, true);
        }

        private void buttonMarket_Click(object sender, EventArgs e)
        {
            BaseForm.SwitchScreen(new MarketListScreen(), true, true);
        }

        private void buttonCurrency_Click(object sender, EventArgs e)
        {
            BaseForm.SwitchScreen(new CurrencyListScreen(), true, true);
        }

        private void buttonHolidays_Click(object sender, EventArgs e)
        {
            BaseForm.SwitchScreen(new HolidayGroupListScreen(), true, true);
        }

        private void buttonGraphs_Click(object sender, EventArgs e)
        {
            BaseForm.SwitchScreen(new GraphListScreen(), true, true);
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            BaseForm.SwitchScreen(new SettingsScreen(), true, true);
        }

        private void buttonNewWindow_Click(object sender, EventArgs e)
        {
            // Does not touch BaseForm, so it works even when BaseForm is null. It turns on the
            // Sidebar flag of the form that WindowManager returns.
            var baseForm = WindowManager.Instance.CreateNewForm();
            baseForm.Sidebar = true;
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases designer components only when disposing is true, then lets the base class
        /// dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking runs from the last-added control back to the first. So panelDashboard, added
        /// last, lands at the top, and panelSettings sits at the very bottom, below panelNewWindow.
        /// Each panel is 46 high with 3 bottom padding, leaving its Fill-docked button 43 high.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonDashboard = new System.Windows.Forms.Button();
            this.panelDashboard = new System.Windows.Forms.Panel();
            this.panelPortfolio = new System.Windows.Forms.Panel();
            this.buttonPortfolio = new System.Windows.Forms.Button();
            this.buttonInstrument = new System.Windows.Forms.Button();
            this.panelInstrument = new System.Windows.Forms.Panel();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.panelCurrency = new System.Windows.Forms.Panel();
            this.buttonCurrency = new System.Windows.Forms.Button();
            this.panelMarket = new System.Windows.Forms.Panel();
            this.buttonMarket = new System.Windows.Forms.Button();
            this.panelHolidays = new System.Windows.Forms.Panel();
            this.buttonHolidays = new System.Windows.Forms.Button();
            this.panelGraphs = new System.Windows.Forms.Panel();
            this.buttonGraphs = new System.Windows.Forms.Button();
            this.panelNewWindow = new System.Windows.Forms.Panel();
            this.buttonNewWindow = new System.Windows.Forms.Button();
            this.panelDashboard.SuspendLayout();
            this.panelPortfolio.SuspendLayout();
            this.panelInstrument.SuspendLayout();
            this.panelSettings.SuspendLayout();
            this.panelCurrency.SuspendLayout();
            this.panelMarket.SuspendLayout();
            this.panelHolidays.SuspendLayout();
            this.panelGraphs.SuspendLayout();
            this.panelNewWindow.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonDashboard
            // 
            this.buttonDashboard.BackColor = System.Drawing.Color.Silver;
            this.buttonDashboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonDashboard.FlatAppearance.BorderSize = 0;
            this.buttonDashboard.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDashboard.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonDashboard.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonDashboard.Location = new System.Drawing.Point(0, 0);
            this.buttonDashboard.Name = "buttonDashboard";
            this.buttonDashboard.Size = new System.Drawing.Size(180, 43);
            this.buttonDashboard.TabIndex = 0;
            this.buttonDashboard.Text = "Dashboard";
            this.buttonDashboard.UseVisualStyleBackColor = false;
            this.buttonDashboard.Click += new System.EventHandler(this.buttonDashboard_Click);
            // 
            // panelDashboard
            // 
            this.panelDashboard.Controls.Add(this.buttonDashboard);
            this.panelDashboard.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelDashboard.Location = new System.Drawing.Point(0, 0);
            this.panelDashboard.Name = "panelDashboard";
            this.panelDashboard.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelDashboard.Size = new System.Drawing.Size(180, 46);
            this.panelDashboard.TabIndex = 0;
            // 
            // panelPortfolio
            // 
            this.panelPortfolio.Controls.Add(this.buttonPortfolio);
            this.panelPortfolio.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPortfolio.Location = new System.Drawing.Point(0, 46);
            this.panelPortfolio.Name = "panelPortfolio";
            this.panelPortfolio.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelPortfolio.Size = new System.Drawing.Size(180, 46);
            this.panelPortfolio.TabIndex = 1;
            // 
            // buttonPortfolio
            // 
            this.buttonPortfolio.BackColor = System.Drawing.Color.Silver;
            this.buttonPortfolio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonPortfolio.FlatAppearance.BorderSize = 0;
            this.buttonPortfolio.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonPortfolio.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonPortfolio.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonPortfolio.Location = new System.Drawing.Point(0, 0);
            this.buttonPortfolio.Name = "buttonPortfolio";
            this.buttonPortfolio.Size = new System.Drawing.Size(180, 43);
            this.buttonPortfolio.TabIndex = 0;
            this.buttonPortfolio.Text = "Portfolio";
            this.buttonPortfolio.UseVisualStyleBackColor = false;
            this.buttonPortfolio.Click += new System.EventHandler(this.buttonPortfolio_Click);
            // 
            // buttonInstrument
            // 
            this.buttonInstrument.BackColor = System.Drawing.Color.Silver;
            this.buttonInstrument.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonInstrument.FlatAppearance.BorderSize = 0;
            this.buttonInstrument.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonInstrument.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonInstrument.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonInstrument.Location = new System.Drawing.Point(0, 0);
            this.buttonInstrument.Name = "buttonInstrument";
            this.buttonInstrument.Size = new System.Drawing.Size(180, 43);
            this.buttonInstrument.TabIndex = 0;
            this.buttonInstrument.Text = "Instruments";
            this.buttonInstrument.UseVisualStyleBackColor = false;
            this.buttonInstrument.Click += new System.EventHandler(this.buttonInstrument_Click);
            // 
            // panelInstrument
            // 
            this.panelInstrument.Controls.Add(this.buttonInstrument);
            this.panelInstrument.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInstrument.Location = new System.Drawing.Point(0, 92);
            this.panelInstrument.Name = "panelInstrument";
            this.panelInstrument.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelInstrument.Size = new System.Drawing.Size(180, 46);
            this.panelInstrument.TabIndex = 2;
            // 
            // panelSettings
            // 
            this.panelSettings.Controls.Add(this.buttonSettings);
            this.panelSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelSettings.Location = new System.Drawing.Point(0, 387);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelSettings.Size = new System.Drawing.Size(180, 46);
            this.panelSettings.TabIndex = 100;
            // 
            // buttonSettings
            // 
            this.buttonSettings.BackColor = System.Drawing.Color.Silver;
            this.buttonSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSettings.FlatAppearance.BorderSize = 0;
            this.buttonSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSettings.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonSettings.Location = new System.Drawing.Point(0, 0);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(180, 43);
            this.buttonSettings.TabIndex = 0;
            this.buttonSettings.Text = "Settings";
            this.buttonSettings.UseVisualStyleBackColor = false;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // panelCurrency
            // 
            this.panelCurrency.Controls.Add(this.buttonCurrency);
            this.panelCurrency.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCurrency.Location = new System.Drawing.Point(0, 184);
            this.panelCurrency.Name = "panelCurrency";
            this.panelCurrency.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelCurrency.Size = new System.Drawing.Size(180, 46);
            this.panelCurrency.TabIndex = 4;
            // 
            // buttonCurrency
            // 
            this.buttonCurrency.BackColor = System.Drawing.Color.Silver;
            this.buttonCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCurrency.FlatAppearance.BorderSize = 0;
            this.buttonCurrency.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCurrency.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonCurrency.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonCurrency.Location = new System.Drawing.Point(0, 0);
            this.buttonCurrency.Name = "buttonCurrency";
            this.buttonCurrency.Size = new System.Drawing.Size(180, 43);
            this.buttonCurrency.TabIndex = 0;
            this.buttonCurrency.Text = "Currencies";
            this.buttonCurrency.UseVisualStyleBackColor = false;
            this.buttonCurrency.Click += new System.EventHandler(this.buttonCurrency_Click);
            // 
            // panelMarket
            // 
            this.panelMarket.Controls.Add(this.buttonMarket);
            this.panelMarket.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelMarket.Location = new System.Drawing.Point(0, 138);
            this.panelMarket.Name = "panelMarket";
            this.panelMarket.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelMarket.Size = new System.Drawing.Size(180, 46);
            this.panelMarket.TabIndex = 3;
            // 
            // buttonMarket
            // 
            this.buttonMarket.BackColor = System.Drawing.Color.Silver;
            this.buttonMarket.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonMarket.FlatAppearance.BorderSize = 0;
            this.buttonMarket.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonMarket.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonMarket.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonMarket.Location = new System.Drawing.Point(0, 0);
            this.buttonMarket.Name = "buttonMarket";
            this.buttonMarket.Size = new System.Drawing.Size(180, 43);
            this.buttonMarket.TabIndex = 0;
            this.buttonMarket.Text = "Markets";
            this.buttonMarket.UseVisualStyleBackColor = false;
            this.buttonMarket.Click += new System.EventHandler(this.buttonMarket_Click);
            // 
            // panelHolidays
            // 
            this.panelHolidays.Controls.Add(this.buttonHolidays);
            this.panelHolidays.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHolidays.Location = new System.Drawing.Point(0, 230);
            this.panelHolidays.Name = "panelHolidays";
            this.panelHolidays.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelHolidays.Size = new System.Drawing.Size(180, 46);
            this.panelHolidays.TabIndex = 5;
            // 
            // buttonHolidays
            // 
            this.buttonHolidays.BackColor = System.Drawing.Color.Silver;
            this.buttonHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonHolidays.FlatAppearance.BorderSize = 0;
            this.buttonHolidays.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonHolidays.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonHolidays.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonHolidays.Location = new System.Drawing.Point(0, 0);
            this.buttonHolidays.Name = "buttonHolidays";
            this.buttonHolidays.Size = new System.Drawing.Size(180, 43);
            this.buttonHolidays.TabIndex = 0;
            this.buttonHolidays.Text = "Holidays";
            this.buttonHolidays.UseVisualStyleBackColor = false;
            this.buttonHolidays.Click += new System.EventHandler(this.buttonHolidays_Click);
            // 
            // panelGraphs
            // 
            this.panelGraphs.Controls.Add(this.buttonGraphs);
            this.panelGraphs.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelGraphs.Location = new System.Drawing.Point(0, 276);
            this.panelGraphs.Name = "panelGraphs";
            this.panelGraphs.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelGraphs.Size = new System.Drawing.Size(180, 46);
            this.panelGraphs.TabIndex = 101;
            // 
            // buttonGraphs
            // 
            this.buttonGraphs.BackColor = System.Drawing.Color.Silver;
            this.buttonGraphs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonGraphs.FlatAppearance.BorderSize = 0;
            this.buttonGraphs.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonGraphs.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonGraphs.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonGraphs.Location = new System.Drawing.Point(0, 0);
            this.buttonGraphs.Name = "buttonGraphs";
            this.buttonGraphs.Size = new System.Drawing.Size(180, 43);
            this.buttonGraphs.TabIndex = 0;
            this.buttonGraphs.Text = "Graphs";
            this.buttonGraphs.UseVisualStyleBackColor = false;
            this.buttonGraphs.Click += new System.EventHandler(this.buttonGraphs_Click);
            // 
            // panelNewWindow
            // 
            this.panelNewWindow.Controls.Add(this.buttonNewWindow);
            this.panelNewWindow.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelNewWindow.Location = new System.Drawing.Point(0, 341);
            this.panelNewWindow.Name = "panelNewWindow";
            this.panelNewWindow.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.panelNewWindow.Size = new System.Drawing.Size(180, 46);
            this.panelNewWindow.TabIndex = 102;
            // 
            // buttonNewWindow
            // 
            this.buttonNewWindow.BackColor = System.Drawing.Color.Silver;
            this.buttonNewWindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonNewWindow.FlatAppearance.BorderSize = 0;
            this.buttonNewWindow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonNewWindow.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.buttonNewWindow.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonNewWindow.Location = new System.Drawing.Point(0, 0);
            this.buttonNewWindow.Name = "buttonNewWindow";
            this.buttonNewWindow.Size = new System.Drawing.Size(180, 43);
            this.buttonNewWindow.TabIndex = 0;
            this.buttonNewWindow.Text = "Open new window";
            this.buttonNewWindow.UseVisualStyleBackColor = false;
            this.buttonNewWindow.Click += new System.EventHandler(this.buttonNewWindow_Click);
            // 
            // Sidebar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.panelNewWindow);
            this.Controls.Add(this.panelGraphs);
            this.Controls.Add(this.panelHolidays);
            this.Controls.Add(this.panelCurrency);
            this.Controls.Add(this.panelMarket);
            this.Controls.Add(this.panelSettings);
            this.Controls.Add(this.panelInstrument);
            this.Controls.Add(this.panelPortfolio);
            this.Controls.Add(this.panelDashboard);
            this.Name = "Sidebar";
            this.Size = new System.Drawing.Size(180, 433);
            this.panelDashboard.ResumeLayout(false);
            this.panelPortfolio.ResumeLayout(false);
            this.panelInstrument.ResumeLayout(false);
            this.panelSettings.ResumeLayout(false);
            this.panelCurrency.ResumeLayout(false);
            this.panelMarket.ResumeLayout(false);
            this.panelHolidays.ResumeLayout(false);
            this.panelGraphs.ResumeLayout(false);
            this.panelNewWindow.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each button lives inside the panel with the same suffix.
        /// </summary>
        private System.Windows.Forms.Button buttonDashboard;
        private System.Windows.Forms.Panel panelDashboard;
        private System.Windows.Forms.Panel panelPortfolio;
        private System.Windows.Forms.Button buttonPortfolio;
        private System.Windows.Forms.Button buttonInstrument;
        private System.Windows.Forms.Panel panelInstrument;
        private System.Windows.Forms.Panel panelSettings;
        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.Panel panelCurrency;
        private System.Windows.Forms.Button buttonCurrency;
        private System.Windows.Forms.Panel panelMarket;
        private System.Windows.Forms.Button buttonMarket;
        private System.Windows.Forms.Panel panelHolidays;
        private System.Windows.Forms.Button buttonHolidays;
        private System.Windows.Forms.Panel panelGraphs;
        private System.Windows.Forms.Button buttonGraphs;
        private System.Windows.Forms.Panel panelNewWindow;
        private System.Windows.Forms.Button buttonNewWindow;
    }
}
