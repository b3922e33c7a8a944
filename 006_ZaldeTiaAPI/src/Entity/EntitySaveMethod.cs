/*
 * Delegate type that saves an entity with its new Data struct and returns the resulting EntityId.
 */
namespace ZaldeTia.API.Entity
{
    public delegate EntityId EntitySaveMethod<T, Data>(IEditableDataManager dataManager, T entity, Data data)
        where T : Entity<T, Data>
        where Data: struct;
}
