namespace ZaldeTia.UI.Dialog
{
	partial class WidgetSettingsDialog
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
			panelButtons = new System.Windows.Forms.Panel();
			buttonSave = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			groupBoxSettings = new System.Windows.Forms.GroupBox();
			labelTitle = new System.Windows.Forms.Label();
			textBoxTitle = new System.Windows.Forms.TextBox();
			labelType = new System.Windows.Forms.Label();
			comboBoxType = new System.Windows.Forms.ComboBox();
			labelX = new System.Windows.Forms.Label();
			numericUpDownX = new System.Windows.Forms.NumericUpDown();
			labelY = new System.Windows.Forms.Label();
			numericUpDownY = new System.Windows.Forms.NumericUpDown();
			labelWidth = new System.Windows.Forms.Label();
			numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
			labelHeight = new System.Windows.Forms.Label();
			numericUpDownHeight = new System.Windows.Forms.NumericUpDown();
			panelButtons.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)numericUpDownX).BeginInit();
			((System.ComponentModel.ISupportInitialize)numericUpDownY).BeginInit();
			((System.ComponentModel.ISupportInitialize)numericUpDownWidth).BeginInit();
			((System.ComponentModel.ISupportInitialize)numericUpDownHeight).BeginInit();
			SuspendLayout();
			// 
			// panelButtons
			// 
			panelButtons.Controls.Add(buttonSave);
			panelButtons.Controls.Add(buttonCancel);
			panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			panelButtons.Location = new System.Drawing.Point(0, 358);
			panelButtons.Name = "panelButtons";
			panelButtons.Size = new System.Drawing.Size(450, 42);
			panelButtons.TabIndex = 2;
			// 
			// buttonSave
			// 
			buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			buttonSave.Location = new System.Drawing.Point(282, 10);
			buttonSave.Name = "buttonSave";
			buttonSave.Size = new System.Drawing.Size(75, 23);
			buttonSave.TabIndex = 0;
			buttonSave.Text = "Save";
			buttonSave.UseVisualStyleBackColor = true;
			buttonSave.Click += buttonSave_Click;
			// 
			// buttonCancel
			// 
			buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			buttonCancel.Location = new System.Drawing.Point(363, 10);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(75, 23);
			buttonCancel.TabIndex = 1;
			buttonCancel.Text = "Cancel";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += buttonCancel_Click;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.ColumnCount = 2;
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel1.Controls.Add(labelTitle, 0, 0);
			tableLayoutPanel1.Controls.Add(textBoxTitle, 1, 0);
			tableLayoutPanel1.Controls.Add(labelType, 0, 1);
			tableLayoutPanel1.Controls.Add(comboBoxType, 1, 1);
			tableLayoutPanel1.Controls.Add(labelX, 0, 2);
			tableLayoutPanel1.Controls.Add(numericUpDownX, 1, 2);
			tableLayoutPanel1.Controls.Add(labelY, 0, 3);
			tableLayoutPanel1.Controls.Add(numericUpDownY, 1, 3);
			tableLayoutPanel1.Controls.Add(labelWidth, 0, 4);
			tableLayoutPanel1.Controls.Add(numericUpDownWidth, 1, 4);
			tableLayoutPanel1.Controls.Add(labelHeight, 0, 5);
			tableLayoutPanel1.Controls.Add(numericUpDownHeight, 1, 5);
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 6;
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.Size = new System.Drawing.Size(450, 174);
			tableLayoutPanel1.TabIndex = 0;
			// 
			// labelTitle
			// 
			labelTitle.AutoSize = true;
			labelTitle.Dock = System.Windows.Forms.DockStyle.Right;
			labelTitle.Name = "labelTitle";
			labelTitle.Size = new System.Drawing.Size(46, 29);
			labelTitle.TabIndex = 0;
			labelTitle.Text = "Title:";
			labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxTitle
			// 
			textBoxTitle.Dock = System.Windows.Forms.DockStyle.Left;
			textBoxTitle.Name = "textBoxTitle";
			textBoxTitle.Size = new System.Drawing.Size(200, 23);
			textBoxTitle.TabIndex = 1;
			// 
			// labelType
			// 
			labelType.AutoSize = true;
			labelType.Dock = System.Windows.Forms.DockStyle.Right;
			labelType.Name = "labelType";
			labelType.Size = new System.Drawing.Size(46, 29);
			labelType.TabIndex = 2;
			labelType.Text = "Type:";
			labelType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxType
			// 
			comboBoxType.Dock = System.Windows.Forms.DockStyle.Left;
			comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBoxType.FormattingEnabled = true;
			comboBoxType.Name = "comboBoxType";
			comboBoxType.Size = new System.Drawing.Size(200, 23);
			comboBoxType.TabIndex = 3;
			comboBoxType.SelectedIndexChanged += comboBoxType_SelectedIndexChanged;
			// 
			// labelX
			// 
			labelX.AutoSize = true;
			labelX.Dock = System.Windows.Forms.DockStyle.Right;
			labelX.Name = "labelX";
			labelX.Size = new System.Drawing.Size(46, 29);
			labelX.TabIndex = 4;
			labelX.Text = "X:";
			labelX.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownX
			// 
			numericUpDownX.Dock = System.Windows.Forms.DockStyle.Left;
			numericUpDownX.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
			numericUpDownX.Name = "numericUpDownX";
			numericUpDownX.Size = new System.Drawing.Size(120, 23);
			numericUpDownX.TabIndex = 5;
			// 
			// labelY
			// 
			labelY.AutoSize = true;
			labelY.Dock = System.Windows.Forms.DockStyle.Right;
			labelY.Name = "labelY";
			labelY.Size = new System.Drawing.Size(46, 29);
			labelY.TabIndex = 6;
			labelY.Text = "Y:";
			labelY.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownY
			// 
			numericUpDownY.Dock = System.Windows.Forms.DockStyle.Left;
			numericUpDownY.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			numericUpDownY.Name = "numericUpDownY";
			numericUpDownY.Size = new System.Drawing.Size(120, 23);
			numericUpDownY.TabIndex = 7;
			// 
			// labelWidth
			// 
			labelWidth.AutoSize = true;
			labelWidth.Dock = System.Windows.Forms.DockStyle.Right;
			labelWidth.Name = "labelWidth";
			labelWidth.Size = new System.Drawing.Size(46, 29);
			labelWidth.TabIndex = 8;
			labelWidth.Text = "Width:";
			labelWidth.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownWidth
			// 
			numericUpDownWidth.Dock = System.Windows.Forms.DockStyle.Left;
			numericUpDownWidth.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
			numericUpDownWidth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numericUpDownWidth.Name = "numericUpDownWidth";
			numericUpDownWidth.Size = new System.Drawing.Size(120, 23);
			numericUpDownWidth.TabIndex = 9;
			// 
			// labelHeight
			// 
			labelHeight.AutoSize = true;
			labelHeight.Dock = System.Windows.Forms.DockStyle.Right;
			labelHeight.Name = "labelHeight";
			labelHeight.Size = new System.Drawing.Size(46, 29);
			labelHeight.TabIndex = 10;
			labelHeight.Text = "Height:";
			labelHeight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownHeight
			// 
			numericUpDownHeight.Dock = System.Windows.Forms.DockStyle.Left;
			numericUpDownHeight.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			numericUpDownHeight.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numericUpDownHeight.Name = "numericUpDownHeight";
			numericUpDownHeight.Size = new System.Drawing.Size(120, 23);
			numericUpDownHeight.TabIndex = 11;
			// 
			// groupBoxSettings
			// 
			groupBoxSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			groupBoxSettings.Location = new System.Drawing.Point(0, 174);
			groupBoxSettings.Name = "groupBoxSettings";
			groupBoxSettings.Size = new System.Drawing.Size(450, 184);
			groupBoxSettings.TabIndex = 1;
			groupBoxSettings.TabStop = false;
			groupBoxSettings.Text = "Widget settings:";
			// 
			// WidgetSettingsDialog
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(groupBoxSettings);
			Controls.Add(tableLayoutPanel1);
			Controls.Add(panelButtons);
			Name = "WidgetSettingsDialog";
			Size = new System.Drawing.Size(450, 400);
			panelButtons.ResumeLayout(false);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)numericUpDownX).EndInit();
			((System.ComponentModel.ISupportInitialize)numericUpDownY).EndInit();
			((System.ComponentModel.ISupportInitialize)numericUpDownWidth).EndInit();
			((System.ComponentModel.ISupportInitialize)numericUpDownHeight).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.GroupBox groupBoxSettings;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.TextBox textBoxTitle;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.ComboBox comboBoxType;
		private System.Windows.Forms.Label labelX;
		private System.Windows.Forms.NumericUpDown numericUpDownX;
		private System.Windows.Forms.Label labelY;
		private System.Windows.Forms.NumericUpDown numericUpDownY;
		private System.Windows.Forms.Label labelWidth;
		private System.Windows.Forms.NumericUpDown numericUpDownWidth;
		private System.Windows.Forms.Label labelHeight;
		private System.Windows.Forms.NumericUpDown numericUpDownHeight;
	}
}
