/*
 * Wraps a portfolio as an editable copy. Its name, note and currency change through setters that
 * return this for chaining, and Save writes the data back over BaseEntity. Id, equality and hash
 * code all come from BaseEntity, so the copy matches the entity it edits.
 */
using System;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditablePortfolioEntity : PortfolioEntity, IEditableEntity<PortfolioEntity>, IEquatable<EditablePortfolioEntity>, IEquatable<PortfolioEntity>
{
    public override EntityId Id => BaseEntity.Id;
    public new PortfolioEntity BaseEntity { get; }

    public EditablePortfolioEntity(PortfolioEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditablePortfolioEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditablePortfolioEntity SetNote(string note)
    {
        _data.Note = note;
        return this;
    }

    public EditablePortfolioEntity SetCurrency(CurrencyEntity currency)
    {
        _data.Currency = currency;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // The stored currency is passed through GetBaseEntity before UpdateOriginal writes the
        // data over BaseEntity.
        _data.Currency = EditableEntityUtils.GetBaseEntity(_data.Currency);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object obj)
    {
        // The copy equals both another editable copy and the plain portfolio it edits, because
        // both checks compare against BaseEntity.
        return Equals(obj as EditablePortfolioEntity) || Equals(obj as PortfolioEntity);
    }

    public bool Equals(EditablePortfolioEntity other)
    {
        return other != null && BaseEntity == other.BaseEntity;
    }

    public bool Equals(PortfolioEntity other)
    {
        return BaseEntity == other;
    }

    /// <summary>
    /// Hashing BaseEntity keeps the hash consistent with Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return BaseEntity.GetHashCode();
    }
}
