using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

/// <summary>
/// Typed history setters returning the concrete wrapper; each implementation forwards the untyped
/// interface to them so both chain.
/// </summary>
internal interface IEditableHistoryEntity<out T, E> : IEditableHistoryEntity<E>
    where T : IEditableHistoryEntity<E>
    where E : Entity
{
    new T SetDate(DateTime date);
    
    new T SetValue(decimal value);

    new T SetSourceType(HistorySource sourceType);
    
    new T SetSourceId(EntityId sourceId);
}
