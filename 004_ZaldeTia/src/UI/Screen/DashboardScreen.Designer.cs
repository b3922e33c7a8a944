namespace ZaldeTia.UI.Screen;

partial class DashboardScreen
{
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashboardScreen));
        this.widgetsHolderDashboard = new ZaldeTia.UI.Component.Widget.WidgetsHolder();
        this.toolStripDashboard = new System.Windows.Forms.ToolStrip();
        this.toolStripButtonAdd = new System.Windows.Forms.ToolStripButton();
        this.toolStripButtonSettings = new System.Windows.Forms.ToolStripButton();
        this.toolStripDashboard.SuspendLayout();
        this.SuspendLayout();
        // 
        // widgetsHolderDashboard
        // 
        this.widgetsHolderDashboard.AllowDragDrop = true;
        this.widgetsHolderDashboard.AutoScroll = true;
        this.widgetsHolderDashboard.Dock = System.Windows.Forms.DockStyle.Fill;
        this.widgetsHolderDashboard.Location = new System.Drawing.Point(0, 25);
        this.widgetsHolderDashboard.Name = "widgetsHolderDashboard";
        this.widgetsHolderDashboard.Size = new System.Drawing.Size(546, 407);
        this.widgetsHolderDashboard.TabIndex = 0;
        this.widgetsHolderDashboard.WidgetCreated += new System.EventHandler<ZaldeTia.UI.Component.Widget.WidgetCreatedEventArgs>(this.widgetsHolderDashboard_WidgetCreated);
        this.widgetsHolderDashboard.WidgetMoved += new System.EventHandler<ZaldeTia.UI.Component.Widget.WidgetRectangleEventArgs>(this.widgetsHolderDashboard_WidgetMovedOrResized);
        this.widgetsHolderDashboard.WidgetResized += new System.EventHandler<ZaldeTia.UI.Component.Widget.WidgetRectangleEventArgs>(this.widgetsHolderDashboard_WidgetMovedOrResized);
        // 
        // toolStripDashboard
        // 
        this.toolStripDashboard.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.toolStripDashboard.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripButtonAdd,
        this.toolStripButtonSettings});
        this.toolStripDashboard.Location = new System.Drawing.Point(0, 0);
        this.toolStripDashboard.Name = "toolStripDashboard";
        this.toolStripDashboard.Size = new System.Drawing.Size(546, 25);
        this.toolStripDashboard.TabIndex = 1;
        this.toolStripDashboard.Text = "toolStrip1";
        // 
        // toolStripButtonAdd
        // 
        this.toolStripButtonAdd.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAdd.Image")));
        this.toolStripButtonAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.toolStripButtonAdd.Name = "toolStripButtonAdd";
        this.toolStripButtonAdd.Size = new System.Drawing.Size(49, 22);
        this.toolStripButtonAdd.Text = "Add";
        this.toolStripButtonAdd.Click += new System.EventHandler(this.toolStripButtonAdd_Click);
        // 
        // toolStripButtonSettings
        // 
        this.toolStripButtonSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.toolStripButtonSettings.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSettings.Image")));
        this.toolStripButtonSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.toolStripButtonSettings.Name = "toolStripButtonSettings";
        this.toolStripButtonSettings.Size = new System.Drawing.Size(53, 22);
        this.toolStripButtonSettings.Text = "Settings";
        this.toolStripButtonSettings.Click += new System.EventHandler(this.toolStripButtonSettings_Click);
        // 
        // DashboardScreen
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.widgetsHolderDashboard);
        this.Controls.Add(this.toolStripDashboard);
        this.Name = "DashboardScreen";
        this.Size = new System.Drawing.Size(546, 432);
        this.Resize += new System.EventHandler(this.DashboardScreen_Resize);
        this.toolStripDashboard.ResumeLayout(false);
        this.toolStripDashboard.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private ZaldeTia.UI.Component.Widget.WidgetsHolder widgetsHolderDashboard;
    private System.Windows.Forms.ToolStrip toolStripDashboard;
    private System.Windows.Forms.ToolStripButton toolStripButtonAdd;
    private System.Windows.Forms.ToolStripButton toolStripButtonSettings;
}
