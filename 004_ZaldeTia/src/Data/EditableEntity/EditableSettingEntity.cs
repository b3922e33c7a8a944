/*
 * Holds an editable copy of a setting. Its key and value change through setters that return this
 * for chaining, and Save writes them back to BaseEntity. Id, equality and hash code follow
 * BaseEntity.
 */
using System;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableSettingEntity : SettingEntity, IEditableEntity<SettingEntity>, IEquatable<EditableSettingEntity>, IEquatable<SettingEntity>
{
    public override EntityId Id => BaseEntity.Id;
    public new SettingEntity BaseEntity { get; }

    public EditableSettingEntity(SettingEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableSettingEntity SetKey(string key)
    {
        _data.Key = key;
        return this;
    }

    public EditableSettingEntity SetValue(string value)
    {
        _data.Value = value;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // The setters change only two strings, so nothing is passed through GetBaseEntity before
        // UpdateOriginal.
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object obj)
    {
        // The copy equals both another editable copy and the plain setting it edits, because both
        // compare BaseEntity.
        return Equals(obj as EditableSettingEntity) || Equals(obj as SettingEntity);
    }

    public bool Equals(EditableSettingEntity other)
    {
        return other != null && BaseEntity == other.BaseEntity;
    }

    public bool Equals(SettingEntity other)
    {
        return BaseEntity == other;
    }

    public override int GetHashCode()
    {
        return BaseEntity.GetHashCode();
    }
}
