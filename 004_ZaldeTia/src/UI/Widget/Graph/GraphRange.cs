/*
 * Holds a graph time window as an optional start, an optional end and a length in days. A missing
 * end means the current time rounded up to the next minute and is read again on every access. A
 * missing start is worked out as end minus length.
 */
using System;

namespace ZaldeTia.UI.Widget.Graph
{
    /// <summary>
    /// Type containing date and time range for graph.
    /// </summary>
    public readonly struct GraphRange
    {
        public DateTime Start { get => _start.HasValue ? _start.Value : GetStartDateTime(); }
        public DateTime End { get => _end.HasValue ? _end.Value : RoundToMinutes(DateTime.Now); }

        private readonly DateTime? _start;
        private readonly DateTime? _end;
        private readonly double _length;

        public GraphRange(double length) 
        {
            if (length < 0.0) throw new ArgumentException("Length may not be negative", nameof(length));
            _start = null;
            _end = null;
            _length = length;
        }

        public GraphRange(DateTime? end, double length)
        {
            if (length < 0.0) throw new ArgumentException("Length may not be negative", nameof(length));
            _start = null;
            _end = end;
            _length = length;

            // With an open end, the start has to follow the moving current time, so it is fixed
            // here only when an end is given.
            if (end.HasValue)
            {
                // Cache result for given end and length.
                _start = GetStartDateTime();
            }
        }

        public GraphRange(DateTime start, DateTime? end) 
        {
            _start = start;
            _end = end;
            _length = double.NaN;
            if (start > (end ?? DateTime.Now)) throw new ArgumentException("Start date and time can not be after the end date and time", nameof(start));
        }

        public bool Contains(DateTime dateTime)
        {
            return Start <= dateTime && dateTime <= End;
        }

        private static DateTime RoundToMinutes(DateTime dateTime)
        {
            DateTime result = dateTime;
            // Rounds up, e.g. 10:15:30.250 gains 750 ms to reach 10:15:31, then 29 s to reach
            // 10:16:00.
            if (dateTime.Millisecond > 0) result = result.AddMilliseconds(1000 - dateTime.Millisecond);
            if (result.Second > 0) result = result.AddSeconds(60 - result.Second);
            return result;
        }

        private DateTime GetStartDateTime()
        {
            // Length may be fractional: 0.5 gives twelve hours before End.
            return End.AddDays(-_length);
        }
    }
}
