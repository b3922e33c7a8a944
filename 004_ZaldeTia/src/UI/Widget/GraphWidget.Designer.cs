using ZaldeTia.UI.Component;

namespace ZaldeTia.UI.Widget
{
    partial class GraphWidget
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private EnhancedTrackerPlotView plotView;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelRangeControls;
        private System.Windows.Forms.Button button1D;
        private System.Windows.Forms.Label labelChangeRange;
        private System.Windows.Forms.Button button3D;
        private System.Windows.Forms.Button button1W;
        private System.Windows.Forms.Button button2W;
        private System.Windows.Forms.Button button1M;
        private System.Windows.Forms.Button button3M;
        private System.Windows.Forms.Button button6M;
        private System.Windows.Forms.Button button1Y;
        private System.Windows.Forms.Button button2Y;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.plotView = new EnhancedTrackerPlotView();
            this.flowLayoutPanelRangeControls = new System.Windows.Forms.FlowLayoutPanel();
            this.labelChangeRange = new System.Windows.Forms.Label();
            this.button1D = new System.Windows.Forms.Button();
            this.button3D = new System.Windows.Forms.Button();
            this.button1W = new System.Windows.Forms.Button();
            this.button2W = new System.Windows.Forms.Button();
            this.button1M = new System.Windows.Forms.Button();
            this.button3M = new System.Windows.Forms.Button();
            this.button6M = new System.Windows.Forms.Button();
            this.button1Y = new System.Windows.Forms.Button();
            this.button2Y = new System.Windows.Forms.Button();
            this.flowLayoutPanelRangeControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // plotView
            // 
            this.plotView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plotView.Location = new System.Drawing.Point(0, 31);
            this.plotView.Name = "plotView";
            this.plotView.PanCursor = System.Windows.Forms.Cursors.Hand;
            this.plotView.Size = new System.Drawing.Size(439, 240);
            this.plotView.TabIndex = 0;
            this.plotView.Text = "plotView1";
            this.plotView.TrackerBackgroundColor = System.Drawing.Color.LightSkyBlue;
            this.plotView.ZoomHorizontalCursor = System.Windows.Forms.Cursors.SizeWE;
            this.plotView.ZoomRectangleCursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.plotView.ZoomVerticalCursor = System.Windows.Forms.Cursors.SizeNS;
            // 
            // flowLayoutPanelRangeControls
            // 
            this.flowLayoutPanelRangeControls.AutoSize = true;
            this.flowLayoutPanelRangeControls.Controls.Add(this.labelChangeRange);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button1D);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button3D);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button1W);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button2W);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button1M);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button3M);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button6M);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button1Y);
            this.flowLayoutPanelRangeControls.Controls.Add(this.button2Y);
            this.flowLayoutPanelRangeControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelRangeControls.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanelRangeControls.Name = "flowLayoutPanelRangeControls";
            this.flowLayoutPanelRangeControls.Size = new System.Drawing.Size(439, 31);
            this.flowLayoutPanelRangeControls.TabIndex = 1;
            this.flowLayoutPanelRangeControls.Visible = false;
            // 
            // labelChangeRange
            // 
            this.labelChangeRange.AutoSize = true;
            this.labelChangeRange.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelChangeRange.Location = new System.Drawing.Point(0, 0);
            this.labelChangeRange.Margin = new System.Windows.Forms.Padding(0);
            this.labelChangeRange.Name = "labelChangeRange";
            this.labelChangeRange.Size = new System.Drawing.Size(84, 31);
            this.labelChangeRange.TabIndex = 1;
            this.labelChangeRange.Text = "Change range:";
            this.labelChangeRange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button1D
            // 
            this.button1D.AutoSize = true;
            this.button1D.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button1D.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1D.Location = new System.Drawing.Point(85, 3);
            this.button1D.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button1D.Name = "button1D";
            this.button1D.Size = new System.Drawing.Size(31, 25);
            this.button1D.TabIndex = 0;
            this.button1D.Tag = "1";
            this.button1D.Text = "1D";
            this.button1D.UseVisualStyleBackColor = true;
            this.button1D.Click += this.buttonChangeRange_Click;
            // 
            // button3D
            // 
            this.button3D.AutoSize = true;
            this.button3D.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button3D.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button3D.Location = new System.Drawing.Point(118, 3);
            this.button3D.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button3D.Name = "button3D";
            this.button3D.Size = new System.Drawing.Size(31, 25);
            this.button3D.TabIndex = 2;
            this.button3D.Tag = "3";
            this.button3D.Text = "3D";
            this.button3D.UseVisualStyleBackColor = true;
            this.button3D.Click += this.buttonChangeRange_Click;
            // 
            // button1W
            // 
            this.button1W.AutoSize = true;
            this.button1W.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button1W.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1W.Location = new System.Drawing.Point(151, 3);
            this.button1W.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button1W.Name = "button1W";
            this.button1W.Size = new System.Drawing.Size(34, 25);
            this.button1W.TabIndex = 4;
            this.button1W.Tag = "7";
            this.button1W.Text = "1W";
            this.button1W.UseVisualStyleBackColor = true;
            this.button1W.Click += this.buttonChangeRange_Click;
            // 
            // button2W
            // 
            this.button2W.AutoSize = true;
            this.button2W.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button2W.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button2W.Location = new System.Drawing.Point(187, 3);
            this.button2W.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button2W.Name = "button2W";
            this.button2W.Size = new System.Drawing.Size(34, 25);
            this.button2W.TabIndex = 5;
            this.button2W.Tag = "14";
            this.button2W.Text = "2W";
            this.button2W.UseVisualStyleBackColor = true;
            this.button2W.Click += this.buttonChangeRange_Click;
            // 
            // button1M
            // 
            this.button1M.AutoSize = true;
            this.button1M.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button1M.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1M.Location = new System.Drawing.Point(223, 3);
            this.button1M.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button1M.Name = "button1M";
            this.button1M.Size = new System.Drawing.Size(34, 25);
            this.button1M.TabIndex = 6;
            this.button1M.Tag = "30";
            this.button1M.Text = "1M";
            this.button1M.UseVisualStyleBackColor = true;
            this.button1M.Click += this.buttonChangeRange_Click;
            // 
            // button3M
            // 
            this.button3M.AutoSize = true;
            this.button3M.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button3M.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button3M.Location = new System.Drawing.Point(259, 3);
            this.button3M.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button3M.Name = "button3M";
            this.button3M.Size = new System.Drawing.Size(34, 25);
            this.button3M.TabIndex = 7;
            this.button3M.Tag = "90";
            this.button3M.Text = "3M";
            this.button3M.UseVisualStyleBackColor = true;
            this.button3M.Click += this.buttonChangeRange_Click;
            // 
            // button6M
            // 
            this.button6M.AutoSize = true;
            this.button6M.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button6M.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button6M.Location = new System.Drawing.Point(295, 3);
            this.button6M.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button6M.Name = "button6M";
            this.button6M.Size = new System.Drawing.Size(34, 25);
            this.button6M.TabIndex = 8;
            this.button6M.Tag = "180";
            this.button6M.Text = "6M";
            this.button6M.UseVisualStyleBackColor = true;
            this.button6M.Click += this.buttonChangeRange_Click;
            // 
            // button1Y
            // 
            this.button1Y.AutoSize = true;
            this.button1Y.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button1Y.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1Y.Location = new System.Drawing.Point(331, 3);
            this.button1Y.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button1Y.Name = "button1Y";
            this.button1Y.Size = new System.Drawing.Size(30, 25);
            this.button1Y.TabIndex = 9;
            this.button1Y.Tag = "365";
            this.button1Y.Text = "1Y";
            this.button1Y.UseVisualStyleBackColor = true;
            this.button1Y.Click += this.buttonChangeRange_Click;
            // 
            // button2Y
            // 
            this.button2Y.AutoSize = true;
            this.button2Y.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button2Y.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button2Y.Location = new System.Drawing.Point(363, 3);
            this.button2Y.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.button2Y.Name = "button2Y";
            this.button2Y.Size = new System.Drawing.Size(30, 25);
            this.button2Y.TabIndex = 10;
            this.button2Y.Tag = "730";
            this.button2Y.Text = "2Y";
            this.button2Y.UseVisualStyleBackColor = true;
            this.button2Y.Click += this.buttonChangeRange_Click;
            // 
            // GraphWidget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.plotView);
            this.Controls.Add(this.flowLayoutPanelRangeControls);
            this.Name = "GraphWidget";
            this.Size = new System.Drawing.Size(439, 271);
            this.flowLayoutPanelRangeControls.ResumeLayout(false);
            this.flowLayoutPanelRangeControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
