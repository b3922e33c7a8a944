namespace ZaldeTia.UI.Widget.Graph;

// A graph value source this is based upon another graph value source,
// but then computes the differences between consecutive points. This is generally used
// to display differences between points of the original series,
// for example to display a profit earned at a certain day or to display
// a rate of change.
public class IntervalValueSource : IGraphValueSource {

    // The value source this is based on.
    private readonly IGraphValueSource _valueSource;

    public IntervalValueSource(IGraphValueSource valueSource) {
        _valueSource = valueSource;
    }

    // This evaluates the base value source and changes the close value data
    // to be based on the previous value.
    public IEnumerable<GraphDataPoint> LoadData() {
        var dataPoints = _valueSource.LoadData();
        // double.MinValue marks "no previous point", so the first point always becomes 0. Example:
        // closes 10, 13, 11 become 0, 3, -2.
        double last = double.MinValue;

        // Iterate over the data and change the close values.
        foreach (var point in dataPoints) {
            // The original close must be kept before overwriting, because the next difference uses
            // it.
            var newLast = point.Close;
            point.Close = last == double.MinValue ? 0 : point.Close - last;
            last = newLast;
        }
        // Points are changed in place and the same objects are returned.
        return dataPoints;
    }

    // Passes the change range request to the base value source.
    public void ChangeRange(GraphRange range) {
        _valueSource.ChangeRange(range);
    }

    // Checks if update is needed according to the base value source.
    public bool IsUpdateDataNeeded(DataChangedEventArgs e) {
        return _valueSource.IsUpdateDataNeeded(e);
    }

    // Reloads the data in the base value source; the caller's LoadData then computes the
    // differences once.
    public void ReloadData() {
        _valueSource.ReloadData();
    }
}
