using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ZaldeTia.API.Entity
{
    /// <summary>
    /// Describes historic value of a single instrument, currency or any other valued entity.
    /// </summary>
    public abstract class HistoryEntity<T, Data> : Entity<T, Data>, IHistoryEntity
        where T : HistoryEntity<T, Data>
        where Data : struct, HistoryEntity<T, Data>.ICommonHistoryData
    {

        /// <summary>
        /// Describes common attributes of all history entities. Other apart from this need not to be common, or defined in this interface.
        /// </summary>
        public interface ICommonHistoryData
        {
            /// <summary>
            /// Every history record has at least a date, a value and where the value came from;
            /// subclasses add what the value belongs to.
            /// </summary>
            DateTime Date { get; set; }
            decimal Value { get; set; }
            HistorySource SourceType { get; set; }
            EntityId SourceId { get; set; }
        }

        public DateTime Date { get => _data.Date; }
        public decimal Value { get => _data.Value; }

        public HistorySource SourceType { get => _data.SourceType; }
        public EntityId SourceId { get => _data.SourceId; }

        protected HistoryEntity(EntityId id) : base(id) { }
        protected HistoryEntity(HistoryEntity<T, Data> entity) : base(entity){ }

        /// <summary>
        /// Both date bounds are inclusive; leaving one null leaves that side open, so setting both
        /// to the same date selects one day.
        /// </summary>
        public class Filters : Entity.Filters
        {
            [AllowNull()]
            public DateTime? DateLowerThanOrEqualTo { get; set; } = null;
            [AllowNull()]
            public DateTime? DateGreaterThanOrEqualTo { get; set; } = null;
            [AllowNull()]
            public HistorySource? HistorySourceType { get; set; } = null;
            /// <summary>
            /// Meaningful together with the source type, since SourceId identifies a source of that
            /// type.
            /// </summary>
            [AllowNull()]
            public EntityId? HistorySourceId { get; set; } = null;
        }
    }
}
