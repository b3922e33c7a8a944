namespace ZaldeTia.UI.Screen.Graph;

partial class GraphPerformanceSettingsControl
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
        labelIntervalDiff = new System.Windows.Forms.Label();
        checkBoxIntervalDiff = new System.Windows.Forms.CheckBox();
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
        tableLayoutPanelSettings.Controls.Add(labelIntervalDiff, 0, 0);
        tableLayoutPanelSettings.Controls.Add(checkBoxIntervalDiff, 1, 0);
        tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Top;
        tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
        tableLayoutPanelSettings.RowCount = 1;
        tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSettings.Size = new System.Drawing.Size(365, 20);
        tableLayoutPanelSettings.TabIndex = 0;
        // 
        // labelIntervalDiff
        // 
        labelIntervalDiff.AutoSize = true;
        labelIntervalDiff.Dock = System.Windows.Forms.DockStyle.Fill;
        labelIntervalDiff.Location = new System.Drawing.Point(3, 0);
        labelIntervalDiff.Name = "labelIntervalDiff";
        labelIntervalDiff.Size = new System.Drawing.Size(140, 20);
        labelIntervalDiff.TabIndex = 0;
        labelIntervalDiff.Text = "Performance per interval:";
        labelIntervalDiff.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // checkBoxIntervalDiff
        // 
        checkBoxIntervalDiff.AutoSize = true;
        checkBoxIntervalDiff.Dock = System.Windows.Forms.DockStyle.Fill;
        checkBoxIntervalDiff.Location = new System.Drawing.Point(149, 3);
        checkBoxIntervalDiff.Name = "checkBoxIntervalDiff";
        checkBoxIntervalDiff.Size = new System.Drawing.Size(150, 14);
        checkBoxIntervalDiff.TabIndex = 1;
        checkBoxIntervalDiff.UseVisualStyleBackColor = true;
        // 
        // GraphPerformanceSettingsControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        AutoSize = true;
        Controls.Add(tableLayoutPanelSettings);
        Name = "GraphPerformanceSettingsControl";
        Size = new System.Drawing.Size(365, 20);
        tableLayoutPanelSettings.ResumeLayout(false);
        tableLayoutPanelSettings.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
    private System.Windows.Forms.Label labelIntervalDiff;
    private System.Windows.Forms.CheckBox checkBoxIntervalDiff;
}
