using ZaldeTia.UI.Widget;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZaldeTia.UI.Component.Widget;

public partial class WidgetsHolder : UserControl
{
    // Dragging
    private enum DragMode
    {
        NONE, CREATE, MOVE, RESIZE
    };

    private WidgetPlace? _dragedPlace;

    private Size _dragedPlaceMouseOffset;

    // Creating
    private Point _dragCreateLeftTopLocation;

    private Point _dragCreateRightBottomLocation;

    private int _width;

    private bool _allowDragDrop = true;

    private readonly List<WidgetPlace> _widgets = new();

    private readonly ColumnStyle _columnStyle = new(SizeType.Percent, 100);

    private readonly RowStyle _rowStyle = new(SizeType.Absolute, 50);

    private readonly RowStyle _onlyRowStyle = new(SizeType.Percent, 100);

    private DragMode _dragMode = DragMode.NONE;

    private readonly ObservableCollection<WidgetAction> _widgetActions = new();

    private static readonly string NewWidgetTitle = "New widget";

    [Browsable(false)]
    public int ColumnCount => tableLayoutPanel.ColumnCount;

    [Browsable(false)]
    public int RowCount => tableLayoutPanel.RowCount;

    [Browsable(true)]
    public bool AllowDragDrop
    {
        get => _allowDragDrop;
        set
        {
            _allowDragDrop = value;
            foreach (var widget in _widgets)
            {
                widget.AllowDragAndDrop = value;
            }
        }
    }

    [Browsable(false)]
    public bool IsInCreateMode => _dragMode == DragMode.CREATE;

    [Browsable(true)]
    public event EventHandler<WidgetCreatedEventArgs>? WidgetCreated;

    [Browsable(true)]
    public event EventHandler<WidgetRectangleEventArgs>? WidgetMoved;

    [Browsable(true)]
    public event EventHandler<WidgetRectangleEventArgs>? WidgetResized;

    public IList<WidgetAction> WidgetActions => _widgetActions;

    public WidgetsHolder()
    {
        InitializeComponent();

        // Clear both table styles.
        tableLayoutPanel.RowStyles.Clear();
        tableLayoutPanel.ColumnStyles.Clear();
        ChangeColumnCount(1);
        ChangeRowCount(1);
        MouseWheel += WidgetsHolder_MouseWheel;

        // HACK: Reset scroll so it no longer shows after restart.
        AutoScroll = false;
        HorizontalScroll.Maximum = 0;
        AutoScroll = true;

        // Respond to widget actions changes.
        _widgetActions.CollectionChanged += WidgetActions_CollectionChanged;
    }

    public void AddWidget(IWidget widget, Rectangle widgetRectangle, string title = "")
    {
        AddWidget(widget, widgetRectangle.X, widgetRectangle.Y,
            widgetRectangle.Width, widgetRectangle.Height, title);
    }

    public void AddWidget(IWidget widget, int x, int y, int width, int height, string title = "")
    {
        // Checked argument.
        if (widget is null)
            throw new ArgumentNullException(nameof(widget));
        // x must lie inside the grid, while y may lie past the last row, which adds rows below.
        if (x < 0 || x >= ColumnCount)
            throw new ArgumentOutOfRangeException(nameof(x));
        if (y < 0)
            throw new ArgumentOutOfRangeException(nameof(y));
        if (width < 1)
            throw new ArgumentOutOfRangeException(nameof(width));
        if (height < 1)
            throw new ArgumentOutOfRangeException(nameof(height));
        if (x + width > ColumnCount)
            throw new ArgumentException("Widget with this x coord and width would get out of bounds.");

        // Expand table layout panel.
        var rectangle = new Rectangle(x, y, width, height);
        if (!IsPlaceEmpty(rectangle))
            throw new ArgumentException("Can not add the widget because the place is already occupied.");
        if (y + height > RowCount)
            ChangeRowCount(y + height);

        // Create place.
        var place = new WidgetPlace(widget, rectangle, this)
        {
            Title = title,
            Header = ColumnCount != 1,
            AllowDragAndDrop = AllowDragDrop,
        };
        _widgets.Add(place);

        // Put place in the correct position.
        PutPlaceToPosition(place, x, y, width, height);

        // Register events.
        RegisterEvents(place);

        // Event handlers.
        place.WidgetDragBegin += WidgetPlace_WidgetDragBegin;
        place.WidgetDragEnd += WidgetPlace_WidgetDragEnd;
        place.WidgetResizeBegin += WidgetPlace_WidgetResizeBegin;
        place.WidgetResizeEnd += WidgetPlace_WidgetResizeEnd;
    }

