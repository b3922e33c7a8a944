/*
 * Provides a mutable view of a currency for editing its name, short name, value, open and close
 * times, working days and holiday group. The constructor hands the given currency to the base
 * constructor and keeps its unwrapped original as BaseEntity. Id, Equals and GetHashCode all read
 * from BaseEntity, so the wrapper compares equal to the currency it edits. Each setter writes
 * straight into the inherited _data and returns this for chaining. Save then swaps an editable
 * holiday group for its base entity and passes BaseEntity to UpdateOriginal.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableCurrencyEntity : CurrencyEntity, IEditableEntity<CurrencyEntity>, IEquatable<EditableCurrencyEntity>, IEquatable<CurrencyEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public CurrencyEntity BaseEntity { get; }

    public EditableCurrencyEntity(CurrencyEntity baseEntity) : base(baseEntity)
    {
        // Unwrapping here means a wrapper built from another wrapper still points at the plain
        // currency, so BaseEntity never nests.
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableCurrencyEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditableCurrencyEntity SetShortName(string shortName)
    {
        _data.ShortName = shortName;
        return this;
    }

    public EditableCurrencyEntity SetValue(decimal value)
    {
        _data.Value = value;
        return this;
    }

    public EditableCurrencyEntity SetWorkingDays(DaysSelector? workingDays)
    {
        _data.WorkingDays = workingDays;
        return this;
    }

    public EditableCurrencyEntity SetOpenTime(DateTime? openTime)
    {
        _data.OpenTime = openTime;
        return this;
    }

    public EditableCurrencyEntity SetCloseTime(DateTime? closeTime)
    {
        _data.CloseTime = closeTime;
        return this;
    }

    public EditableCurrencyEntity SetHolidayGroup(HolidayGroupEntity holidayGroup)
    {
        _data.HolidayGroup = holidayGroup;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        if (_data.HolidayGroup != null)
        {
            _data.HolidayGroup = EditableEntityUtils.GetBaseEntity(_data.HolidayGroup);
        }
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object? obj) => Equals(obj as EditableCurrencyEntity) || Equals(obj as CurrencyEntity);

    public bool Equals(EditableCurrencyEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(CurrencyEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
