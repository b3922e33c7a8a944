namespace ZaldeTia.UI.Screen.Graph;

partial class GraphEditSeriesDialog
{
    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    ///  Clean up any resources being used.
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

    #region Windows Form Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        panelControls = new System.Windows.Forms.Panel();
        buttonSave = new System.Windows.Forms.Button();
        buttonCancel = new System.Windows.Forms.Button();
        tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
        labelType = new System.Windows.Forms.Label();
        comboBoxType = new System.Windows.Forms.ComboBox();
        labelColor = new System.Windows.Forms.Label();
        buttonColor = new System.Windows.Forms.Button();
        labelThickness = new System.Windows.Forms.Label();
        numericUpDownThickness = new System.Windows.Forms.NumericUpDown();
        labelLineStyle = new System.Windows.Forms.Label();
        comboBoxLineStyle = new System.Windows.Forms.ComboBox();
        labelMarkerColor = new System.Windows.Forms.Label();
        buttonMarkerColor = new System.Windows.Forms.Button();
        panelControls.SuspendLayout();
        tableLayoutPanelSettings.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownThickness).BeginInit();
        SuspendLayout();
        // 
        // panelControls
        // 
        panelControls.Controls.Add(buttonSave);
        panelControls.Controls.Add(buttonCancel);
        panelControls.Dock = System.Windows.Forms.DockStyle.Bottom;
        panelControls.Location = new System.Drawing.Point(0, 178);
        panelControls.Name = "panelControls";
        panelControls.Size = new System.Drawing.Size(360, 42);
        panelControls.TabIndex = 1;
        // 
        // buttonSave
        // 
        buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        buttonSave.Location = new System.Drawing.Point(195, 10);
        buttonSave.Name = "buttonSave";
        buttonSave.Size = new System.Drawing.Size(75, 23);
        buttonSave.TabIndex = 0;
        buttonSave.Text = "Save";
        buttonSave.UseVisualStyleBackColor = true;
        buttonSave.Click += buttonSave_Click;
        // 
        // buttonCancel
        // 
        buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        buttonCancel.Location = new System.Drawing.Point(276, 10);
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new System.Drawing.Size(75, 23);
        buttonCancel.TabIndex = 1;
        buttonCancel.Text = "Cancel";
        buttonCancel.UseVisualStyleBackColor = true;
        buttonCancel.Click += buttonCancel_Click;
        // 
        // tableLayoutPanelSettings
        // 
        tableLayoutPanelSettings.AutoSize = true;
        tableLayoutPanelSettings.ColumnCount = 2;
        tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanelSettings.Controls.Add(labelType, 0, 0);
        tableLayoutPanelSettings.Controls.Add(comboBoxType, 1, 0);
        tableLayoutPanelSettings.Controls.Add(labelColor, 0, 1);
        tableLayoutPanelSettings.Controls.Add(buttonColor, 1, 1);
        tableLayoutPanelSettings.Controls.Add(labelThickness, 0, 2);
        tableLayoutPanelSettings.Controls.Add(numericUpDownThickness, 1, 2);
        tableLayoutPanelSettings.Controls.Add(labelLineStyle, 0, 3);
        tableLayoutPanelSettings.Controls.Add(comboBoxLineStyle, 1, 3);
        tableLayoutPanelSettings.Controls.Add(labelMarkerColor, 0, 4);
        tableLayoutPanelSettings.Controls.Add(buttonMarkerColor, 1, 4);
        tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Top;
        tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
        tableLayoutPanelSettings.RowCount = 5;
        tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanelSettings.Size = new System.Drawing.Size(360, 145);
        tableLayoutPanelSettings.TabIndex = 0;
        // 
        // labelType
        // 
        labelType.AutoSize = true;
        labelType.Dock = System.Windows.Forms.DockStyle.Fill;
        labelType.Name = "labelType";
        labelType.TabIndex = 0;
        labelType.Text = "Type:";
        labelType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // comboBoxType
        // 
        comboBoxType.Dock = System.Windows.Forms.DockStyle.Fill;
        comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxType.FormattingEnabled = true;
        comboBoxType.Name = "comboBoxType";
        comboBoxType.Size = new System.Drawing.Size(150, 23);
        comboBoxType.TabIndex = 1;
        comboBoxType.SelectedIndexChanged += comboBoxType_SelectedIndexChanged;
        // 
        // labelColor
        // 
        labelColor.AutoSize = true;
        labelColor.Dock = System.Windows.Forms.DockStyle.Fill;
        labelColor.Name = "labelColor";
        labelColor.TabIndex = 2;
        labelColor.Text = "Color:";
        labelColor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // buttonColor
        // 
        buttonColor.Name = "buttonColor";
        buttonColor.Size = new System.Drawing.Size(75, 23);
        buttonColor.TabIndex = 3;
        buttonColor.UseVisualStyleBackColor = false;
        buttonColor.Click += buttonColor_Click;
        // 
        // labelThickness
        // 
        labelThickness.AutoSize = true;
        labelThickness.Dock = System.Windows.Forms.DockStyle.Fill;
        labelThickness.Name = "labelThickness";
        labelThickness.TabIndex = 4;
        labelThickness.Text = "Thickness:";
        labelThickness.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // numericUpDownThickness
        // 
        numericUpDownThickness.DecimalPlaces = 1;
        numericUpDownThickness.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
        numericUpDownThickness.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
        numericUpDownThickness.Name = "numericUpDownThickness";
        numericUpDownThickness.Size = new System.Drawing.Size(75, 23);
        numericUpDownThickness.TabIndex = 5;
        // 
        // labelLineStyle
        // 
        labelLineStyle.AutoSize = true;
        labelLineStyle.Dock = System.Windows.Forms.DockStyle.Fill;
        labelLineStyle.Name = "labelLineStyle";
        labelLineStyle.TabIndex = 6;
        labelLineStyle.Text = "Line style:";
        labelLineStyle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // comboBoxLineStyle
        // 
        comboBoxLineStyle.Dock = System.Windows.Forms.DockStyle.Fill;
        comboBoxLineStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxLineStyle.FormattingEnabled = true;
        comboBoxLineStyle.Name = "comboBoxLineStyle";
        comboBoxLineStyle.Size = new System.Drawing.Size(150, 23);
        comboBoxLineStyle.TabIndex = 7;
        // 
        // labelMarkerColor
        // 
        labelMarkerColor.AutoSize = true;
        labelMarkerColor.Dock = System.Windows.Forms.DockStyle.Fill;
        labelMarkerColor.Name = "labelMarkerColor";
        labelMarkerColor.TabIndex = 8;
        labelMarkerColor.Text = "Marker's color:";
        labelMarkerColor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // buttonMarkerColor
        // 
        buttonMarkerColor.Name = "buttonMarkerColor";
        buttonMarkerColor.Size = new System.Drawing.Size(75, 23);
        buttonMarkerColor.TabIndex = 9;
        buttonMarkerColor.UseVisualStyleBackColor = false;
        buttonMarkerColor.Click += buttonColor_Click;
        // 
        // GraphEditSeriesDialog
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(tableLayoutPanelSettings);
        Controls.Add(panelControls);
        Name = "GraphEditSeriesDialog";
        Size = new System.Drawing.Size(360, 220);
        panelControls.ResumeLayout(false);
        tableLayoutPanelSettings.ResumeLayout(false);
        tableLayoutPanelSettings.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)numericUpDownThickness).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Panel panelControls;
    private System.Windows.Forms.Button buttonSave;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSettings;
    private System.Windows.Forms.Label labelType;
    private System.Windows.Forms.ComboBox comboBoxType;
    private System.Windows.Forms.Label labelColor;
    private System.Windows.Forms.Button buttonColor;
    private System.Windows.Forms.Label labelThickness;
    private System.Windows.Forms.NumericUpDown numericUpDownThickness;
    private System.Windows.Forms.Label labelLineStyle;
    private System.Windows.Forms.ComboBox comboBoxLineStyle;
    private System.Windows.Forms.Label labelMarkerColor;
    private System.Windows.Forms.Button buttonMarkerColor;
}
