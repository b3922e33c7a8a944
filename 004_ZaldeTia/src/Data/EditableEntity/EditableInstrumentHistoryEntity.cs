/*
 * Provides a mutable view of one instrument history point: instrument, date, value, source type
 * and source id. The typed setters write into the inherited _data and return the concrete wrapper.
 * The explicit interface members forward the untyped setters to them, so either route edits the
 * same data and can keep chaining. BaseEntity is the unwrapped point given to the constructor and
 * supplies Id, equality and hashing. Save unwraps the instrument and then hands BaseEntity to
 * UpdateOriginal.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableInstrumentHistoryEntity : InstrumentHistoryEntity, IEditableHistoryEntity<EditableInstrumentHistoryEntity, InstrumentHistoryEntity>, IEquatable<EditableInstrumentHistoryEntity>, IEquatable<InstrumentHistoryEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public InstrumentHistoryEntity BaseEntity { get; }

    public EditableInstrumentHistoryEntity(InstrumentHistoryEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableInstrumentHistoryEntity SetInstrument(InstrumentEntity instrument)
    {
        _data.Instrument = instrument;
        return this;
    }

    public EditableInstrumentHistoryEntity SetDate(DateTime date)
    {
        _data.Date = date;
        return this;
    }

    public EditableInstrumentHistoryEntity SetValue(decimal value)
    {
        _data.Value = value;
        return this;
    }

    public EditableInstrumentHistoryEntity SetSourceType(HistorySource sourceType)
    {
        _data.SourceType = sourceType;
        return this;
    }

    public EditableInstrumentHistoryEntity SetSourceId(EntityId sourceId)
    {
        _data.SourceId = sourceId;
        return this;
    }

    // The untyped setters forward to the typed ones here, not as default bodies in the interface:
    // Mono cannot lay out a class whose generic interface overrides its base's members.
    IEditableHistoryEntity<InstrumentHistoryEntity> IEditableHistoryEntity<InstrumentHistoryEntity>.SetDate(DateTime date) => SetDate(date);
    /// <summary>
    /// Because each typed setter returns this, the forwarders hand back the same wrapper as the
    /// interface type, and an edit made through the interface is visible to typed callers.
    /// </summary>
    IEditableHistoryEntity<InstrumentHistoryEntity> IEditableHistoryEntity<InstrumentHistoryEntity>.SetValue(decimal value) => SetValue(value);
    IEditableHistoryEntity<InstrumentHistoryEntity> IEditableHistoryEntity<InstrumentHistoryEntity>.SetSourceType(HistorySource sourceType) => SetSourceType(sourceType);
    IEditableHistoryEntity<InstrumentHistoryEntity> IEditableHistoryEntity<InstrumentHistoryEntity>.SetSourceId(EntityId sourceId) => SetSourceId(sourceId);

    public void Save(IDataManager dataManager)
    {
        // An instrument set through SetInstrument may be an editable wrapper; it is replaced by
        // its base entity so the saved reference is the plain instrument.
        _data.Instrument = EditableEntityUtils.GetBaseEntity(_data.Instrument);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object? obj) => Equals(obj as EditableInstrumentHistoryEntity) || Equals(obj as InstrumentHistoryEntity);

    public bool Equals(EditableInstrumentHistoryEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(InstrumentHistoryEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
