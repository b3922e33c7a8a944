namespace ZaldeTia.UI.Screen.Graph;

partial class GraphPriceSettingsControl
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
        tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
        labelCurrency = new System.Windows.Forms.Label();
        comboBoxCurrency = new System.Windows.Forms.ComboBox();
        tableLayoutPanelSettings.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutPanelSettings
        // 
        tableLayoutPanelSettings.AutoSize = true;
        tableLayoutPanelSettings.ColumnCount = 3;
        tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanelSettings.Controls.Add(labelCurrency, 0, 0);
        tableLayoutPanelSettings.Controls.Add(comboBoxCurrency, 1, 0);
        tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Top;
        tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
        tableLayoutPanelSettings.RowCount = 1;
        tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSettings.Size = new System.Drawing.Size(365, 29);
        tableLayoutPanelSettings.TabIndex = 0;
        // 
        // labelCurrency
        // 
        labelCurrency.AutoSize = true;
        labelCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
        labelCurrency.Location = new System.Drawing.Point(3, 0);
        labelCurrency.Name = "labelCurrency";
        labelCurrency.Size = new System.Drawing.Size(58, 29);
        labelCurrency.TabIndex = 0;
        labelCurrency.Text = "Currency:";
        labelCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // comboBoxCurrency
        // 
        comboBoxCurrency.Dock = System.Windows.Forms.DockStyle.Fill;
        comboBoxCurrency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxCurrency.FormattingEnabled = true;
        comboBoxCurrency.Location = new System.Drawing.Point(67, 3);
        comboBoxCurrency.Name = "comboBoxCurrency";
        comboBoxCurrency.Size = new System.Drawing.Size(150, 23);
        comboBoxCurrency.TabIndex = 1;
        // 
        // GraphPriceSettingsControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        AutoSize = true;
        Controls.Add(tableLayoutPanelSettings);
        Name = "GraphPriceSettingsControl";
        Size = new System.Drawing.Size(365, 29);
        tableLayoutPanelSettings.ResumeLayout(false);
        tableLayoutPanelSettings.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
    private System.Windows.Forms.Label labelCurrency;
    private System.Windows.Forms.ComboBox comboBoxCurrency;
}
