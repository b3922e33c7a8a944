namespace ZaldeTia.UI.Screen
{
    partial class GraphListScreen
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            var tableConfig1 = new Component.MultiLevelDataGridView.TableConfig();
            this.panelControls = new System.Windows.Forms.Panel();
            this.buttonShow = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.multiLevelDataGridViewGraph = new Component.MultiLevelDataGridView.MultiLevelDataGridView();
            this.panelControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControls
            // 
            this.panelControls.Controls.Add(this.buttonShow);
            this.panelControls.Controls.Add(this.buttonDelete);
            this.panelControls.Controls.Add(this.buttonNew);
            this.panelControls.Controls.Add(this.buttonEdit);
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(641, 50);
            this.panelControls.TabIndex = 1;
            // 
            // buttonShow
            // 
            this.buttonShow.Location = new System.Drawing.Point(254, 14);
            this.buttonShow.Name = "buttonShow";
            this.buttonShow.Size = new System.Drawing.Size(75, 23);
            this.buttonShow.TabIndex = 3;
            this.buttonShow.Text = "Show";
            this.buttonShow.UseVisualStyleBackColor = true;
            this.buttonShow.Click += new System.EventHandler(this.buttonShow_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(173, 14);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonDelete.TabIndex = 2;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonNew
            // 
            this.buttonNew.Location = new System.Drawing.Point(11, 14);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(75, 23);
            this.buttonNew.TabIndex = 0;
            this.buttonNew.Text = "New";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(92, 14);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(75, 23);
            this.buttonEdit.TabIndex = 1;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // multiLevelDataGridViewGraph
            // 
            this.multiLevelDataGridViewGraph.Config = tableConfig1;
            this.multiLevelDataGridViewGraph.DataGridFiller = null;
            this.multiLevelDataGridViewGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.multiLevelDataGridViewGraph.Location = new System.Drawing.Point(0, 50);
            this.multiLevelDataGridViewGraph.Name = "multiLevelDataGridViewGraph";
            this.multiLevelDataGridViewGraph.Size = new System.Drawing.Size(641, 410);
            this.multiLevelDataGridViewGraph.TabIndex = 2;
            this.multiLevelDataGridViewGraph.RowDoubleClick += new System.EventHandler<Component.MultiLevelDataGridView.MultiLevelDataGridViewRowEventArgs>(this.multiLevelDataGridViewGraph_RowDoubleClick);
            this.multiLevelDataGridViewGraph.SelectionChanged += new System.EventHandler<Component.MultiLevelDataGridView.MultiLevelDataGridViewMultipleRowEventArgs>(this.multiLevelDataGridViewGraph_SelectionChanged);
            this.multiLevelDataGridViewGraph.ColumnWidthChanged += new System.EventHandler<System.Windows.Forms.DataGridViewColumnEventArgs>(this.multiLevelDataGridViewGraph_ColumnWidthChanged);
            // 
            // GraphListScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.multiLevelDataGridViewGraph);
            this.Controls.Add(this.panelControls);
            this.Name = "GraphListScreen";
            this.Size = new System.Drawing.Size(641, 460);
            this.panelControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel panelControls;
        private System.Windows.Forms.Button buttonShow;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.Button buttonEdit;
        private Component.MultiLevelDataGridView.MultiLevelDataGridView multiLevelDataGridViewGraph;
    }
}
