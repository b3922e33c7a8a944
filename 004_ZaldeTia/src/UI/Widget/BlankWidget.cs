/*
 * Acts as a placeholder widget showing a "Configure the widget" label with an arrow image. It
 * reports the BLANK type and an empty JSON object as its configuration.
 */
using System.ComponentModel;

namespace ZaldeTia.UI.Widget
{
    /// <summary>
    /// Kept out of the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    public class BlankWidget : UserControl, IWidget
    {
        public UserControl UserControl => this;

        public WidgetType Type => WidgetTypes.BLANK;

        public string ConfigJson => "{}";

        public BlankWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Completes at once because there is no data to load.
        /// </summary>
        public Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }

        private System.ComponentModel.IContainer components = null;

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
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label1.Image = ZaldeTia.Properties.Resources.arrow;
            this.label1.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(259, 150);
            this.label1.TabIndex = 0;
            this.label1.Text = "Configure the widget";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // BlankWidget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.label1);
            this.Name = "BlankWidget";
            this.Size = new System.Drawing.Size(259, 150);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label1;
    }
}
