using System;
using System.Collections.Generic;
using System.Linq;
using ZaldeTia.API.Entity;

namespace ZaldeTia.API;

/// <summary>
/// Read-only contract for querying entities; each list method takes an optional filter, a sort key,
/// a direction and a result cap.
/// </summary>
public interface IDataManager : IDisposable {

    /// <summary>
    /// Gets or sets parent data manager. This is required to determine whether or not main application data manager is connected.
    /// </summary>
    public IDataManager ParentDataManager { get; set; }

    /// <summary>
    /// Sanitize database and remove orphaned values from tables
    /// </summary>
    void CleanUpDatabase();

    /// <summary>
    /// Executes set of operastions in transaction
    /// </summary>
    /// <param name="operationsInTransaction">Delegate with operations to be executed in transaction.</param>
    void ExecuteInTransaction( Action operationsInTransaction );
        
    /// <summary>
    /// Determine whether the specified username and password is correct.
    /// </summary>
    /// <param name="loginName">User login name.</param>
    /// <param name="password">User login password.</param>
    /// <returns>User entity if everything is ok.</returns>
    UserEntity LoginUser( string loginName, string password );

    /// <summary>
    /// Change credentials of specified user using specified credenitals.
    /// </summary>
    /// <param name="userEntity">User to be modified.</param>
    /// <param name="newLogin">New login name to be used.</param>
    /// <param name="oldPassword">User old password</param>
    /// <param name="newPassword">New password to be used or empty string if user does not need to change it.</param>
    /// <returns>User updated on success.</returns>
    /// <exception cref="IncorrectCredentialsException">Thrown on failure determining old password.</exception>
    UserEntity ChangeCredentials( UserEntity userEntity, string newLogin, string oldPassword, string newPassword );

