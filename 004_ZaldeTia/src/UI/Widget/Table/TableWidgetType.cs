/*
 * Fixed set of table widget kinds, each pairing a string id and display name with a handler
 * factory and the entity types whose changes require a refresh. Every static instance registers
 * itself in a shared dictionary from its constructor, so Values and GetTypeById see each declared
 * kind. The settings control lists Values in its combo box, and a saved config stores the chosen
 * Id.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace ZaldeTia.UI.Widget.Table;

internal class TableWidgetType
{
    public static IReadOnlyCollection<TableWidgetType> Values => _tableWidgetTypes.Values;
    /// <summary>
    /// An unknown id returns null rather than throwing; only a null id throws.
    /// </summary>
    public static TableWidgetType? GetTypeById(string id)
    {
        if (id is null) throw new ArgumentNullException(nameof(id));
        return _tableWidgetTypes.GetValueOrDefault(id);
    }

    /// <summary>
    /// Must stay above the instances: static fields initialize in textual order and each
    /// constructor adds to this dictionary, so declaring it below them would leave it null during
    /// registration.
    /// </summary>
    private static readonly Dictionary<string, TableWidgetType> _tableWidgetTypes = new();
    
    public static TableWidgetType INSTRUMENT_LIST = new(
        id: "instrument_list",
        name: "List of instruments",
        handlerCreator: (_) => new InstrumentListHandler(),
        refreshTypes: new[]{ typeof(InstrumentEntity) }
    );

    public static TableWidgetType CURRENCY_LIST = new(
        id: "currency_list",
        name: "List of currencies",
        handlerCreator: (_) => new CurrencyListHandler(),
        refreshTypes: new[]{ typeof(CurrencyEntity) }
    );

    public static TableWidgetType PORTFOLIO_LIST = new(
        id: "portfolio_list",
        name: "List of portfolios",
        handlerCreator: (_) => new PortfolioListHandler(),
        refreshTypes: new[]{ typeof(PortfolioEntity), typeof(PositionEntity), typeof(InstrumentEntity), typeof(InstrumentHistoryEntity), typeof(CurrencyEntity), typeof(CurrencyHistoryEntity) }
    );

    /// <summary>
    /// Detail types take the entity id from the config, so their handler depends on the saved
    /// entity; the list types ignore the config.
    /// </summary>
    public static TableWidgetType INSTRUMENT_DETAIL = new(
        id: "instrument_detail",
        name: "Instrument",
        handlerCreator: (config) => new InstrumentDetailHandler((long)config.EntityId),
        refreshTypes: new[]{ typeof(InstrumentEntity), typeof(InstrumentHistoryEntity) }
        );
    
    public static TableWidgetType CURRENCY_DETAIL = new(
        id: "currency_detail",
        name: "Currency",
        handlerCreator: (config) => new CurrencyDetailHandler((long)config.EntityId),
        refreshTypes: new[]{ typeof(CurrencyEntity), typeof(CurrencyHistoryEntity) }
        );
    
    public static TableWidgetType PORTFOLIO_DETAIL = new(
        id: "portfolio_detail",
        name: "Portfolio",
        handlerCreator: (config) => new PortfolioDetailHandler((long)config.EntityId),
        refreshTypes: new[]{ typeof(PortfolioEntity), typeof(PositionEntity), typeof(InstrumentEntity), typeof(InstrumentHistoryEntity), typeof(CurrencyEntity), typeof(CurrencyHistoryEntity) }
        );

    public string Id { get; }

    public string Name { get; }
    private readonly Func<TableWidgetConfig, TableWidgetHandler> _handlerCreator;
    private readonly IEnumerable<Type> _refreshTypes; // when any of these types are modified, list is refreshed

    private TableWidgetType(string id, string name, Func<TableWidgetConfig, TableWidgetHandler> handlerCreator, IEnumerable<Type> refreshTypes)
    {
        Id = id;
        Name = name;
        _handlerCreator = handlerCreator;
        _refreshTypes = refreshTypes;
        
        // Dictionary.Add throws on a duplicate key, so two kinds sharing an id make type
        // initialization fail.
        _tableWidgetTypes.Add(id, this);
    }

    public TableWidgetHandler CreateHandler(TableWidgetConfig config) => _handlerCreator(config);

    public bool ShouldRefreshData(DataChangedEventArgs e)
    {
        // True when the event reports any listed type, e.g. a CurrencyHistoryEntity change
        // refreshes currency detail, portfolio list and portfolio detail, but not the instrument
        // list.
        return _refreshTypes.Any(t => e.IsEntityTypeChanged(t));
    }

    /// <summary>
    /// Supplies the text the type combo box displays.
    /// </summary>
    public override string ToString() => Name;
}
