/*
 * Provides a mutable view of a downloader task: name, enabled flag, target entity type and id,
 * resolution, plugin id and config, interval, last run and priority. Setters write into the
 * inherited _data and return this for chaining, and only SetPriority checks its input. BaseEntity
 * keeps the unwrapped task given to the constructor and backs Id, Equals and GetHashCode. Save
 * passes BaseEntity to UpdateOriginal without unwrapping any field, since the target is held as an
 * EntityId.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableDownloaderTaskEntity : DownloaderTaskEntity, IEditableEntity<DownloaderTaskEntity>, IEquatable<EditableDownloaderTaskEntity>, IEquatable<DownloaderTaskEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public DownloaderTaskEntity BaseEntity { get; }

    public EditableDownloaderTaskEntity(DownloaderTaskEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableDownloaderTaskEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditableDownloaderTaskEntity SetEnabled(bool enabled)
    {
        _data.Enabled = enabled;
        return this;
    }
    
    public EditableDownloaderTaskEntity SetEntityType(EntityType entityType)
    {
        _data.EntityType = entityType;
        return this;
    }

    public EditableDownloaderTaskEntity SetEntityId(EntityId entityId)
    {
        _data.EntityId = entityId;
        return this;
    }

    public EditableDownloaderTaskEntity SetResolution(DownloadResolution resolution)
    {
        _data.Resolution = resolution;
        return this;
    }
    
    public EditableDownloaderTaskEntity SetPluginId(string pluginId)
    {
        _data.PluginId = pluginId;
        return this;
    }
    
    public EditableDownloaderTaskEntity SetPluginConfig(string pluginConfig)
    {
        _data.PluginConfig = pluginConfig;
        return this;
    }
    
    public EditableDownloaderTaskEntity SetInterval(TimeSpan interval)
    {
        _data.Interval = interval;
        return this;
    }
    
    public EditableDownloaderTaskEntity SetLastRun(DateTime lastRun)
    {
        _data.LastRun = lastRun;
        return this;
    }
    
    public EditableDownloaderTaskEntity SetPriority(int priority)
    {
        // The check runs before the assignment, so a rejected value leaves _data untouched: 0 and
        // 100 are stored, while -1 or 101 throw ArgumentOutOfRangeException.
        if (priority < 0 || priority > 100)
        {
            throw new ArgumentOutOfRangeException(nameof(priority), "Priority has to be in range from 0 to 100 inclusive");
        }
        _data.Priority = priority;
        return this;
    }
    
    public void Save(IDataManager dataManager) => UpdateOriginal(dataManager, BaseEntity);

    /// <summary>
    /// The editable type is tried first because a wrapper is also a DownloaderTaskEntity; passing
    /// it to the second overload would compare BaseEntity against the wrapper object itself.
    /// </summary>
    public override bool Equals(object? obj) => Equals(obj as EditableDownloaderTaskEntity) || Equals(obj as DownloaderTaskEntity);

    public bool Equals(EditableDownloaderTaskEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(DownloaderTaskEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