    /// <summary>
    /// A null filter applies no restriction, and maxResults of -1 means no limit; the other list
    /// methods follow the same defaults.
    /// </summary>
    List<PortfolioEntity> GetPortfolioList( PortfolioEntity.Filters filters = null, PortfolioEntity.OrderBy orderBy = PortfolioEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    List<PositionEntity> GetPositionList( PositionEntity.Filters filters = null, PositionEntity.OrderBy orderBy = PositionEntity.OrderBy.INSTRUMENT_NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    /// <summary>
    /// Transaction lists default to descending by date, so the newest come first, unlike most
    /// lists, which sort ascending by name.
    /// </summary>
    List<TransactionEntity> GetTransactionList( TransactionEntity.Filters filters = null, TransactionEntity.OrderBy orderBy = TransactionEntity.OrderBy.DATE, EntityOrder order = EntityOrder.DESC, int maxResults = -1 );

    List<CurrencyEntity> GetCurrencyList( CurrencyEntity.Filters filters = null, CurrencyEntity.OrderBy orderBy = CurrencyEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    /// <summary>
    /// History lists default to newest first, so maxResults of 1 gives the latest record.
    /// </summary>
    List<CurrencyHistoryEntity> GetCurrencyHistoryList( CurrencyHistoryEntity.Filters filters = null, CurrencyHistoryEntity.OrderBy orderBy = CurrencyHistoryEntity.OrderBy.DATE, EntityOrder order = EntityOrder.DESC, int maxResults = -1 );

    List<InstrumentEntity> GetInstrumentList( InstrumentEntity.Filters filters = null, InstrumentEntity.OrderBy orderBy = InstrumentEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    List<InstrumentHistoryEntity> GetInstrumentHistoryList( InstrumentHistoryEntity.Filters filters = null, InstrumentHistoryEntity.OrderBy orderBy = InstrumentHistoryEntity.OrderBy.DATE, EntityOrder order = EntityOrder.DESC, int maxResults = -1 );

    List<MarketEntity> GetMarketList( MarketEntity.Filters filters = null, MarketEntity.OrderBy orderBy = MarketEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    List<HolidayGroupEntity> GetHolidayGroupList( HolidayGroupEntity.Filters filters = null, HolidayGroupEntity.OrderBy orderBy = HolidayGroupEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    List<HolidayEntity> GetHolidayList( HolidayEntity.Filters filters = null, HolidayEntity.OrderBy orderBy = HolidayEntity.OrderBy.DATE, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    List<DownloaderTaskEntity> GetDownloaderTaskList( DownloaderTaskEntity.Filters filters = null, DownloaderTaskEntity.OrderBy orderBy = DownloaderTaskEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );
        
    List<DashboardEntity> GetDashboardList( DashboardEntity.Filters filters = null, DashboardEntity.OrderBy orderBy = DashboardEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    List<WidgetEntity> GetWidgetList( WidgetEntity.Filters filters = null, WidgetEntity.OrderBy orderBy = WidgetEntity.OrderBy.TITLE, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );
        
    List<GraphEntity> GetGraphList( GraphEntity.Filters filters = null, GraphEntity.OrderBy orderBy = GraphEntity.OrderBy.NAME, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );

    /// <summary>
    /// Series default to ascending by number, which keeps them in their order within the graph.
    /// </summary>
    List<GraphSeriesEntity> GetGraphSeriesList( GraphSeriesEntity.Filters filters = null, GraphSeriesEntity.OrderBy orderBy = GraphSeriesEntity.OrderBy.NUMBER, EntityOrder order = EntityOrder.ASC, int maxResults = -1 );
    
    /// <summary>
    /// Get setting record from database.
    /// </summary>
    /// <param name="settingKey">Setting key.</param>
    /// <returns>Setting record from database.</returns>
    /// <exception cref="ValueNotAvailableException">Thrown when record cannot be obtained from database.</exception>
    SettingEntity GetSetting( string settingKey );

    /// <summary>
    /// Updates entity's data.
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    /// <typeparam name="Data">Entity data type.</typeparam>
    /// <param name="entity">Entity to be updated.</param>
    /// <param name="data">Data to be set to entity.</param>
    /// <remarks>Entity data has to be modified usign this method due to its access right (private or internal).</remarks>
    protected static void UpdateEntity<T, Data>( T entity, Data data ) where T : Entity<T, Data> where Data : struct {
        // EntityData is internal to Entity, so implementations outside the entity layer must write
        // data through this helper.
        entity.EntityData = data;
    }

    /// <summary>
    /// Get entity's data.
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    /// <typeparam name="Data">Entity data type.</typeparam>
    /// <param name="entity">Entity to be updated.</param>
    /// <returns>Data of entity.</returns>
    protected static Data GetEntityData<T, Data>( T entity ) where T : Entity<T, Data> where Data : struct {
        // Data is a struct, so the caller receives a copy, and changing it leaves the entity
        // untouched.
        return entity.EntityData;
    }

    /// <summary>
    /// Restores entity in DbMemDataManager
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    /// <typeparam name="Data">Entity data type.</typeparam>
    /// <param name="entity">Entity to restore.</param>
    /// <remarks>Entity restoration has to be used using this method due to its access right (private or internal).</remarks>
    protected static void RestoreEntity<T, Data>( T entity ) where T : Entity<T, Data> where Data : struct {
        // Puts the entity back into its type's identity cache under its current id; entities that
        // are still new are skipped.
        entity.RestoreEntity();
    }

    /// <summary>
    /// Revert entity cretion in DbMemDataManager
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    /// <typeparam name="Data">Entity data type.</typeparam>
    /// <param name="entity">Entity to restore.</param>
    /// <remarks>Entity creation revertion has to be used using this method due to its access right (private or internal).</remarks>
    protected static void RevertEntityCreation<T, Data>( T entity ) where T : Entity<T, Data> where Data : struct {
        // Removes the entity from its identity cache and resets its id to NEW_ENTITY_ID, so a
        // failed insert leaves it as unsaved.
        entity.RevertEntityCreation();
    }
}
