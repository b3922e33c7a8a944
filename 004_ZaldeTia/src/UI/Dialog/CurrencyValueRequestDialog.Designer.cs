namespace ZaldeTia.UI.Dialog
{
	partial class CurrencyValueRequestDialog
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
			System.Windows.Forms.Label labelDescription;
			System.Windows.Forms.Label labelColon;
			System.Windows.Forms.Label labelEquals;
			System.Windows.Forms.Label labelFromValue;
			System.Windows.Forms.Label labelAskOnly;
			System.Windows.Forms.Label labelAskOnlyDays;
			flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			labelDateTime = new System.Windows.Forms.Label();
			labelFromCurrency = new System.Windows.Forms.Label();
			textBoxValue = new System.Windows.Forms.TextBox();
			labelToCurrency = new System.Windows.Forms.Label();
			panel1 = new System.Windows.Forms.Panel();
			buttonApply = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();
			flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			numericUpDownDaysDifference = new System.Windows.Forms.NumericUpDown();
			labelDescription = new System.Windows.Forms.Label();
			labelColon = new System.Windows.Forms.Label();
			labelEquals = new System.Windows.Forms.Label();
			labelFromValue = new System.Windows.Forms.Label();
			labelAskOnly = new System.Windows.Forms.Label();
			labelAskOnlyDays = new System.Windows.Forms.Label();
			flowLayoutPanel1.SuspendLayout();
			panel1.SuspendLayout();
			flowLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)numericUpDownDaysDifference).BeginInit();
			SuspendLayout();
			// 
			// labelDescription
			// 
			labelDescription.Dock = System.Windows.Forms.DockStyle.Top;
			labelDescription.Location = new System.Drawing.Point(0, 0);
			labelDescription.Name = "labelDescription";
			labelDescription.Size = new System.Drawing.Size(540, 45);
			labelDescription.TabIndex = 0;
			labelDescription.Text = "There is not enough data available to do accurate calculation. Please provide conversion for the following date and time (in local time zone).";
			// 
			// labelColon
			// 
			labelColon.AutoSize = true;
			labelColon.Dock = System.Windows.Forms.DockStyle.Right;
			labelColon.Location = new System.Drawing.Point(74, 0);
			labelColon.Name = "labelColon";
			labelColon.Size = new System.Drawing.Size(10, 29);
			labelColon.TabIndex = 1;
			labelColon.Text = ":";
			labelColon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelEquals
			// 
			labelEquals.AutoSize = true;
			labelEquals.Dock = System.Windows.Forms.DockStyle.Right;
			labelEquals.Location = new System.Drawing.Point(152, 0);
			labelEquals.Name = "labelEquals";
			labelEquals.Size = new System.Drawing.Size(15, 29);
			labelEquals.TabIndex = 3;
			labelEquals.Text = "=";
			labelEquals.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFromValue
			// 
			labelFromValue.AutoSize = true;
			labelFromValue.Dock = System.Windows.Forms.DockStyle.Right;
			labelFromValue.Location = new System.Drawing.Point(90, 0);
			labelFromValue.Name = "labelFromValue";
			labelFromValue.Size = new System.Drawing.Size(13, 29);
			labelFromValue.TabIndex = 4;
			labelFromValue.Text = "1";
			labelFromValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelAskOnly
			// 
			labelAskOnly.AutoSize = true;
			labelAskOnly.Dock = System.Windows.Forms.DockStyle.Right;
			labelAskOnly.Location = new System.Drawing.Point(3, 0);
			labelAskOnly.Name = "labelAskOnly";
			labelAskOnly.Size = new System.Drawing.Size(253, 29);
			labelAskOnly.TabIndex = 0;
			labelAskOnly.Text = "Ask me only if the date difference is more than";
			labelAskOnly.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelAskOnlyDays
			// 
			labelAskOnlyDays.AutoSize = true;
			labelAskOnlyDays.Dock = System.Windows.Forms.DockStyle.Right;
			labelAskOnlyDays.Location = new System.Drawing.Point(388, 0);
			labelAskOnlyDays.Name = "labelAskOnlyDays";
			labelAskOnlyDays.Size = new System.Drawing.Size(34, 29);
			labelAskOnlyDays.TabIndex = 2;
			labelAskOnlyDays.Text = "days.";
			labelAskOnlyDays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// flowLayoutPanel1
			// 
			flowLayoutPanel1.AutoSize = true;
			flowLayoutPanel1.Controls.Add(labelDateTime);
			flowLayoutPanel1.Controls.Add(labelColon);
			flowLayoutPanel1.Controls.Add(labelFromValue);
			flowLayoutPanel1.Controls.Add(labelFromCurrency);
			flowLayoutPanel1.Controls.Add(labelEquals);
			flowLayoutPanel1.Controls.Add(textBoxValue);
			flowLayoutPanel1.Controls.Add(labelToCurrency);
			flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			flowLayoutPanel1.Location = new System.Drawing.Point(0, 45);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			flowLayoutPanel1.Size = new System.Drawing.Size(540, 29);
			flowLayoutPanel1.TabIndex = 1;
			// 
			// labelDateTime
			// 
			labelDateTime.AutoSize = true;
			labelDateTime.Dock = System.Windows.Forms.DockStyle.Right;
			labelDateTime.Location = new System.Drawing.Point(3, 0);
			labelDateTime.Name = "labelDateTime";
			labelDateTime.Size = new System.Drawing.Size(65, 29);
			labelDateTime.TabIndex = 0;
			labelDateTime.Text = "{DateTime}";
			labelDateTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFromCurrency
			// 
			labelFromCurrency.AutoSize = true;
			labelFromCurrency.Dock = System.Windows.Forms.DockStyle.Right;
			labelFromCurrency.Location = new System.Drawing.Point(109, 0);
			labelFromCurrency.Name = "labelFromCurrency";
			labelFromCurrency.Size = new System.Drawing.Size(37, 29);
			labelFromCurrency.TabIndex = 2;
			labelFromCurrency.Text = "{CZK}";
			labelFromCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxValue
			// 
			textBoxValue.Location = new System.Drawing.Point(173, 3);
			textBoxValue.Name = "textBoxValue";
			textBoxValue.Size = new System.Drawing.Size(100, 23);
			textBoxValue.TabIndex = 5;
			textBoxValue.Text = "1";
			// 
			// labelToCurrency
			// 
			labelToCurrency.AutoSize = true;
			labelToCurrency.Dock = System.Windows.Forms.DockStyle.Right;
			labelToCurrency.Location = new System.Drawing.Point(279, 0);
			labelToCurrency.Name = "labelToCurrency";
			labelToCurrency.Size = new System.Drawing.Size(37, 29);
			labelToCurrency.TabIndex = 6;
			labelToCurrency.Text = "{USD}";
			labelToCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			panel1.Controls.Add(buttonApply);
			panel1.Controls.Add(buttonCancel);
			panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			panel1.Location = new System.Drawing.Point(0, 158);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(540, 42);
			panel1.TabIndex = 2;
			// 
			// buttonApply
			// 
			buttonApply.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			buttonApply.Location = new System.Drawing.Point(375, 10);
			buttonApply.Name = "buttonApply";
			buttonApply.Size = new System.Drawing.Size(75, 23);
			buttonApply.TabIndex = 2;
			buttonApply.Text = "Apply";
			buttonApply.UseVisualStyleBackColor = true;
			buttonApply.Click += buttonApply_Click;
			// 
			// buttonCancel
			// 
			buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			buttonCancel.Location = new System.Drawing.Point(456, 10);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(75, 23);
			buttonCancel.TabIndex = 3;
			buttonCancel.Text = "Cancel";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += buttonCancel_Click;
			// 
			// flowLayoutPanel2
			// 
			flowLayoutPanel2.AutoSize = true;
			flowLayoutPanel2.Controls.Add(labelAskOnly);
			flowLayoutPanel2.Controls.Add(numericUpDownDaysDifference);
			flowLayoutPanel2.Controls.Add(labelAskOnlyDays);
			flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			flowLayoutPanel2.Location = new System.Drawing.Point(0, 129);
			flowLayoutPanel2.Name = "flowLayoutPanel2";
			flowLayoutPanel2.Size = new System.Drawing.Size(540, 29);
			flowLayoutPanel2.TabIndex = 3;
			// 
			// numericUpDownDaysDifference
			// 
			numericUpDownDaysDifference.Location = new System.Drawing.Point(262, 3);
			numericUpDownDaysDifference.Maximum = new decimal(new int[] { 365, 0, 0, 0 });
			numericUpDownDaysDifference.Name = "numericUpDownDaysDifference";
			numericUpDownDaysDifference.Size = new System.Drawing.Size(120, 23);
			numericUpDownDaysDifference.TabIndex = 1;
			// 
			// CurrencyValueRequestDialog
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(flowLayoutPanel2);
			Controls.Add(panel1);
			Controls.Add(flowLayoutPanel1);
			Controls.Add(labelDescription);
			Name = "CurrencyValueRequestDialog";
			Size = new System.Drawing.Size(540, 200);
			flowLayoutPanel1.ResumeLayout(false);
			flowLayoutPanel1.PerformLayout();
			panel1.ResumeLayout(false);
			flowLayoutPanel2.ResumeLayout(false);
			flowLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)numericUpDownDaysDifference).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Label labelDateTime;
		private System.Windows.Forms.Label labelFromCurrency;
		private System.Windows.Forms.TextBox textBoxValue;
		private System.Windows.Forms.Label labelToCurrency;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
		private System.Windows.Forms.NumericUpDown numericUpDownDaysDifference;
	}
}