    public void RemoveWidget(IWidget widget)
    {
        // Find place with same widget.
        var place = _widgets.Find(place => place.Widget == widget);
        if (place is null)
            return;

        // Unregister event handlers.
        place.WidgetDragBegin -= WidgetPlace_WidgetDragBegin;
        place.WidgetDragEnd -= WidgetPlace_WidgetDragEnd;

        _widgets.Remove(place);
        tableLayoutPanel.Controls.Remove(place);

        RemoveSpareRows();

        // A widget removed during a drag sits on this control, not in the table, so the drag ends
        // and it is taken off this control too.
        if (_dragedPlace == place)
        {
            _dragMode = DragMode.NONE;
            _dragedPlace = null;
            Controls.Remove(place);
        }
    }

    /// <summary>
    /// Disabling the places lets clicks reach the holder, so a drag can begin over existing
    /// widgets.
    /// </summary>
    public void EnterWidgetCreateMode()
    {
        _dragMode = DragMode.CREATE;
        Cursor = Cursors.Cross;

        // Disable mouse events for children widgets.
        foreach (var place in _widgets)
        {
            place.Enabled = false;
        }
    }

    public void LeaveWidgetCreateMode()
    {
        _dragMode = DragMode.NONE;
        _dragCreateLeftTopLocation = Point.Empty;
        _dragCreateRightBottomLocation = Point.Empty;
        Cursor = Cursors.Default;

        // Enable mouse events for children widgets.
        foreach (var place in _widgets)
        {
            place.Enabled = true;
        }

        // Clear drawings.
        Invalidate(true);
    }

    /// <summary>
    /// Smallest column count that still holds every widget, at least 1.
    /// </summary>
    public int GetMinimalColumnCount()
    {
        int columnCount = 1;

        // Increase column count for every widget place.
        // Old place with many columns could be replaced by new widgets.
        foreach (var place in _widgets)
        {
            if (place.Rectangle.Right > columnCount)
            {
                columnCount = place.Rectangle.Right;
            }
        }

        return columnCount;
    }

    /// <summary>
    /// Hooks the mouse and paint handlers on the control and all its children, so a drag or frame
    /// also works over widget content.
    /// </summary>
    private void RegisterEvents(Control control)
    {
        control.MouseDown += WidgetsHolder_MouseDown;
        control.MouseMove += WidgetsHolder_MouseMove;
        control.MouseUp += WidgetsHolder_MouseUp;
        control.Paint += WidgetHolder_Paint;
        foreach (Control childControl in control.Controls)
            RegisterEvents(childControl);
    }

