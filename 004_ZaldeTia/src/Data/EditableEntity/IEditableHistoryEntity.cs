using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

/// <summary>
/// Typed history setters returning the concrete wrapper; the explicit members forward the untyped
/// interface to them so both chain.
/// </summary>
internal interface IEditableHistoryEntity<out T, E> : IEditableHistoryEntity<E>
    where T : IEditableHistoryEntity<E>
    where E : Entity
{
    T SetDate(DateTime date);
    
    T SetValue(decimal value);

    T SetSourceType(HistorySource sourceType);
    
    T SetSourceId(EntityId sourceId);
    
    /// <summary>
    /// Default bodies bridge the base interface calls to the typed setters above.
    /// </summary>
    IEditableHistoryEntity<E> IEditableHistoryEntity<E>.SetDate(DateTime date) => this.SetDate(date);
    
    IEditableHistoryEntity<E> IEditableHistoryEntity<E>.SetValue(decimal value) => this.SetValue(value);

    IEditableHistoryEntity<E> IEditableHistoryEntity<E>.SetSourceType(HistorySource sourceType) => this.SetSourceType(sourceType);
    
    IEditableHistoryEntity<E> IEditableHistoryEntity<E>.SetSourceId(EntityId sourceId) => this.SetSourceId(sourceId);
}
