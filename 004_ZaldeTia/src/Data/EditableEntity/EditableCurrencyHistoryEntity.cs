/*
 * Provides a mutable view of one currency history point: its currency, date, value, source type
 * and source id. Identity comes from BaseEntity, the unwrapped entity passed to the constructor,
 * so Id, Equals and GetHashCode match those of the original point. Typed setters write into the
 * inherited _data and return the concrete wrapper, and the explicit interface members route the
 * untyped setters through them. Save replaces the currency with its base entity before calling
 * UpdateOriginal with BaseEntity.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableCurrencyHistoryEntity : CurrencyHistoryEntity, IEditableHistoryEntity<EditableCurrencyHistoryEntity, CurrencyHistoryEntity>, IEquatable<EditableCurrencyHistoryEntity>, IEquatable<CurrencyHistoryEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public CurrencyHistoryEntity BaseEntity { get; }

    public EditableCurrencyHistoryEntity(CurrencyHistoryEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableCurrencyHistoryEntity SetCurrency(CurrencyEntity currency)
    {
        _data.Currency = currency;
        return this;
    }

    public EditableCurrencyHistoryEntity SetDate(DateTime date)
    {
        _data.Date = date;
        return this;
    }

    public EditableCurrencyHistoryEntity SetValue(decimal value)
    {
        _data.Value = value;
        return this;
    }

    public EditableCurrencyHistoryEntity SetSourceType(HistorySource sourceType)
    {
        _data.SourceType = sourceType;
        return this;
    }

    public EditableCurrencyHistoryEntity SetSourceId(EntityId sourceId)
    {
        _data.SourceId = sourceId;
        return this;
    }

    // The untyped setters forward to the typed ones here, not as default bodies in the interface:
    // Mono cannot lay out a class whose generic interface overrides its base's members.
    IEditableHistoryEntity<CurrencyHistoryEntity> IEditableHistoryEntity<CurrencyHistoryEntity>.SetDate(DateTime date) => SetDate(date);
    /// <summary>
    /// Each forwarder returns this same wrapper typed as the interface, so code holding only
    /// IEditableHistoryEntity&lt;CurrencyHistoryEntity&gt; can still chain calls, and its edits
    /// land in this _data.
    /// </summary>
    IEditableHistoryEntity<CurrencyHistoryEntity> IEditableHistoryEntity<CurrencyHistoryEntity>.SetValue(decimal value) => SetValue(value);
    IEditableHistoryEntity<CurrencyHistoryEntity> IEditableHistoryEntity<CurrencyHistoryEntity>.SetSourceType(HistorySource sourceType) => SetSourceType(sourceType);
    IEditableHistoryEntity<CurrencyHistoryEntity> IEditableHistoryEntity<CurrencyHistoryEntity>.SetSourceId(EntityId sourceId) => SetSourceId(sourceId);

    public void Save(IDataManager dataManager)
    {
        // The currency may itself be an editable wrapper assigned through SetCurrency; swapping in
        // its base entity keeps the saved reference on the original currency.
        _data.Currency = EditableEntityUtils.GetBaseEntity(_data.Currency);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object? obj) => Equals(obj as EditableCurrencyHistoryEntity) || Equals(obj as CurrencyHistoryEntity);

    public bool Equals(EditableCurrencyHistoryEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(CurrencyHistoryEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