    public void ChangeColumnCount(int count)
    {
        // Check arguments.
        if (count < 1)
            throw new ArgumentOutOfRangeException(nameof(count));

        // Check if some column will be removed.
        int oldCount = ColumnCount;
        // The table must be made Fill when leaving one column, before the early return, so the
        // dock matches the column count even if the count stays the same.
        if (oldCount == 1 && tableLayoutPanel.Dock != DockStyle.Fill)
            tableLayoutPanel.Dock = DockStyle.Fill;
        if (oldCount == count)
            return;
        // Columns are only removed when no widget reaches into them.
        if (oldCount > count)
            foreach (var place in _widgets)
                if (place.Rectangle.Right > count)
                    throw new ArgumentException("There are widgets in the removed columns.");

        tableLayoutPanel.SuspendLayout();

        // Enable full height only when one column is set.
        tableLayoutPanel.Dock = count == 1 ? DockStyle.Fill : DockStyle.Top;

        // Add columns if needed, and remove the extra ones: Mono's TableLayoutPanel shares the
        // width among all percentage styles, not only the first ColumnCount of them.
        for (int i = tableLayoutPanel.ColumnStyles.Count; i < count; i++)
        {
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(_columnStyle.SizeType, _columnStyle.Width));
        }
        while (tableLayoutPanel.ColumnStyles.Count > count)
            tableLayoutPanel.ColumnStyles.RemoveAt(count);
        tableLayoutPanel.ColumnCount = count;

        // Update header if switched from one column.
        bool header = count != 1;
        foreach (var widget in _widgets)
        {
            widget.Header = header;
        }

        tableLayoutPanel.ResumeLayout();

