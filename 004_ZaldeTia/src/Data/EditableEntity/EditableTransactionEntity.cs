/*
 * Holds an editable copy of a transaction. Setters change the position, prices, amount, date and
 * note on the copied data and return this for chaining. Save passes the position through
 * GetBaseEntity before updating BaseEntity. Id, equality and hash code follow BaseEntity. Two copy
 * methods move the pending data elsewhere: onto a base made by CopyAsNew, or onto another
 * transaction that the caller supplies.
 */
using System;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableTransactionEntity : TransactionEntity, IEditableEntity<TransactionEntity>, IEquatable<EditableTransactionEntity>, IEquatable<TransactionEntity>
{
    public override EntityId Id => BaseEntity.Id;
    public new TransactionEntity BaseEntity { get; }

    public EditableTransactionEntity(TransactionEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableTransactionEntity SetPosition(PositionEntity position)
    {
        _data.Position = position;
        return this;
    }

    public EditableTransactionEntity SetPrice(decimal price)
    {
        _data.Price = price;
        return this;
    }

    public EditableTransactionEntity SetPriceInPortfolio(decimal pricePortfolio)
    {
        _data.PricePortfolio = pricePortfolio;
        return this;
    }

    public EditableTransactionEntity SetAmount(decimal amount)
    {
        _data.Amount = amount;
        return this;
    }

    public EditableTransactionEntity SetDate(DateTime date)
    {
        _data.Date = date;
        return this;
    }

    public EditableTransactionEntity SetNote(string note)
    {
        _data.Note = note;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // The position goes through GetBaseEntity before UpdateOriginal, just as the constructor
        // does for BaseEntity.
        _data.Position = EditableEntityUtils.GetBaseEntity(_data.Position);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object obj)
    {
        // The copy equals both another editable copy and the plain transaction it edits, because
        // both compare BaseEntity.
        return Equals(obj as EditableTransactionEntity) || Equals(obj as TransactionEntity);
    }

    public bool Equals(EditableTransactionEntity other)
    {
        return other != null && BaseEntity == other.BaseEntity;
    }

    public bool Equals(TransactionEntity other)
    {
        return BaseEntity == other;
    }

    public override int GetHashCode()
    {
        return BaseEntity.GetHashCode();
    }

    public EditableTransactionEntity CopyEditableAsNew()
    {
        // The base comes from BaseEntity.CopyAsNew(), so the result's Id and equality follow that
        // new object, not this transaction. The initializer runs after the constructor and carries
        // over this instance's _data.
        EditableTransactionEntity transactionEntity = new EditableTransactionEntity(BaseEntity.CopyAsNew())
        {
            _data = _data
        };
        return transactionEntity;
    }

    public EditableTransactionEntity CopyWithDifferentBaseEntity(TransactionEntity baseTransactionEntity)
    {
        // The given base goes through GetBaseEntity first, as in the constructor. The new instance
        // then takes this instance's _data, so the pending edits follow it.
        baseTransactionEntity = EditableEntityUtils.GetBaseEntity(baseTransactionEntity);
        EditableTransactionEntity transactionEntity = new EditableTransactionEntity(baseTransactionEntity)
        {
            _data = _data
        };
        return transactionEntity;
    }
}
