/*
 * Holds an editable copy of a position. The setters change the copied data and return this for
 * chaining. Save passes the portfolio and instrument through GetBaseEntity and then updates
 * BaseEntity through the data manager. Id, equality and hash code follow BaseEntity.
 * CopyWithDifferentBaseEntity moves the pending data onto a different base position.
 */
using System;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditablePositionEntity : PositionEntity, IEditableEntity<PositionEntity>, IEquatable<EditablePositionEntity>, IEquatable<PositionEntity>
{
    /// <summary>
    /// Taking Id from BaseEntity gives the edited copy the same identity as the position it edits.
    /// </summary>
    public override EntityId Id => BaseEntity.Id;
    public new PositionEntity BaseEntity { get; }

    public EditablePositionEntity(PositionEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditablePositionEntity SetPortfolio(PortfolioEntity portfolio)
    {
        _data.Portfolio = portfolio;
        return this;
    }

    public EditablePositionEntity SetInstrument(InstrumentEntity instrument)
    {
        _data.Instrument = instrument;
        return this;
    }

    public EditablePositionEntity SetPrice(decimal price)
    {
        _data.Price = price;
        return this;
    }

    public EditablePositionEntity SetPriceInPortfolio(decimal pricePortfolio)
    {
        _data.PricePortfolio = pricePortfolio;
        return this;
    }

    public EditablePositionEntity SetAmount(decimal amount)
    {
        _data.Amount = amount;
        return this;
    }

    public EditablePositionEntity SetNullEarning(decimal nullEarning)
    {
        _data.NullEarning = nullEarning;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // Both referenced entities go through GetBaseEntity before UpdateOriginal, just as the
        // constructor does for BaseEntity.
        _data.Portfolio = EditableEntityUtils.GetBaseEntity(_data.Portfolio);
        _data.Instrument = EditableEntityUtils.GetBaseEntity(_data.Instrument);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object obj)
    {
        // An editable copy and the plain position it edits compare equal, because both checks
        // compare against BaseEntity.
        return Equals(obj as EditablePositionEntity) || Equals(obj as PositionEntity);
    }

    public bool Equals(EditablePositionEntity other)
    {
        return other != null && BaseEntity == other.BaseEntity;
    }

    public bool Equals(PositionEntity other)
    {
        return BaseEntity == other;
    }

    public override int GetHashCode()
    {
        return BaseEntity.GetHashCode();
    }

    public EditablePositionEntity CopyWithDifferentBaseEntity(PositionEntity basePositionEntity)
    {
        basePositionEntity = EditableEntityUtils.GetBaseEntity(basePositionEntity);
        // The object initializer runs after the constructor, so this _data replaces whatever the
        // constructor set from the new base. The result keeps this instance's edits, while its Id,
        // equality and hash code follow the new base.
        EditablePositionEntity positionEntity = new EditablePositionEntity(basePositionEntity)
        {
            _data = _data
        };
        return positionEntity;
    }
}
