namespace Downloader.StockDataOrg
{
    partial class GlobalSettingsControl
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.linkLabelApiKey = new System.Windows.Forms.LinkLabel();
            this.labelApiKey = new System.Windows.Forms.Label();
            this.textBoxApiKey = new System.Windows.Forms.TextBox();
            this.labelReferenceCurrency = new System.Windows.Forms.Label();
            this.textBoxReferenceCurrency = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.linkLabelApiKey, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelApiKey, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxApiKey, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelReferenceCurrency, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxReferenceCurrency, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(500, 500);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // linkLabelApiKey
            // 
            this.linkLabelApiKey.AutoSize = true;
            this.linkLabelApiKey.Dock = System.Windows.Forms.DockStyle.Top;
            this.linkLabelApiKey.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.linkLabelApiKey.LinkArea = new System.Windows.Forms.LinkArea(8, 4);
            this.linkLabelApiKey.Location = new System.Drawing.Point(397, 0);
            this.linkLabelApiKey.Name = "linkLabelApiKey";
            this.linkLabelApiKey.Size = new System.Drawing.Size(100, 29);
            this.linkLabelApiKey.TabIndex = 6;
            this.linkLabelApiKey.TabStop = true;
            this.linkLabelApiKey.Text = "Get key here.";
            this.linkLabelApiKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelApiKey.UseCompatibleTextRendering = true;
            this.linkLabelApiKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelApiKey_LinkClicked);
            // 
            // labelApiKey
            // 
            this.labelApiKey.AutoSize = true;
            this.labelApiKey.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelApiKey.Location = new System.Drawing.Point(3, 0);
            this.labelApiKey.Name = "labelApiKey";
            this.labelApiKey.Size = new System.Drawing.Size(182, 29);
            this.labelApiKey.TabIndex = 0;
            this.labelApiKey.Text = "API key:";
            this.labelApiKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxApiKey
            // 
            this.textBoxApiKey.Location = new System.Drawing.Point(191, 3);
            this.textBoxApiKey.Name = "textBoxApiKey";
            this.textBoxApiKey.Size = new System.Drawing.Size(200, 23);
            this.textBoxApiKey.TabIndex = 1;
            // 
            // labelReferenceCurrency
            // 
            this.labelReferenceCurrency.AutoSize = true;
            this.labelReferenceCurrency.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelReferenceCurrency.Location = new System.Drawing.Point(3, 29);
            this.labelReferenceCurrency.Name = "labelReferenceCurrency";
            this.labelReferenceCurrency.Size = new System.Drawing.Size(182, 30);
            this.labelReferenceCurrency.TabIndex = 2;
            this.labelReferenceCurrency.Text = "Reference currency\'s short name:\r\n(e.g. USD)";
            this.labelReferenceCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxReferenceCurrency
            // 
            this.textBoxReferenceCurrency.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxReferenceCurrency.Location = new System.Drawing.Point(191, 32);
            this.textBoxReferenceCurrency.Name = "textBoxReferenceCurrency";
            this.textBoxReferenceCurrency.Size = new System.Drawing.Size(200, 23);
            this.textBoxReferenceCurrency.TabIndex = 4;
            // 
            // GlobalSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "GlobalSettingsControl";
            this.Size = new System.Drawing.Size(500, 500);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private Label labelApiKey;
        private TextBox textBoxApiKey;
        private Label labelReferenceCurrency;
        private TextBox textBoxReferenceCurrency;
        private LinkLabel linkLabelApiKey;
    }
}
