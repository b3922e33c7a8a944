/*
 * Supplies OxyPlot series and annotations for a graph, with minimum and maximum values, range
 * switching, and a check of whether a data change needs a reload.
 */
using OxyPlot.Annotations;
using OxyPlot.Series;
using System.Collections.Generic;

namespace ZaldeTia.UI.Widget.Graph
{
    public interface IGraphSeriesProvider
    {
        IReadOnlyCollection<Series> Series { get; }
        IReadOnlyCollection<Annotation> Annotations { get; }
        double MinimumValue { get; }
        double MaximumValue { get; }

        void LoadData();
        void ChangeRange(GraphRange range);
        bool IsUpdateDataNeeded(DataChangedEventArgs e);
        void ReloadData();
    }
}
