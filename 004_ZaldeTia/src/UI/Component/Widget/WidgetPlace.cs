/*
 * Frames one widget's control with a header bar, an options menu and a resize grip, and turns
 * mouse presses on these into drag and resize events. The public constructor docks the widget's
 * control into the body panel and builds the menu from the owner's WidgetActions. It then starts
 * the widget's data load in the background and shows an error box if the load faults. Left-button
 * down and up on the header or its title label raise the drag events. On the grip they raise the
 * resize events, with the position converted to this control's coordinates. AllowDragAndDrop only
 * changes the header cursor and the grip's visibility.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZaldeTia.UI.Widget;
using ZaldeTia.UI.Component;

namespace ZaldeTia.UI.Component.Widget
{
    [ToolboxItem(false)]
    public partial class WidgetPlace : UserControl
    {
        /// <summary>
        /// Supplies the WidgetActions list each time the menu is rebuilt.
        /// </summary>
        private readonly WidgetsHolder _owner;
        public IWidget Widget { get; init; }
        public Rectangle Rectangle { get; set; }

        public event EventHandler<MouseEventArgs> WidgetDragBegin;
        public event EventHandler<MouseEventArgs> WidgetDragEnd;
        public event EventHandler<MouseEventArgs> WidgetResizeBegin;
        public event EventHandler<MouseEventArgs> WidgetResizeEnd;

        bool _allowDragAndDrop = true;

        public bool Header
        {
            get => panelHeader.Visible;
            set => panelHeader.Visible = value;
        }

        public bool AllowDragAndDrop
        {
            get => _allowDragAndDrop;
            set
            {
                _allowDragAndDrop = value;
                this.panelHeader.Cursor = value ? System.Windows.Forms.Cursors.SizeAll : System.Windows.Forms.Cursors.Arrow;
                this.labelResize.Visible = value;
            }
        }

        public string Title
        {
            get => labelHeaderTitle.Text;
            set => labelHeaderTitle.Text = value;
        }

        /// <summary>
        /// Runs the designer setup and shared styling; being private, it is reached only through
        /// the public constructor, which chains to it.
        /// </summary>
        private WidgetPlace()
        {
            InitializeComponent();

            this.Dock = DockStyle.Fill;
            buttonOptions.Cursor = Cursors.Arrow;
            // Mono draws no text in the 20 px button at the 9 pt default font, so ☰ gets 8 pt.
            buttonOptions.Font = new Font(Font.FontFamily, 8F);

            // Null-forgiving placeholders satisfy nullable checks until the public constructor
            // assigns the real values.
            _owner = null!;
            Widget = null!;
        }

        public WidgetPlace(IWidget widget, Rectangle rectangle, WidgetsHolder owner) : this()
        {
            this.Widget = widget;
            this.Rectangle = rectangle;
            _owner = owner;
            // Layout is suspended while the widget control is docked and menu items are built, so
            // the frame lays out once at ResumeLayout.
            SuspendLayout();

            var userControl = widget.UserControl;
            userControl.Dock = DockStyle.Fill;
            panelWidget.Controls.Add(userControl);
            RefreshMenuItems();
            
            ResumeLayout();
            // The load is not awaited, so the constructor returns at once; the continuation reacts
            // only to a faulted task, flattening the AggregateException to show its message.
            widget.LoadDataAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    ScreenUtils.ShowErrorMessageBox(t.Exception!.Flatten().Message);
                }
            });
        }

        internal void RefreshMenuItems()
        {
            // Clearing first lets this run again after the owner's actions change without
            // duplicating entries.
            this.contextMenuStripOptions.Items.Clear();
            foreach(var action in _owner.WidgetActions)
            {
                var c = new ToolStripMenuItem
                {
                    Text = action.Title
                };
                // Each lambda captures its own loop action and passes this place's widget.
                c.Click += (sender, e) => action.Action(this.Widget);
                this.contextMenuStripOptions.Items.Add(c);
            }
            // With no actions the ☰ button is hidden rather than opening an empty menu.
            buttonOptions.Visible = this.contextMenuStripOptions.Items.Count > 0;
        }

        private void panelHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Drag events pass e unchanged, so the position is relative to whichever of the
                // header panel or title label got the press.
                OnWidgetDragBegin(e);
            }
        }

        private void panelHeader_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                OnWidgetDragEnd(e);
            }
        }

        private void buttonOptions_Click(object sender, EventArgs e)
        {
            // Anchored at the button's bottom-right corner with BelowLeft, the menu opens beneath
            // the button and extends leftward.
            this.contextMenuStripOptions.Show(this.buttonOptions, new System.Drawing.Point(this.buttonOptions.Width, this.buttonOptions.Height), ToolStripDropDownDirection.BelowLeft);
        }

        protected virtual void OnWidgetDragBegin(MouseEventArgs e)
        {
            this.WidgetDragBegin?.Invoke(this, e);
        }

        protected virtual void OnWidgetDragEnd(MouseEventArgs e)
        {
            this.WidgetDragEnd?.Invoke(this, e);
        }

        protected virtual void OnWidgetResizeBegin(MouseEventArgs e)
        {
            this.WidgetResizeBegin?.Invoke(this, e);
        }

        protected virtual void OnWidgetResizeEnd(MouseEventArgs e)
        {
            this.WidgetResizeEnd?.Invoke(this, e);
        }

        private void labelResize_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Grip coordinates are relative to the label, so they are converted to this
                // control's client space before raising.
                OnWidgetResizeBegin(CreateMouseEventArgs(e, this.labelResize));
            }
        }

        private void labelResize_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                OnWidgetResizeEnd(CreateMouseEventArgs(e, this.labelResize));
            }
        }

        private MouseEventArgs CreateMouseEventArgs(MouseEventArgs e, Control control)
        {
            // Converts through screen coordinates; e.g. a press at (5,5) on the grip at its
            // initial (138,138) becomes (143,143).
            var loc = this.PointToClient(control.PointToScreen(e.Location));
            return new MouseEventArgs(e.Button, e.Clicks, loc.X, loc.Y, e.Delta);
        }
    }
}
