/*
 * Provides a mutable view of a holiday with its group, name and date, set through chained setters
 * that write into the inherited _data. Identity, equality and hashing follow BaseEntity, the
 * unwrapped holiday from the constructor. Save normalises the group before passing BaseEntity to
 * UpdateOriginal.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableHolidayEntity : HolidayEntity, IEditableEntity<HolidayEntity>, IEquatable<EditableHolidayEntity>, IEquatable<HolidayEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public HolidayEntity BaseEntity { get; }

    public EditableHolidayEntity(HolidayEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableHolidayEntity SetGroup(HolidayGroupEntity group)
    {
        _data.Group = group;
        return this;
    }

    public EditableHolidayEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditableHolidayEntity SetDate(DateTime date)
    {
        _data.Date = date;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // A null group passes through GetBaseEntity unchanged, and an editable group is replaced
        // by the plain one it wraps.
        _data.Group = EditableEntityUtils.GetBaseEntity(_data.Group);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object? obj) => Equals(obj as EditableHolidayEntity) || Equals(obj as HolidayEntity);

    public bool Equals(EditableHolidayEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(HolidayEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
