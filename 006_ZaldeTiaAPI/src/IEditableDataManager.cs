/*
 * Write side of the data store: it extends IDataManager with a save method for each entity kind,
 * and a delete method for most of them, and it is disposable. Entity classes reach these methods
 * through their save and delete delegates, passing the entity together with the new Data struct;
 * each save returns an EntityId.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.API
{
    public interface IEditableDataManager : IDataManager, System.IDisposable
    {
        /// <summary>
        /// Every Save method takes the entity being saved plus its new Data, so the data to be
        /// stored arrives separately from the entity object.
        /// </summary>
        EntityId SavePortfolio(PortfolioEntity entity, PortfolioEntity.Data newData);
        void DeletePortfolio(PortfolioEntity entity);

        EntityId SavePosition(PositionEntity entity, PositionEntity.Data newData);
        void DeletePosition(PositionEntity entity);

        EntityId SaveTransaction(TransactionEntity entity, TransactionEntity.Data newData);
        void DeleteTransaction(TransactionEntity entity);

        EntityId SaveInstrument(InstrumentEntity entity, InstrumentEntity.Data newData);
        void DeleteInstrument(InstrumentEntity entity);

        EntityId SaveInstrumentHistory(InstrumentHistoryEntity entity, InstrumentHistoryEntity.Data newData);
        void DeleteInstrumentHistory(InstrumentHistoryEntity entity);

        EntityId SaveSetting(SettingEntity entity, SettingEntity.Data newData);

        EntityId SaveCurrency(CurrencyEntity entity, CurrencyEntity.Data newData);
        void DeleteCurrency(CurrencyEntity entity);

        EntityId SaveCurrencyHistory(CurrencyHistoryEntity entity, CurrencyHistoryEntity.Data newData);
        void DeleteCurrencyHistory(CurrencyHistoryEntity entity);

        EntityId SaveMarket(MarketEntity entity, MarketEntity.Data newData);
        void DeleteMarket(MarketEntity entity);

        EntityId SaveHolidayGroup(HolidayGroupEntity entity, HolidayGroupEntity.Data newData);
        void DeleteHolidayGroup(HolidayGroupEntity entity);

        EntityId SaveHoliday(HolidayEntity entity, HolidayEntity.Data newData);
        void DeleteHoliday(HolidayEntity entity);

        EntityId SaveDownloaderTask(DownloaderTaskEntity entity, DownloaderTaskEntity.Data newData);
        void DeleteDownloaderTask(DownloaderTaskEntity entity);

        EntityId SaveDashboard(DashboardEntity entity, DashboardEntity.Data newData);

        /// <summary>
        /// WidgetEntity's SaveDelegate and DeleteDelegate call these two methods, passing the
        /// entity and data through unchanged.
        /// </summary>
        EntityId SaveWidget(WidgetEntity entity, WidgetEntity.Data newData);
        void DeleteWidget(WidgetEntity entity);

        EntityId SaveGraph(GraphEntity entity, GraphEntity.Data newData);
        void DeleteGraph(GraphEntity entity);

        EntityId SaveGraphSeries(GraphSeriesEntity entity, GraphSeriesEntity.Data newData);
        void DeleteGraphSeries(GraphSeriesEntity entity);
    }
}
