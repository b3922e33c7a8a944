/*
 * Provides a mutable view of a market: name, working days, open and close times, holiday group and
 * time zone. Unlike the currency wrapper, these setters take non-nullable days and times. Setters
 * write into the inherited _data and return this. BaseEntity, the unwrapped market from the
 * constructor, drives Id, Equals and GetHashCode, and Save passes it to UpdateOriginal after
 * unwrapping the holiday group.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableMarketEntity : MarketEntity, IEditableEntity<MarketEntity>, IEquatable<EditableMarketEntity>, IEquatable<MarketEntity>
{
    public override EntityId Id => BaseEntity.Id;

    public MarketEntity BaseEntity { get; }

    public EditableMarketEntity(MarketEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableMarketEntity SetName(string name)
    {
        _data.Name = name;
        return this;
    }

    public EditableMarketEntity SetWorkingDays(DaysSelector workingDays)
    {
        _data.WorkingDays = workingDays;
        return this;
    }

    public EditableMarketEntity SetOpenTime(DateTime openTime)
    {
        _data.OpenTime = openTime;
        return this;
    }

    public EditableMarketEntity SetCloseTime(DateTime closeTime)
    {
        _data.CloseTime = closeTime;
        return this;
    }

    public EditableMarketEntity SetHolidayGroup(HolidayGroupEntity holidayGroup)
    {
        _data.HolidayGroup = holidayGroup;
        return this;
    }

    public EditableMarketEntity SetTimeZone(TimeZoneInfo timeZone)
    {
        _data.TimeZone = timeZone;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // With no holiday group the field stays null; otherwise an editable group set through
        // SetHolidayGroup is swapped for its base entity before saving.
        if (_data.HolidayGroup != null)
        {
            _data.HolidayGroup = EditableEntityUtils.GetBaseEntity(_data.HolidayGroup);
        }
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object? obj) => Equals(obj as EditableMarketEntity) || Equals(obj as MarketEntity);

    public bool Equals(EditableMarketEntity? other) => other != null && BaseEntity == other.BaseEntity;

    public bool Equals(MarketEntity? other) => BaseEntity == other;

    public override int GetHashCode() => BaseEntity.GetHashCode();
}
