/*
 * Gives each entity type an AsEditable extension that builds a new editable wrapper around it,
 * with one overload per type from portfolios through settings. The overload is chosen by the
 * static type. For a wrapper such as EditableCurrencyEntity, which derives from CurrencyEntity,
 * AsEditable therefore resolves to the CurrencyEntity overload and creates a fresh wrapper whose
 * constructor unwraps back to the plain currency.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.EditableEntity;

internal static class EditableEntityExtension
{
    internal static EditablePortfolioEntity AsEditable(this PortfolioEntity entity) => new(entity);

    internal static EditablePositionEntity AsEditable(this PositionEntity entity) => new(entity);

    internal static EditableTransactionEntity AsEditable(this TransactionEntity entity) => new(entity);

    internal static EditableInstrumentEntity AsEditable(this InstrumentEntity entity) => new(entity);

    internal static EditableMarketEntity AsEditable(this MarketEntity entity) => new(entity);

    /// <summary>
    /// Each call allocates a separate wrapper; two wrappers of one currency compare equal through
    /// their shared BaseEntity but are different objects.
    /// </summary>
    internal static EditableCurrencyEntity AsEditable(this CurrencyEntity entity) => new(entity);

    internal static EditableHolidayGroupEntity AsEditable(this HolidayGroupEntity entity) => new(entity);

    internal static EditableHolidayEntity AsEditable(this HolidayEntity entity) => new(entity);

    internal static EditableCurrencyHistoryEntity AsEditable(this CurrencyHistoryEntity entity) => new(entity);

    internal static EditableInstrumentHistoryEntity AsEditable(this InstrumentHistoryEntity entity) => new(entity);

    internal static EditableDownloaderTaskEntity AsEditable(this DownloaderTaskEntity entity) => new(entity);

    internal static EditableDashboardEntity AsEditable(this DashboardEntity entity) => new(entity);

    internal static EditableWidgetEntity AsEditable(this WidgetEntity entity) => new(entity);
    
    internal static EditableGraphEntity AsEditable(this GraphEntity entity) => new(entity);
    
    internal static EditableGraphSeriesEntity AsEditable(this GraphSeriesEntity entity) => new(entity);
    
    internal static EditableSettingEntity AsEditable(this SettingEntity entity) => new(entity);
}
