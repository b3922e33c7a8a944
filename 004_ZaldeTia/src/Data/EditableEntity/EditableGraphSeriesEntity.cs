/*
 * Provides a mutable view of one series in a graph: its owning graph, series type, target entity
 * type and id, configuration JSON and number. Setters write into the inherited _data and return
 * this for chaining. BaseEntity holds the unwrapped series passed to the constructor and drives
 * Id, Equals and GetHashCode, so a wrapper hashes the same as the series it edits. Save normalises
 * the graph reference before handing BaseEntity to UpdateOriginal.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableGraphSeriesEntity : GraphSeriesEntity, IEditableEntity<GraphSeriesEntity>, IEquatable<EditableGraphSeriesEntity>, IEquatable<GraphSeriesEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public GraphSeriesEntity BaseEntity { get; }

    public EditableGraphSeriesEntity(GraphSeriesEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableGraphSeriesEntity SetGraph(GraphEntity graph)
    {
        _data.Graph = graph;
        return this;
    }
    
    public EditableGraphSeriesEntity SetType(GraphSeriesType type)
    {
        _data.Type = type;
        return this;
    }
    
    public EditableGraphSeriesEntity SetEntityType(EntityType entityType)
    {
        _data.EntityType = entityType;
        return this;
    }
    
    public EditableGraphSeriesEntity SetEntityId(EntityId entityId)
    {
        _data.EntityId = entityId;
        return this;
    }
    
    public EditableGraphSeriesEntity SetConfigJson(string configJson)
    {
        _data.ConfigJson = configJson;
        return this;
    }

    public EditableGraphSeriesEntity SetNumber(int number)
    {
        _data.Number = number;
        return this;
    }
    
    public void Save(IDataManager dataManager)
    {
        // SetGraph accepts an editable graph too; replacing it with its base entity keeps the
        // saved series pointing at the plain graph.
        _data.Graph = EditableEntityUtils.GetBaseEntity(_data.Graph);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object? obj) => Equals(obj as EditableGraphSeriesEntity) || Equals(obj as GraphSeriesEntity);

    public bool Equals(EditableGraphSeriesEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(GraphSeriesEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
