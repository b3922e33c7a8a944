/*
 * A dated decimal value that records which kind of source produced it and that source's id.
 */
using System;

namespace ZaldeTia.API.Entity
{
    public interface IHistoryEntity
    {
        DateTime Date { get; }
        decimal Value { get; }
        HistorySource SourceType { get; }
        EntityId SourceId { get; }
    }
}
