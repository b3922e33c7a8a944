// Stand-in for the OxyPlot.WindowsForms package, which the package registry here does not serve: a small
// PlotView written for this project that renders an OxyPlot.Core 2.2.0 PlotModel with System.Drawing and
// passes mouse and key input to the plot controller. Nullable-oblivious, like the package.
#nullable disable
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace OxyPlot.WindowsForms
{
    /// <summary>
    /// A WinForms control that shows a <see cref="PlotModel"/>.
    /// </summary>
    public class PlotView : Control, IPlotView
    {
        private PlotModel _model;
        private IController _defaultController;
        private Rectangle _zoomRectangle;
        private TrackerHitResult _tracker;
        private bool _mouseInside;

        public PlotView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = Color.White;
        }

        public PlotModel Model
        {
            get => _model;
            set
            {
                if (_model == value) return;
                ((IPlotModel)_model)?.AttachPlotView(null);
                _model = value;
                ((IPlotModel)_model)?.AttachPlotView(this);
                InvalidatePlot(true);
            }
        }

        public IPlotController Controller { get; set; }

        public Cursor PanCursor { get; set; } = Cursors.Hand;
        public Cursor ZoomHorizontalCursor { get; set; } = Cursors.SizeWE;
        public Cursor ZoomRectangleCursor { get; set; } = Cursors.SizeNWSE;
        public Cursor ZoomVerticalCursor { get; set; } = Cursors.SizeNS;

        public PlotModel ActualModel => _model;
        Model IView.ActualModel => _model;
        public IController ActualController => Controller ?? (_defaultController ??= new PlotController());
        public OxyRect ClientArea => new(0, 0, ClientSize.Width, ClientSize.Height);

        /// <summary>
        /// This updates the model before the repaint is queued. OxyPlot's own PlotView only marks
        /// the model as invalid here and runs the update in OnPaint.
        /// </summary>
        public void InvalidatePlot(bool updateData)
        {
            ((IPlotModel)_model)?.Update(updateData);
            Invalidate();
        }

        public void SetCursorType(CursorType cursorType)
        {
            Cursor = cursorType switch
            {
                CursorType.Pan => PanCursor,
                CursorType.ZoomRectangle => ZoomRectangleCursor,
                CursorType.ZoomHorizontal => ZoomHorizontalCursor,
                CursorType.ZoomVertical => ZoomVerticalCursor,
                _ => Cursors.Arrow
            };
        }

        public void ShowZoomRectangle(OxyRect r)
        {
            _zoomRectangle = new Rectangle((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);
            Invalidate();
        }

        public void HideZoomRectangle()
        {
            _zoomRectangle = Rectangle.Empty;
            Invalidate();
        }

        public void SetClipboardText(string text) => Clipboard.SetText(text);

        void IPlotView.ShowTracker(TrackerHitResult trackerHitResult)
        {
            _tracker = trackerHitResult;
            Invalidate();
        }

        void IPlotView.HideTracker()
        {
            _tracker = null;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            if (_model != null)
            {
                var background = ((IPlotModel)_model).Background;
                if (background.IsVisible()) g.Clear(GraphicsRenderContext.ToColor(background));
                // An exception thrown while rendering leaves OnPaint uncaught in this stub.
                // OxyPlot's PlotView catches it and draws the exception's message on the control
                // instead.
                using var rc = new GraphicsRenderContext(g);
                ((IPlotModel)_model).Render(rc, ClientArea);
            }
            if (!_zoomRectangle.IsEmpty)
            {
                using var fill = new SolidBrush(Color.FromArgb(64, Color.Yellow));
                g.FillRectangle(fill, _zoomRectangle);
                g.DrawRectangle(Pens.Black, _zoomRectangle);
            }
            if (_tracker != null)
            {
                var text = _tracker.ToString();
                var size = g.MeasureString(text, Font);
                var top = (float)_tracker.Position.Y - size.Height - 6;
                var box = new RectangleF((float)_tracker.Position.X - size.Width / 2, top < 0 ? (float)_tracker.Position.Y + 6 : top, size.Width, size.Height);
                g.FillRectangle(Brushes.LightYellow, box);
                g.DrawRectangle(Pens.Gray, box.X, box.Y, box.Width, box.Height);
                g.DrawString(text, Font, Brushes.Black, box.Location);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            var button = e.Button switch
            {
                MouseButtons.Left => OxyMouseButton.Left,
                MouseButtons.Middle => OxyMouseButton.Middle,
                MouseButtons.Right => OxyMouseButton.Right,
                MouseButtons.XButton1 => OxyMouseButton.XButton1,
                MouseButtons.XButton2 => OxyMouseButton.XButton2,
                _ => OxyMouseButton.None
            };
            ActualController.HandleMouseDown(this, new OxyMouseDownEventArgs { ChangedButton = button, ClickCount = e.Clicks, Position = new(e.X, e.Y), ModifierKeys = Modifiers() });
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ActualController.HandleMouseMove(this, new OxyMouseEventArgs { Position = new(e.X, e.Y), ModifierKeys = Modifiers() });
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ActualController.HandleMouseUp(this, new OxyMouseEventArgs { Position = new(e.X, e.Y), ModifierKeys = Modifiers() });
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ActualController.HandleMouseWheel(this, new OxyMouseWheelEventArgs { Delta = e.Delta, Position = new(e.X, e.Y), ModifierKeys = Modifiers() });
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Mono also reports moving onto and back from a child (a tracker label shown under the
            // pointer); only the real entry and exit reach the controller, as under Windows.
            if (_mouseInside)
                return;
            _mouseInside = true;
            ActualController.HandleMouseEnter(this, new OxyMouseEventArgs { Position = CursorPosition(), ModifierKeys = Modifiers() });
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (ClientRectangle.Contains(PointToClient(Cursor.Position)))
                return;
            _mouseInside = false;
            ActualController.HandleMouseLeave(this, new OxyMouseEventArgs { Position = CursorPosition(), ModifierKeys = Modifiers() });
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            var key = e.KeyCode switch
            {
                Keys.Back => OxyKey.Backspace,
                Keys.Return => OxyKey.Enter,
                _ => Enum.TryParse(e.KeyCode.ToString(), out OxyKey k) ? k : OxyKey.Unknown
            };
            e.Handled = ActualController.HandleKeyDown(this, new OxyKeyEventArgs { Key = key, ModifierKeys = Modifiers() });
        }

        private ScreenPoint CursorPosition()
        {
            var p = PointToClient(Cursor.Position);
            return new(p.X, p.Y);
        }

        private static OxyModifierKeys Modifiers()
        {
            var keys = OxyModifierKeys.None;
            if ((ModifierKeys & Keys.Control) != 0) keys |= OxyModifierKeys.Control;
            if ((ModifierKeys & Keys.Alt) != 0) keys |= OxyModifierKeys.Alt;
            if ((ModifierKeys & Keys.Shift) != 0) keys |= OxyModifierKeys.Shift;
            return keys;
        }
    }

    /// <summary>
    /// Renders OxyPlot primitives on a <see cref="Graphics"/>; fonts are cached until disposed.
    /// </summary>
    internal sealed class GraphicsRenderContext : RenderContextBase, IDisposable
    {
        private static readonly StringFormat Format = new(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap, Trimming = StringTrimming.EllipsisCharacter };
        private readonly Graphics _g;
        private readonly Stack<GraphicsState> _clips = new();
        private readonly Dictionary<(string, double, double), Font> _fonts = new();

        public GraphicsRenderContext(Graphics g)
        {
            _g = g;
            _g.TextRenderingHint = TextRenderingHint.AntiAlias;
            RendersToScreen = true;
        }

        public static Color ToColor(OxyColor c) => Color.FromArgb(c.A, c.R, c.G, c.B);

        public override int ClipCount => _clips.Count;

        public override void PushClip(OxyRect r)
        {
            _clips.Push(_g.Save());
            _g.SetClip(new RectangleF((float)r.Left, (float)r.Top, (float)r.Width, (float)r.Height), CombineMode.Intersect);
        }

        public override void PopClip() => _g.Restore(_clips.Pop());

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0) return;
            _g.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            using var pen = CreatePen(stroke, thickness, dashArray, lineJoin);
            _g.DrawLines(pen, ToPoints(points));
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2) return;
            _g.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            var pts = ToPoints(points);
            if (fill.IsVisible())
            {
                using var brush = new SolidBrush(ToColor(fill));
                _g.FillPolygon(brush, pts);
            }
            if (stroke.IsVisible() && thickness > 0)
            {
                using var pen = CreatePen(stroke, thickness, dashArray, lineJoin);
                _g.DrawPolygon(pen, pts);
            }
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible()) return;
            var font = GetFont(fontFamily, fontSize, fontWeight);
            var size = _g.MeasureString(text, font, PointF.Empty, Format);
            if (maxSize != null) size = new SizeF(Math.Min(size.Width, (float)maxSize.Value.Width), Math.Min(size.Height, (float)maxSize.Value.Height));
            var dx = halign == HorizontalAlignment.Center ? -size.Width / 2 : halign == HorizontalAlignment.Right ? -size.Width : 0;
            var dy = valign == VerticalAlignment.Middle ? -size.Height / 2 : valign == VerticalAlignment.Bottom ? -size.Height : 0;
            var state = _g.Save();
            _g.TranslateTransform((float)p.X, (float)p.Y);
            _g.RotateTransform((float)rotate);
            _g.TranslateTransform(dx, dy);
            using var brush = new SolidBrush(ToColor(fill));
            _g.DrawString(text, font, brush, new RectangleF(PointF.Empty, size), Format);
            _g.Restore(state);
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text)) return OxySize.Empty;
            var size = _g.MeasureString(text, GetFont(fontFamily, fontSize, fontWeight), PointF.Empty, Format);
            return new OxySize(size.Width, size.Height);
        }

        public void Dispose()
        {
            foreach (var font in _fonts.Values) font.Dispose();
        }

        private Font GetFont(string family, double size, double weight)
        {
            var key = (family, size, weight);
            if (!_fonts.TryGetValue(key, out var font))
                _fonts[key] = font = new Font(family ?? "Segoe UI", (float)size, weight >= FontWeights.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
            return font;
        }

        private static Pen CreatePen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            var pen = new Pen(ToColor(stroke), (float)thickness)
            {
                LineJoin = lineJoin switch { LineJoin.Round => System.Drawing.Drawing2D.LineJoin.Round, LineJoin.Bevel => System.Drawing.Drawing2D.LineJoin.Bevel, _ => System.Drawing.Drawing2D.LineJoin.Miter }
            };
            if (dashArray != null && dashArray.Length > 0) pen.DashPattern = dashArray.Select(d => (float)Math.Max(d, 0.1)).ToArray();
            return pen;
        }

        private static PointF[] ToPoints(IList<ScreenPoint> points) => points.Select(p => new PointF((float)p.X, (float)p.Y)).ToArray();
    }
}
