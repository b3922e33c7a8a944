namespace ZaldeTia.UI.Screen.Graph;

partial class GraphAddSeriesDialog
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
        buttonAdd = new System.Windows.Forms.Button();
        buttonCancel = new System.Windows.Forms.Button();
        treeViewEntities = new System.Windows.Forms.TreeView();
        panelControls.SuspendLayout();
        SuspendLayout();
        // 
        // panelControls
        // 
        panelControls.Controls.Add(buttonAdd);
        panelControls.Controls.Add(buttonCancel);
        panelControls.Dock = System.Windows.Forms.DockStyle.Bottom;
        panelControls.Location = new System.Drawing.Point(0, 331);
        panelControls.Name = "panelControls";
        panelControls.Size = new System.Drawing.Size(589, 42);
        panelControls.TabIndex = 0;
        // 
        // buttonAdd
        // 
        buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        buttonAdd.Location = new System.Drawing.Point(424, 10);
        buttonAdd.Name = "buttonAdd";
        buttonAdd.Size = new System.Drawing.Size(75, 23);
        buttonAdd.TabIndex = 3;
        buttonAdd.Text = "Add";
        buttonAdd.UseVisualStyleBackColor = true;
        buttonAdd.Click += buttonAdd_Click;
        // 
        // buttonCancel
        // 
        buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        buttonCancel.Location = new System.Drawing.Point(505, 10);
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new System.Drawing.Size(75, 23);
        buttonCancel.TabIndex = 3;
        buttonCancel.Text = "Cancel";
        buttonCancel.UseVisualStyleBackColor = true;
        buttonCancel.Click += buttonCancel_Click;
        // 
        // treeViewEntities
        // 
        treeViewEntities.CheckBoxes = true;
        treeViewEntities.Dock = System.Windows.Forms.DockStyle.Fill;
        treeViewEntities.Location = new System.Drawing.Point(0, 0);
        treeViewEntities.Name = "treeViewEntities";
        treeViewEntities.Size = new System.Drawing.Size(589, 331);
        treeViewEntities.TabIndex = 2;
        treeViewEntities.AfterCheck += treeViewEntities_AfterCheck;
        treeViewEntities.NodeMouseClick += treeViewEntities_NodeMouseClick;
        // 
        // GraphAddSeriesDialog
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(treeViewEntities);
        Controls.Add(panelControls);
        Name = "GraphAddSeriesDialog";
        Size = new System.Drawing.Size(589, 373);
        panelControls.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Panel panelControls;
    private System.Windows.Forms.TreeView treeViewEntities;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonAdd;
}
