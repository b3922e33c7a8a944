/*
 * Returns the entity that an editable wrapper stands for, or the argument itself, null included,
 * when it is not a wrapper.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal static class EditableEntityUtils
{
    internal static T GetBaseEntity<T>(T entity) where T : Entity
    {
        T baseEntity = entity;
        if (entity is IEditableEntity<T> editableEntity)
        {
            baseEntity = editableEntity.BaseEntity;
        }

        return baseEntity;
    }
}
