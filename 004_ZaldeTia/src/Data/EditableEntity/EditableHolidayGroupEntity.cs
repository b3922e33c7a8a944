/*
 * Provides a mutable view of a holiday group with a settable name and note, both written into the
 * inherited _data by chained setters. BaseEntity keeps the unwrapped group given to the
 * constructor. Id, Equals and GetHashCode defer to it, and Save passes it to UpdateOriginal.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableHolidayGroupEntity : HolidayGroupEntity, IEditableEntity<HolidayGroupEntity>, IEquatable<EditableHolidayGroupEntity>, IEquatable<HolidayGroupEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public HolidayGroupEntity BaseEntity { get; }

    public EditableHolidayGroupEntity(HolidayGroupEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableHolidayGroupEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditableHolidayGroupEntity SetNote(string note)
    {
        _data.Note = note;
        return this;
    }

    public void Save(IDataManager dataManager) => UpdateOriginal(dataManager, BaseEntity);

    public override bool Equals(object? obj) => Equals(obj as EditableHolidayGroupEntity) || Equals(obj as HolidayGroupEntity);

    public bool Equals(EditableHolidayGroupEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(HolidayGroupEntity? other) => BaseEntity == other;

    /// <summary>
    /// Hashing the base entity gives a wrapper and its group the same hash, which matches Equals
    /// treating them as equal.
    /// </summary>
    public override int GetHashCode() => BaseEntity.GetHashCode();
}
