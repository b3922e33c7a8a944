/*
 * Setters for a history record's date, value, source type and source id. Each returns the same
 * interface type, so calls can be chained.
 */
using ZaldeTia.API.Entity;
using System;

namespace ZaldeTia.Data.EditableEntity
{
    internal interface IEditableHistoryEntity<T> : IEditableEntity<T> where T : Entity
    {
        IEditableHistoryEntity<T> SetDate(DateTime date);
        IEditableHistoryEntity<T> SetValue(decimal value);
        IEditableHistoryEntity<T> SetSourceType(HistorySource sourceType);
        IEditableHistoryEntity<T> SetSourceId(EntityId sourceId);
    }
}
