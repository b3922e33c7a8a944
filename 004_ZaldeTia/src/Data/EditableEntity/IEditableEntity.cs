/*
 * Wraps an entity for editing, exposing the underlying entity and saving it through a data
 * manager.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity
{
    internal interface IEditableEntity<T> where T : Entity
    {
        #region Properties
        T BaseEntity { get; }
        #endregion

        void Save(IDataManager dataManager);
    }
}
