namespace ZaldeTia.UI.Dialog
{
	partial class DashboardSettingsDialog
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
			labelName = new System.Windows.Forms.Label();
			labelWidth = new System.Windows.Forms.Label();
			textBoxName = new System.Windows.Forms.TextBox();
			numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
			panelButtons.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)numericUpDownWidth).BeginInit();
			SuspendLayout();
			// 
			// panelButtons
			// 
			panelButtons.Controls.Add(buttonSave);
			panelButtons.Controls.Add(buttonCancel);
			panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			panelButtons.Location = new System.Drawing.Point(0, 508);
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
			buttonSave.TabIndex = 2;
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
			buttonCancel.TabIndex = 3;
			buttonCancel.Text = "Cancel";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += buttonCancel_Click;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.ColumnCount = 3;
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel1.Controls.Add(labelName, 0, 0);
			tableLayoutPanel1.Controls.Add(labelWidth, 0, 1);
			tableLayoutPanel1.Controls.Add(textBoxName, 1, 0);
			tableLayoutPanel1.Controls.Add(numericUpDownWidth, 1, 1);
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 2;
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.Size = new System.Drawing.Size(450, 58);
			tableLayoutPanel1.TabIndex = 3;
			// 
			// labelName
			// 
			labelName.AutoSize = true;
			labelName.Dock = System.Windows.Forms.DockStyle.Right;
			labelName.Location = new System.Drawing.Point(3, 0);
			labelName.Name = "labelName";
			labelName.Size = new System.Drawing.Size(42, 29);
			labelName.TabIndex = 0;
			labelName.Text = "Name:";
			labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelWidth
			// 
			labelWidth.AutoSize = true;
			labelWidth.Dock = System.Windows.Forms.DockStyle.Right;
			labelWidth.Location = new System.Drawing.Point(3, 29);
			labelWidth.Name = "labelWidth";
			labelWidth.Size = new System.Drawing.Size(42, 29);
			labelWidth.TabIndex = 1;
			labelWidth.Text = "Width:";
			labelWidth.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxName
			// 
			textBoxName.Dock = System.Windows.Forms.DockStyle.Right;
			textBoxName.Location = new System.Drawing.Point(51, 3);
			textBoxName.Name = "textBoxName";
			textBoxName.Size = new System.Drawing.Size(120, 23);
			textBoxName.TabIndex = 2;
			// 
			// numericUpDownWidth
			// 
			numericUpDownWidth.Dock = System.Windows.Forms.DockStyle.Right;
			numericUpDownWidth.Location = new System.Drawing.Point(51, 32);
			numericUpDownWidth.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
			numericUpDownWidth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numericUpDownWidth.Name = "numericUpDownWidth";
			numericUpDownWidth.Size = new System.Drawing.Size(120, 23);
			numericUpDownWidth.TabIndex = 3;
			numericUpDownWidth.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// DashboardSettingsDialog
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel1);
			Controls.Add(panelButtons);
			Name = "DashboardSettingsDialog";
			Size = new System.Drawing.Size(450, 550);
			panelButtons.ResumeLayout(false);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)numericUpDownWidth).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelWidth;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.NumericUpDown numericUpDownWidth;
	}
}
