using System.ComponentModel;

namespace ZaldeTia.UI.Component.Widget
{
    partial class WidgetPlace
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.buttonOptions = new System.Windows.Forms.Button();
            this.labelHeaderTitle = new System.Windows.Forms.Label();
            this.contextMenuStripOptions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panelWidget = new System.Windows.Forms.Panel();
            this.labelResize = new System.Windows.Forms.Label();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();

            this.panelHeader.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelHeader.Controls.Add(this.buttonOptions);
            this.panelHeader.Controls.Add(this.labelHeaderTitle);
            this.panelHeader.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(150, 20);
            this.panelHeader.TabIndex = 0;
            this.panelHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelHeader_MouseDown);
            this.panelHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelHeader_MouseUp);

            this.buttonOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOptions.BackColor = System.Drawing.Color.Transparent;
            this.buttonOptions.FlatAppearance.BorderSize = 0;
            this.buttonOptions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOptions.Location = new System.Drawing.Point(130, 0);
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.Size = new System.Drawing.Size(20, 20);
            this.buttonOptions.TabIndex = 1;
            this.buttonOptions.TabStop = false;
            this.buttonOptions.Text = "☰";
            this.buttonOptions.UseVisualStyleBackColor = false;
            this.buttonOptions.Click += new System.EventHandler(this.buttonOptions_Click);

            this.labelHeaderTitle.AutoSize = true;
            this.labelHeaderTitle.Location = new System.Drawing.Point(3, 2);
            this.labelHeaderTitle.Name = "labelHeaderTitle";
            this.labelHeaderTitle.Size = new System.Drawing.Size(38, 15);
            this.labelHeaderTitle.TabIndex = 0;
            this.labelHeaderTitle.Text = "label1";
            this.labelHeaderTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelHeader_MouseDown);
            this.labelHeaderTitle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelHeader_MouseUp);

            this.contextMenuStripOptions.Name = "contextMenuStripOptions";
            this.contextMenuStripOptions.ShowImageMargin = false;
            this.contextMenuStripOptions.Size = new System.Drawing.Size(36, 4);

            this.panelWidget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWidget.Location = new System.Drawing.Point(0, 20);
            this.panelWidget.Name = "panelWidget";
            this.panelWidget.Size = new System.Drawing.Size(150, 130);
            this.panelWidget.TabIndex = 1;

            this.labelResize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResize.AutoSize = true;
            this.labelResize.BackColor = System.Drawing.Color.White;
            this.labelResize.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.labelResize.Location = new System.Drawing.Point(138, 138);
            this.labelResize.Name = "labelResize";
            this.labelResize.Size = new System.Drawing.Size(17, 15);
            this.labelResize.TabIndex = 2;
            this.labelResize.Text = "◢";
            this.labelResize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelResize_MouseDown);
            this.labelResize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.labelResize_MouseUp);
         
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelResize);
            this.Controls.Add(this.panelWidget);
            this.Controls.Add(this.panelHeader);
            this.Name = "WidgetPlace";
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Label labelHeaderTitle;
        private System.Windows.Forms.Button buttonOptions;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripOptions;
        private System.Windows.Forms.Panel panelWidget;
        private System.Windows.Forms.Label labelResize;
    }
}
