/*
 * Delegate type that deletes an entity through an IEditableDataManager, as WidgetEntity supplies.
 */
namespace ZaldeTia.API.Entity
{
    public delegate void EntityDeleteMethod<T>(IEditableDataManager dataManager, T entity);
}
