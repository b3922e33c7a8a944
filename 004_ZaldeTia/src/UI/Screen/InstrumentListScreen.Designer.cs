using System.Windows.Forms;
using ZaldeTia.UI.Component.MultiLevelDataGridView;

namespace ZaldeTia.UI.Screen;

partial class InstrumentListScreen
{
    private static readonly string InstrumentTableId = "instrument-list";
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel panelControls;
    private ZaldeTia.UI.Component.MultiLevelDataGridView.MultiLevelDataGridView multiLevelDataGridViewInstrument;
    private System.Windows.Forms.Button buttonDetail;
    private System.Windows.Forms.Button buttonNew;
    private System.Windows.Forms.Button buttonDelete;
    private System.Windows.Forms.Button buttonGraph;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            _dataUpdateQueue.Dispose();
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
            ZaldeTia.UI.Component.MultiLevelDataGridView.TableConfig tableConfig1 = new ZaldeTia.UI.Component.MultiLevelDataGridView.TableConfig();
            panelControls = new Panel();
            buttonGraph = new Button();
            buttonDelete = new Button();
            buttonNew = new Button();
            buttonDetail = new Button();
            multiLevelDataGridViewInstrument = new MultiLevelDataGridView();
            buttonImport = new Button();
            panelControls.SuspendLayout();
            SuspendLayout();
            //
            // panelControls
            //
            panelControls.Controls.Add(buttonImport);
            panelControls.Controls.Add(buttonGraph);
            panelControls.Controls.Add(buttonDelete);
            panelControls.Controls.Add(buttonNew);
            panelControls.Controls.Add(buttonDetail);
            panelControls.Dock = DockStyle.Top;
            panelControls.Location = new System.Drawing.Point(0, 0);
            panelControls.Name = "panelControls";
            panelControls.Size = new System.Drawing.Size(659, 50);
            panelControls.TabIndex = 0;
            //
            // buttonGraph
            //
            buttonGraph.Location = new System.Drawing.Point(335, 14);
            buttonGraph.Name = "buttonGraph";
            buttonGraph.Size = new System.Drawing.Size(85, 23);
            buttonGraph.TabIndex = 3;
            buttonGraph.Text = "Show graph";
            buttonGraph.UseVisualStyleBackColor = true;
            buttonGraph.Click += new System.EventHandler(buttonGraph_Click);
            //
            // buttonDelete
            //
            buttonDelete.Location = new System.Drawing.Point(254, 14);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new System.Drawing.Size(75, 23);
            buttonDelete.TabIndex = 2;
            buttonDelete.Text = "Delete";
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += new System.EventHandler(buttonDelete_Click);
            //
            // buttonNew
            //
            buttonNew.Location = new System.Drawing.Point(11, 14);
            buttonNew.Name = "buttonNew";
            buttonNew.Size = new System.Drawing.Size(75, 23);
            buttonNew.TabIndex = 0;
            buttonNew.Text = "New";
            buttonNew.UseVisualStyleBackColor = true;
            buttonNew.Click += new System.EventHandler(buttonNew_Click);
            //
            // buttonDetail
            //
            buttonDetail.Location = new System.Drawing.Point(173, 14);
            buttonDetail.Name = "buttonDetail";
            buttonDetail.Size = new System.Drawing.Size(75, 23);
            buttonDetail.TabIndex = 1;
            buttonDetail.Text = "Detail";
            buttonDetail.UseVisualStyleBackColor = true;
            buttonDetail.Click += new System.EventHandler(buttonDetail_Click);
            //
            // multiLevelDataGridViewInstrument
            //
            multiLevelDataGridViewInstrument.Config = tableConfig1;
            multiLevelDataGridViewInstrument.DataGridFiller = null;
            multiLevelDataGridViewInstrument.Dock = DockStyle.Fill;
            multiLevelDataGridViewInstrument.Location = new System.Drawing.Point(0, 50);
            multiLevelDataGridViewInstrument.Name = "multiLevelDataGridViewInstrument";
            multiLevelDataGridViewInstrument.Size = new System.Drawing.Size(659, 431);
            multiLevelDataGridViewInstrument.TabIndex = 1;
            multiLevelDataGridViewInstrument.RowDoubleClick += new System.EventHandler<MultiLevelDataGridViewRowEventArgs>(multiLevelDataGridViewInstrument_RowDoubleClick);
            multiLevelDataGridViewInstrument.SelectionChanged += new System.EventHandler<MultiLevelDataGridViewMultipleRowEventArgs>(multiLevelDataGridViewInstrument_SelectionChanged);
            multiLevelDataGridViewInstrument.ColumnWidthChanged += new System.EventHandler<System.Windows.Forms.DataGridViewColumnEventArgs>(multiLevelDataGridViewInstrument_ColumnWidthChanged);
            // 
            // buttonImport
            // 
            buttonImport.Location = new System.Drawing.Point(92, 14);
            buttonImport.Name = "buttonImport";
            buttonImport.Size = new System.Drawing.Size(75, 23);
            buttonImport.TabIndex = 4;
            buttonImport.Text = "Import";
            buttonImport.UseVisualStyleBackColor = true;
            buttonImport.Click += new System.EventHandler(buttonImport_Click);
            //
            // InstrumentListScreen
            //
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(multiLevelDataGridViewInstrument);
            Controls.Add(panelControls);
            Name = "InstrumentListScreen";
            Size = new System.Drawing.Size(659, 481);
            panelControls.ResumeLayout(false);
            ResumeLayout(false);
    }

    private Button buttonImport;
}
