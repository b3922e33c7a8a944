/*
 * Provides a mutable view of a dashboard whose name and width can be changed through chained
 * setters that write into the inherited _data. BaseEntity holds the unwrapped dashboard given to
 * the constructor, and Id, equality and hashing all defer to it. Save passes BaseEntity to
 * UpdateOriginal with no reference fields to unwrap first.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableDashboardEntity : DashboardEntity, IEditableEntity<DashboardEntity>, IEquatable<EditableDashboardEntity>, IEquatable<DashboardEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public DashboardEntity BaseEntity { get; }

    public EditableDashboardEntity(DashboardEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableDashboardEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditableDashboardEntity SetWidth(int width)
    {
        _data.Width = width;
        return this;
    }

    public void Save(IDataManager dataManager) => UpdateOriginal(dataManager, BaseEntity);

    public override bool Equals(object? obj) => Equals(obj as EditableDashboardEntity) || Equals(obj as DashboardEntity);

    public bool Equals(EditableDashboardEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(DashboardEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
