using ZaldeTia.UI.Component.MultiLevelDataGridView;

namespace ZaldeTia.UI.Screen {
    partial class MarketListScreen {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private static readonly string MARKET_TABLE_ID = "market-list";

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            TableConfig tableConfig1 = new TableConfig();
            this.panelControls = new System.Windows.Forms.Panel();
            this.buttonNew = new System.Windows.Forms.Button();
            this.buttonDetail = new System.Windows.Forms.Button();
            this.multiLevelDataGridViewMarket = new MultiLevelDataGridView();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.panelControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControls
            // 
            this.panelControls.Controls.Add(this.buttonDelete);
            this.panelControls.Controls.Add(this.buttonNew);
            this.panelControls.Controls.Add(this.buttonDetail);
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(659, 50);
            this.panelControls.TabIndex = 0;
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
            // buttonDetail
            // 
            this.buttonDetail.Location = new System.Drawing.Point(92, 14);
            this.buttonDetail.Name = "buttonDetail";
            this.buttonDetail.Size = new System.Drawing.Size(75, 23);
            this.buttonDetail.TabIndex = 1;
            this.buttonDetail.Text = "Detail";
            this.buttonDetail.UseVisualStyleBackColor = true;
            this.buttonDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // multiLevelDataGridViewMarket
            // 
            this.multiLevelDataGridViewMarket.Config = tableConfig1;
            this.multiLevelDataGridViewMarket.DataGridFiller = null;
            this.multiLevelDataGridViewMarket.Dock = System.Windows.Forms.DockStyle.Fill;
            this.multiLevelDataGridViewMarket.Location = new System.Drawing.Point(0, 50);
            this.multiLevelDataGridViewMarket.Name = "multiLevelDataGridViewMarket";
            this.multiLevelDataGridViewMarket.Size = new System.Drawing.Size(659, 431);
            this.multiLevelDataGridViewMarket.TabIndex = 1;
            this.multiLevelDataGridViewMarket.RowDoubleClick += new System.EventHandler<MultiLevelDataGridViewRowEventArgs>(this.multiLevelDataGridViewMarket_RowDoubleClick);
            this.multiLevelDataGridViewMarket.SelectionChanged += new System.EventHandler<MultiLevelDataGridViewMultipleRowEventArgs>(this.multiLevelDataGridViewMarket_SelectionChanged);
            this.multiLevelDataGridViewMarket.ColumnWidthChanged += new System.EventHandler<System.Windows.Forms.DataGridViewColumnEventArgs>(this.multiLevelDataGridViewMarket_ColumnWidthChanged);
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
            // MarketListScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.multiLevelDataGridViewMarket);
            this.Controls.Add(this.panelControls);
            this.Name = "MarketListScreen";
            this.Size = new System.Drawing.Size(659, 481);
            this.panelControls.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panelControls;
        private MultiLevelDataGridView multiLevelDataGridViewMarket;
        private System.Windows.Forms.Button buttonDetail;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.Button buttonDelete;
    }
}
