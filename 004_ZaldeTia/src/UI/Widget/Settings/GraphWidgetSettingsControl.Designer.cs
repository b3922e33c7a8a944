namespace ZaldeTia.UI.Widget.Settings
{
    partial class GraphWidgetSettingsControl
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
            labelGraph = new Label();
            comboBoxGraph = new ComboBox();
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
            tableLayoutPanelSettings.Controls.Add(labelGraph, 0, 0);
            tableLayoutPanelSettings.Controls.Add(comboBoxGraph, 1, 0);
            tableLayoutPanelSettings.Dock = DockStyle.Top;
            tableLayoutPanelSettings.Location = new Point(0, 0);
            tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
            tableLayoutPanelSettings.RowCount = 1;
            tableLayoutPanelSettings.RowStyles.Add(new RowStyle());
            tableLayoutPanelSettings.Size = new Size(429, 29);
            tableLayoutPanelSettings.TabIndex = 0;
            // 
            // labelGraph
            // 
            labelGraph.AutoSize = true;
            labelGraph.Dock = DockStyle.Fill;
            labelGraph.Location = new Point(3, 0);
            labelGraph.Name = "labelGraph";
            labelGraph.Size = new Size(75, 29);
            labelGraph.TabIndex = 0;
            labelGraph.Text = "Saved graph:";
            labelGraph.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxGraph
            // 
            comboBoxGraph.Dock = DockStyle.Fill;
            comboBoxGraph.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxGraph.FormattingEnabled = true;
            comboBoxGraph.Location = new Point(84, 3);
            comboBoxGraph.Name = "comboBoxGraph";
            comboBoxGraph.Size = new Size(150, 23);
            comboBoxGraph.TabIndex = 1;
            // 
            // GraphWidgetSettingsControl
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelSettings);
            Name = "GraphWidgetSettingsControl";
            Size = new Size(429, 299);
            tableLayoutPanelSettings.ResumeLayout(false);
            tableLayoutPanelSettings.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private TableLayoutPanel tableLayoutPanelSettings;
        private Label labelGraph;
        private ComboBox comboBoxGraph;
    }
}
