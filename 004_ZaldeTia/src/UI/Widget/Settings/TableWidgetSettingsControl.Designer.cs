namespace ZaldeTia.UI.Widget.Settings
{
    partial class TableWidgetSettingsControl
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
            tableLayoutPanelSettings = new TableLayoutPanel();
            label1 = new Label();
            comboBoxType = new ComboBox();
            labelParent = new Label();
            comboBoxParent = new ComboBox();
            tableLayoutPanelSettings.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelSettings
            // 
            tableLayoutPanelSettings.AutoSize = true;
            tableLayoutPanelSettings.ColumnCount = 3;
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelSettings.Controls.Add(label1, 0, 0);
            tableLayoutPanelSettings.Controls.Add(comboBoxType, 1, 0);
            tableLayoutPanelSettings.Controls.Add(labelParent, 0, 1);
            tableLayoutPanelSettings.Controls.Add(comboBoxParent, 1, 1);
            tableLayoutPanelSettings.Dock = DockStyle.Top;
            tableLayoutPanelSettings.Location = new Point(0, 0);
            tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            tableLayoutPanelSettings.RowCount = 2;
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.Size = new Size(318, 58);
            tableLayoutPanelSettings.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Location = new Point(3, 0);
            label1.Name = "label1";
            label1.Size = new Size(74, 29);
            label1.TabIndex = 0;
            label1.Text = "Type of data:";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxType
            // 
            comboBoxType.Dock = DockStyle.Fill;
            comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxType.FormattingEnabled = true;
            comboBoxType.Location = new Point(83, 3);
            comboBoxType.Name = "comboBoxType";
            comboBoxType.Size = new Size(121, 23);
            comboBoxType.TabIndex = 1;
            comboBoxType.SelectedIndexChanged += comboBoxType_SelectedIndexChanged;
            // 
            // labelParent
            // 
            labelParent.AutoSize = true;
            labelParent.Dock = DockStyle.Fill;
            labelParent.Location = new Point(3, 29);
            labelParent.Name = "labelParent";
            labelParent.Size = new Size(74, 29);
            labelParent.TabIndex = 2;
            labelParent.Text = "Parent:";
            labelParent.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxParent
            // 
            comboBoxParent.Dock = DockStyle.Fill;
            comboBoxParent.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxParent.FormattingEnabled = true;
            comboBoxParent.Location = new Point(83, 32);
            comboBoxParent.Name = "comboBoxParent";
            comboBoxParent.Size = new Size(121, 23);
            comboBoxParent.TabIndex = 3;
            // 
            // TableWidgetSettingsControl
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelSettings);
            Name = "TableWidgetSettingsControl";
            Size = new Size(318, 328);
            tableLayoutPanelSettings.ResumeLayout(false);
            tableLayoutPanelSettings.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private TableLayoutPanel tableLayoutPanelSettings;
        private Label label1;
        private ComboBox comboBoxType;
        private Label labelParent;
        private ComboBox comboBoxParent;
    }
}