        UpdateRowsHeight();
    }

    private void ChangeRowCount(int count)
    {
        // Check arguments.
        if (count < 1)
            throw new ArgumentOutOfRangeException(nameof(count));
        int oldCount = RowCount;
        if (oldCount == count)
            return;
        // Rows are only removed when no widget reaches into them.
        if (oldCount > count)
            foreach (var place in _widgets)
                if (place.Rectangle.Bottom > count)
                    throw new ArgumentException("There are widgets in the removed rows.");

        tableLayoutPanel.SuspendLayout();

        // Only missing styles are added; extra ones are left, as RowCount decides the used rows.
        for (int i = tableLayoutPanel.RowStyles.Count; i < count; i++)
        {
            tableLayoutPanel.RowStyles.Insert(i, new RowStyle(_rowStyle.SizeType, _rowStyle.Height));
        }
        tableLayoutPanel.RowCount = count;

        tableLayoutPanel.ResumeLayout(true);
    }

    /// <summary>
    /// Rows are kept square, so each row height is set to the width of the first column. With one
    /// column a single percent row fills the height instead.
    /// </summary>
    private void UpdateRowsHeight()
    {
        tableLayoutPanel.SuspendLayout();

        // Row height equals column width.
        int[] columnWidths = tableLayoutPanel.GetColumnWidths();
        int columnWidth = columnWidths[0];
        _rowStyle.Height = columnWidth;

        // Rebuild row styles collection.
        tableLayoutPanel.RowStyles.Clear();
        if (tableLayoutPanel.ColumnCount > 1)
        {
            for (int i = 0; i < RowCount; i++)
            {
                tableLayoutPanel.RowStyles.Add(new RowStyle(_rowStyle.SizeType, _rowStyle.Height));
            }
        }
        else
        {
            tableLayoutPanel.RowStyles.Add(_onlyRowStyle);
        }

        tableLayoutPanel.ResumeLayout(true);
    }

    public bool IsPlaceEmpty(int x, int y, int width, int height)
    {
        return IsPlaceEmpty(new Rectangle(x, y, width, height));
    }

    public bool IsPlaceEmpty(Rectangle rectangle)
    {
        return IsPlaceEmpty(rectangle, null);
    }

    public bool IsPlaceEmpty(Rectangle rectangle, IWidget? excludedWidget)
    {
        foreach (var place in _widgets)
        {
            if (place.Widget != excludedWidget && place.Rectangle.IntersectsWith(rectangle))
                return false;
        }
        return true;
    }

    public int GetColumn(int x)
    {
        return CalculateCoord(x, tableLayoutPanel.Padding.Left,
            tableLayoutPanel.GetColumnWidths());
    }

    public int GetRow(int y)
    {
        var cells = tableLayoutPanel.GetRowHeights();
        // With a single row the table stretches that row to fill the panel, so its measured height
        // is not a cell size; the square row height from the style is used instead.
        if (cells.Length <= 1)
            cells = new int[] { (int)_rowStyle.Height };

        return CalculateCoord(y, tableLayoutPanel.Padding.Top, cells);
    }

    /// <summary>
    /// Maps a pixel offset to a cell index by subtracting cell sizes in turn. Past the last cell it
    /// keeps stepping by the last cell's size, so points below the grid still give a row index,
    /// e.g. cells {50,50}, point 130 gives 2. Throws when the point lies left of or above the
    /// padding.
    /// </summary>
    private static int CalculateCoord(int point, int padding, int[] cells)
    {
        // Move coord to be 0-based.
        point -= padding;

        // Subtract cell sizes until the point is in a cell.
        int index;
        for (index = 0; index < cells.Length; index++)
        {
            if (cells[index] > point)
                return index;
            point -= cells[index];
        }

        // Point is out of the last cell.
        index = cells.Length;
        int lastCellSize = cells[cells.Length - 1];
        while (point >= 0)
        {
            if (lastCellSize > point)
                return index;
            point -= lastCellSize;
            index++;
        }

        throw new ArgumentOutOfRangeException(nameof(point));
    }

    /// <summary>
    /// UpdateRowsHeight makes the table lay out again, which raises Resize once more; comparing the
    /// stored width stops that loop.
    /// </summary>
    private void WidgetsHolder_Resize(object sender, EventArgs e)
    {
        // Only resize when width has changed.
        // Perevent infinite loop, because tableLayoutPanel
        // renders again after size change.
        if (_width != Width)
        {
            UpdateRowsHeight();
        }

        _width = Width;
    }

    // Handle dragging to create new widget.
    private void WidgetsHolder_MouseDown(object? sender, MouseEventArgs e)
    {
        // Check that the widget creating is in progress.
        if (_dragMode != DragMode.CREATE || e.Button != MouseButtons.Left ||
            sender is not Control senderControl)
            return;

        // Save drag-end point.
        var mousePos = PointToClient(senderControl.PointToScreen(e.Location))
            + new Size(0, VerticalScroll.Value);
        _dragCreateLeftTopLocation = PointToScreen(mousePos);
    }

    private void WidgetsHolder_MouseUp(object? sender, MouseEventArgs e)
    {
        // Check that the widget creating is in progress.
        if (_dragMode != DragMode.CREATE)
            return;

        // Get points relative to this.
        var leftTop = PointToClient(_dragCreateLeftTopLocation);
        var rightBottom = PointToClient(_dragCreateRightBottomLocation)
            + new Size(0, VerticalScroll.Value);

        int column = GetColumn(leftTop.X);
        int row = GetRow(leftTop.Y);
        // Width and height count the cells from start to end inclusive, so a click in one cell
        // gives 1×1.
        int width = GetColumn(rightBottom.X) - column + 1;
        int height = GetRow(rightBottom.Y) - row + 1;

        // Create mode ends before the checks, so a rejected drag also leaves the mode and clears
        // the drawn frame.
        LeaveWidgetCreateMode();

        // Check that the size are correct.
        if (width < 1 || height < 1)
        {
            MessageBox.Show("The size of the widget can not be negative.", "Can not create widget",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        if (column + width > ColumnCount)
        {
            MessageBox.Show("The widget is out of bounds.", "Can not create widget",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        if (!IsPlaceEmpty(column, row, width, height))
        {
            MessageBox.Show("Widgets can not overlap.", "Can not create widget",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // Create new widget.
        var widget = WidgetTypes.BLANK.CreateWidget("{}");
        AddWidget(widget, column, row, width, height, NewWidgetTitle);
        OnWidgetCreated(new WidgetCreatedEventArgs(widget,
            new(column, row, width, height), NewWidgetTitle));
    }

    private void WidgetsHolder_MouseMove(object? sender, MouseEventArgs e)
    {
        if (_dragMode == DragMode.MOVE)
        {
            MoveDraggedWidget();
        }
        else if (_dragMode == DragMode.RESIZE)
        {
            ResizeDraggedWidget();
        }

        // Check that the widget creating is in progress.
        else if (_dragMode != DragMode.CREATE || _dragCreateLeftTopLocation == Point.Empty ||
            e.Button != MouseButtons.Left || sender is not Control senderControl)
            return;

        else
        {
            // Save drag-end point.
            _dragCreateRightBottomLocation = senderControl.PointToScreen(e.Location);

            // Redraw this control.
            Invalidate(true);
        }
    }

    // Handle scrolling while moving or resizing the widget.
    private void WidgetsHolder_MouseWheel(object? sender, MouseEventArgs e)
    {
        if (_dragMode == DragMode.MOVE)
        {
            MoveDraggedWidget();
        }
        else if (_dragMode == DragMode.RESIZE)
        {
            ResizeDraggedWidget();
        }
    }

    // Handle scrolling while moving or resizing the widget.
    private void WidgetsHolder_Scroll(object? sender, ScrollEventArgs e)
    {
        if (e.ScrollOrientation != ScrollOrientation.VerticalScroll ||
            !VerticalScroll.Visible)
            return;

        if (_dragMode == DragMode.MOVE)
        {
            MoveDraggedWidget();
        }
        else if (_dragMode == DragMode.RESIZE)
        {
            ResizeDraggedWidget();
        }
    }

    private void WidgetHolder_Paint(object? sender, PaintEventArgs e)
    {
        // Check that the widget creating is in progress.
        if (_dragMode != DragMode.CREATE || _dragCreateLeftTopLocation == Point.Empty ||
            _dragCreateRightBottomLocation == Point.Empty || sender is not Control senderControl)
            return;

        // Get points relative to passed control.
        var graphics = e.Graphics;
        // The start point already holds the scroll offset, so it is taken off again for drawing;
        // the end point is stored without it.
        var leftTop = senderControl.PointToClient(_dragCreateLeftTopLocation)
            - new Size(0, VerticalScroll.Value);
        var rightBottom = senderControl.PointToClient(_dragCreateRightBottomLocation);
        graphics.DrawRectangle(Pens.Black, leftTop.X, leftTop.Y, rightBottom.X - leftTop.X, rightBottom.Y - leftTop.Y);
    }

    // ---------- WidgetPlace events ----------

    private void WidgetPlace_WidgetDragBegin(object? sender, MouseEventArgs e)
    {
        // Check that just no other action with widget is being executed.
        if (!AllowDragDrop || _dragMode != DragMode.NONE ||
            sender is not WidgetPlace place)
            return;

        _dragMode = DragMode.MOVE;
        _dragedPlace = place;
        // Keeps the grab point inside the place so it moves with the cursor without jumping to the
        // cursor's corner.
        _dragedPlaceMouseOffset = new Size(e.Location);
        LiftUpWidgetPlaceOfGrid(place);
    }

    private void WidgetPlace_WidgetDragEnd(object? sender, MouseEventArgs e)
    {
        if (sender is not WidgetPlace place || _dragMode != DragMode.MOVE ||
            place != _dragedPlace)
            return;

        _dragMode = DragMode.NONE;
        _dragedPlace = null;

        // Calculate new placement in grid.
        int placeColumn = GetColumn(place.Location.X);
        int placeRow = GetRow((place.Location
            + new Size(0, VerticalScroll.Value)).Y);
        int placeWidth = place.Rectangle.Width;
        int placeHeight = place.Rectangle.Height;
        var placeRectangleNew = new Rectangle(placeColumn, placeRow,
            placeWidth, placeHeight);

        // Move plase to position.
        Controls.Remove(place);
        if (PutPlaceToPositionOrFallback(place, placeRectangleNew))
        {
            OnWidgetMoved(new(place.Widget, place.Rectangle));
        }

        // Focus widget to catch keystrokes.
        place.Focus();
    }

    private void WidgetPlace_WidgetResizeBegin(object? sender, MouseEventArgs e)
    {
        // Check that just no other action with widget is being executed.
        if (!AllowDragDrop || _dragMode != DragMode.NONE ||
            sender is not WidgetPlace place)
            return;

        _dragMode = DragMode.RESIZE;
        _dragedPlace = place;
        // Keeps the distance from the cursor to the bottom-right corner so the corner follows the
        // mouse.
        _dragedPlaceMouseOffset = place.Size - new Size(e.Location);
        LiftUpWidgetPlaceOfGrid(place);
    }

    private void WidgetPlace_WidgetResizeEnd(object? sender, MouseEventArgs e)
    {
        if (sender is not WidgetPlace place || _dragMode != DragMode.RESIZE ||
            place != _dragedPlace)
            return;

        _dragMode = DragMode.NONE;
        _dragedPlace = null;

        // Calculate new placement in grid.
        int placeX = place.Rectangle.X;
        int placeY = place.Rectangle.Y;
        // The new span runs from the fixed top-left cell to the cell holding the dropped
        // bottom-right corner, e.g. top 2 and corner in row 4 gives height 3.
        int placeWidth = GetColumn(place.Location.X + place.Width) - place.Rectangle.X + 1;
        int placeHeight = GetRow(place.Location.Y + place.Height + VerticalScroll.Value)
            - place.Rectangle.Y + 1;
        var placeRectangleNew = new Rectangle(placeX, placeY, placeWidth, placeHeight);

        // Resize plase.
        Controls.Remove(place);
        if (PutPlaceToPositionOrFallback(place, placeRectangleNew))
        {
            OnWidgetResized(new(place.Widget, place.Rectangle));
        }

        // Focus widget to catch keystrokes.
        place.Focus();
    }

    /// <summary>
    /// Move widget place out of the grid.
    /// Fixes bug where controls on gridw would disappear behind places.
    /// </summary>
    private void LiftUpWidgetPlaceOfGrid(WidgetPlace place)
    {
        // Place location is in table coordinates, which include the scrolled offset, so the scroll
        // value is taken off to get the position on this control.
        var location = place.Location - new Size(0, VerticalScroll.Value);
        int width = place.Width;
        int height = place.Height;

        tableLayoutPanel.SuspendLayout();

        // Move outside of the grid.
        place.SuspendLayout();
        place.Dock = DockStyle.None;
        tableLayoutPanel.Controls.Remove(place);
        place.Location = location;
        place.Width = width;
        place.Height = height;
        place.ResumeLayout();
        Controls.Add(place);

        // Move to top. Drag events instead of mouse move are not necessary,
        // because the mouse is always in the place - it is always pressed.
        place.BringToFront();

        tableLayoutPanel.ResumeLayout();

        // Focus widget to catch keystrokes.
        place.Focus();
    }

    /// <summary>
    /// Returns false if widget has been put to original position,
    /// because the new position is occupied.
    /// </summary>
    private bool PutPlaceToPositionOrFallback(WidgetPlace place,
        Rectangle newRectangle)
    {
        bool isEmpty = IsPlaceEmpty(newRectangle, place.Widget);

        // Check that it fits in the grid.
        if (!isEmpty || newRectangle.X < 0 || newRectangle.Y < 0
            || newRectangle.X + newRectangle.Width > ColumnCount
            || newRectangle.Width < 1 || newRectangle.Height < 1)
        {
            // Put widget to original place.
            PutPlaceToPosition(place, place.Rectangle);
        }
        else
        {
            // Expand grid if needed.
            if (newRectangle.Y + newRectangle.Height > RowCount)
                ChangeRowCount(newRectangle.Y + newRectangle.Height);

            // Put widget to new position.
            PutPlaceToPosition(place, newRectangle);

            // Check that it has actually change position.
            if (place.Rectangle != newRectangle)
            {
                // Remove unecessary rows.
                place.Rectangle = newRectangle;
                // Rows are trimmed only after the stored rectangle is updated, because the count
                // is taken from the widgets' stored rectangles.
                RemoveSpareRows();
                return true;
            }
        }
        return false;
    }

    private void MoveDraggedWidget()
    {
        // Move widget with mouse.
        if (_dragedPlace is null)
            return;

        var mouseLocation = PointToClient(MousePosition);
        var newLocation = mouseLocation - _dragedPlaceMouseOffset;
        var nextPosition = newLocation + new Size(_dragedPlace.Width, 0);

        // Check that the widget is not far outside.
        if (nextPosition.X >= Width)
        {
            // Move mouse back to the widget.
            Cursor.Position = PointToScreen(_dragedPlace.Location + _dragedPlaceMouseOffset);
        }
        else
        {
            _dragedPlace.Location = newLocation;
        }
    }

    private void ResizeDraggedWidget()
    {
        // Move widget with mouse.
        if (_dragedPlace is null)
            return;

        var mouseLocation = PointToClient(MousePosition);
        var newRightBottom = mouseLocation + _dragedPlaceMouseOffset;
        var newSize = new Size(newRightBottom) - new Size(_dragedPlace.Location);
        var nextPosition = _dragedPlace.Location + newSize;

        // Check that the widget is not too small or too far outside.
        if (newSize.Width < _rowStyle.Height / 2 || newSize.Height < _rowStyle.Height / 2
            || nextPosition.X >= Width)
        {
            // Move mouse back to the widget.
            Cursor.Position = PointToScreen(_dragedPlace.Location + _dragedPlace.Size - _dragedPlaceMouseOffset);
        }
        else
        {
            _dragedPlace.Size = newSize;
        }
    }

    private void PutPlaceToPosition(WidgetPlace place, Rectangle rectangle)
    {
        PutPlaceToPosition(place, rectangle.X, rectangle.Y,
            rectangle.Width, rectangle.Height);
    }

    /// <summary>
    /// The place is docked to fill its cells, which undoes the free docking set while lifting it.
    /// </summary>
    private void PutPlaceToPosition(WidgetPlace place,
        int column, int row, int width, int height)
    {
        tableLayoutPanel.SuspendLayout();

        tableLayoutPanel.Controls.Add(place, column, row);
        tableLayoutPanel.SetColumnSpan(place, width);
        tableLayoutPanel.SetRowSpan(place, height);
        place.Dock = DockStyle.Fill;

        tableLayoutPanel.ResumeLayout();
    }

    /// <summary>
    /// Row count becomes the lowest widget bottom, at least 1.
    /// </summary>
    private void RemoveSpareRows()
    {
        // Find the widget with the greatest row.
        int rowCount = 1;
        foreach (var place in _widgets)
        {
            int rowNext = place.Rectangle.Bottom;
            if (rowNext > rowCount)
                rowCount = rowNext;
        }

        // Set row count by the found widget.
        ChangeRowCount(rowCount);
    }

    // Events.
    protected virtual void OnWidgetCreated(WidgetCreatedEventArgs e)
        => WidgetCreated?.Invoke(this, e);

    protected virtual void OnWidgetMoved(WidgetRectangleEventArgs e)
        => WidgetMoved?.Invoke(this, e);

    protected virtual void OnWidgetResized(WidgetRectangleEventArgs e)
        => WidgetResized?.Invoke(this, e);

    // Change scrolling to not scroll last line to view.
    // Only used for widget dragging.
    protected override Point ScrollToControl(Control activeControl)
    {
        return _dragMode == DragMode.MOVE || _dragMode == DragMode.RESIZE
            ? DisplayRectangle.Location
            : base.ScrollToControl(activeControl);
    }

    // Reflect widget actions changes.
    private void WidgetActions_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var place in _widgets)
        {
            place.RefreshMenuItems();
        }
    }
}
