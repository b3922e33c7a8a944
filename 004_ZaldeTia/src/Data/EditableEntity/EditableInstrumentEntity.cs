/*
 * Provides a mutable view of an instrument: currency, market, name, short name and price. Setters
 * write into the inherited _data and return this for chaining. BaseEntity is the unwrapped
 * instrument given to the constructor and backs Id, Equals and GetHashCode. Save unwraps both
 * entity references, currency then market, before calling UpdateOriginal with BaseEntity.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableInstrumentEntity : InstrumentEntity, IEditableEntity<InstrumentEntity>, IEquatable<EditableInstrumentEntity>, IEquatable<InstrumentEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public InstrumentEntity BaseEntity { get; }

    public EditableInstrumentEntity(InstrumentEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableInstrumentEntity SetCurrency(CurrencyEntity currency)
    {
        _data.Currency = currency;
        return this;
    }

    public EditableInstrumentEntity SetMarket(MarketEntity market)
    {
        _data.Market = market;
        return this;
    }

    public EditableInstrumentEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditableInstrumentEntity SetShortName(string shortName)
    {
        _data.ShortName = shortName;
        return this;
    }

    public EditableInstrumentEntity SetPrice(decimal price)
    {
        _data.Price = price;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // Either reference may be an editable wrapper assigned through SetCurrency or SetMarket;
        // swapping in the base entities means the saved instrument refers to the plain currency
        // and market.
        _data.Currency = EditableEntityUtils.GetBaseEntity(_data.Currency);
        _data.Market = EditableEntityUtils.GetBaseEntity(_data.Market);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object? obj) => Equals(obj as EditableInstrumentEntity) || Equals(obj as InstrumentEntity);

    public bool Equals(EditableInstrumentEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(InstrumentEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
