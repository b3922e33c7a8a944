/*
 * Shows a graph widget above a bottom panel holding one button. The constructors build the widget
 * either from a saved entity or from given series. LoadDataAsync sets the window title and then
 * loads the widget, and the button either closes the hosting form or switches back to
 * PreviousScreen. The host must set BaseForm before LoadDataAsync or a click, because both
 * dereference it.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Widget;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Screen
{
    /// <summary>
    /// Shows one graph over the whole screen through a graph widget.
    /// </summary>
    [ToolboxItem(false)]
    public class GraphViewScreen : UserControl, IEntityScreen<GraphEntity>
    {
        private readonly GraphEntity _displayedEntity;
        private readonly GraphWidget _graphWidget;
        /// <summary>
        /// True for a graph opened as the first screen of its own window or dialog: the button
        /// then closes that window instead of going back to the previous screen.
        /// </summary>
        private readonly bool _closeForm;

        public IScreen? PreviousScreen { get; set; }
        public GraphEntity DisplayedEntity => _displayedEntity;
        public UserControl UserControl => this;
        public IFormBase? BaseForm { get; set; } = null;

        private IContainer? components = null;

        private GraphViewScreen(GraphEntity entity, GraphWidget graphWidget, bool closeForm)
        {
            // InitializeComponent runs first because the button it creates is relabelled just
            // below, and the widget is added only after the designer controls exist.
            InitializeComponent();
            _displayedEntity = entity;
            _graphWidget = graphWidget;
            _closeForm = closeForm;
            buttonBack.Text = closeForm ? "Close" : "Back";

            var control = graphWidget.UserControl;
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            // BringToFront puts the filled widget last in docking order, so the bottom-docked
            // panel claims its strip first and the widget takes only the remaining space.
            control.BringToFront();
        }

        /// <summary>
        /// A saved graph; its series are read from the database.
        /// </summary>
        public GraphViewScreen(GraphEntity entity, IScreen? previousScreen = null)
            : this(entity, new GraphWidget(entity), false)
        {
            PreviousScreen = previousScreen;
        }

        /// <summary>
        /// A graph with the given series, which need not be saved (quick graphs, previews).
        /// </summary>
        public GraphViewScreen(GraphEntity entity, IReadOnlyCollection<GraphSeriesEntity> series, bool closeForm)
            : this(entity, new GraphWidget(entity, series), closeForm)
        {
        }

        public async Task LoadDataAsync()
        {
            // An empty name gives the plain title "Graph"; a graph named "Prices" gives "Graph -
            // Prices".
            BaseForm!.ScreenTitle = _displayedEntity.Name == "" ? "Graph" : "Graph - " + _displayedEntity.Name;

            await _graphWidget.LoadDataAsync();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (_closeForm)
                BaseForm!.CloseForm();
            else
                BaseForm!.SwitchScreen(PreviousScreen, true, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panelControls = new Panel();
            buttonBack = new Button();
            panelControls.SuspendLayout();
            SuspendLayout();
            // 
            // panelControls
            // 
            panelControls.Controls.Add(buttonBack);
            panelControls.Dock = DockStyle.Bottom;
            panelControls.Location = new Point(0, 458);
            panelControls.Name = "panelControls";
            panelControls.Size = new Size(700, 42);
            panelControls.TabIndex = 1;
            // 
            // buttonBack
            // 
            buttonBack.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonBack.Location = new Point(613, 10);
            buttonBack.Name = "buttonBack";
            buttonBack.Size = new Size(75, 23);
            buttonBack.TabIndex = 0;
            buttonBack.Text = "Back";
            buttonBack.UseVisualStyleBackColor = true;
            buttonBack.Click += buttonBack_Click;
            // 
            // GraphViewScreen
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelControls);
            Name = "GraphViewScreen";
            Size = new Size(700, 500);
            panelControls.ResumeLayout(false);
            ResumeLayout(false);
        }

        private Panel panelControls = null!;
        private Button buttonBack = null!;
    }
}
