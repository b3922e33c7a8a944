/*
 * Provides a mutable view of a graph definition: name, graph type, interval, optional range end,
 * range length and configuration JSON. Setters write into the inherited _data and return this, and
 * Save passes BaseEntity to UpdateOriginal with nothing to unwrap. BaseEntity is the unwrapped
 * graph handed to the constructor and supplies Id, so edits never change the identity the wrapper
 * reports.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableGraphEntity : GraphEntity, IEditableEntity<GraphEntity>, IEquatable<EditableGraphEntity>, IEquatable<GraphEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public GraphEntity BaseEntity { get; }

    public EditableGraphEntity(GraphEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableGraphEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }
    
    public EditableGraphEntity SetType(GraphType type)
    {
        _data.Type = type;
        return this;
    }
    
    public EditableGraphEntity SetInterval(GraphInterval interval)
    {
        _data.Interval = interval;
        return this;
    }
    
    public EditableGraphEntity SetRangeEnd(DateTime? rangeEnd)
    {
        _data.RangeEnd = rangeEnd;
        return this;
    }

    public EditableGraphEntity SetRangeLength(double rangeLength)
    {
        _data.RangeLength = rangeLength;
        return this;
    }

    public EditableGraphEntity SetConfigJson(string configJson)
    {
        _data.ConfigJson = configJson;
        return this;
    }
    
    public void Save(IDataManager dataManager) => UpdateOriginal(dataManager, BaseEntity);

    /// <summary>
    /// Trying the editable type first matters because a wrapper is also a GraphEntity, and it must
    /// be compared by its BaseEntity rather than as itself.
    /// </summary>
    public override bool Equals(object? obj) => Equals(obj as EditableGraphEntity) || Equals(obj as GraphEntity);

    public bool Equals(EditableGraphEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(GraphEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
