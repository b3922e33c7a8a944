/*
 * Builds the row context menu actions for portfolios, positions, instruments, currencies, markets,
 * holiday groups and graphs. Each action comes as a pair: one opens its screen in the active
 * window, the other in a new window. Every callback ends in OpenScreen, either directly with a
 * detail, editor or view screen, or through ShowInGraph, which first assembles a new graph with a
 * single series for the clicked entity. OpenScreen chooses the form that hosts the screen and
 * links entity screens back to the screen they replace. The static per-type lists gather these
 * actions, and AddActionsToList appends such a list to a menu's action collection.
 */
using System.Collections.Generic;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Screen;
using ZaldeTia.UI.Widget.Graph;

namespace ZaldeTia.UI
{
    /// <summary>
    /// Holds only static members, so the actions and lists below are shared by every menu that uses
    /// them.
    /// </summary>
    static class ContextMenuActionUtils
    {
        /// <summary>
        /// Appends each action to the end of actions in enumeration order, with no duplicate check,
        /// so passing the same list twice adds every action twice; a null actionsToAdd throws as
        /// soon as the foreach starts.
        /// </summary>
        public static void AddActionsToList(this IList<IRowContextMenuAction> actions, IEnumerable<IRowContextMenuAction> actionsToAdd)
        {
            foreach (var action in actionsToAdd)
            {
                actions.Add(action);
            }
        }

        /// <summary>
        /// Chooses the form that will show the screen and, for entity screens opened in place, sets
        /// the back link before switching.
        /// </summary>
        private static void OpenScreen(IScreen screen, bool inNewWindow)
        {
            IFormBase form;
            bool resetPreviousScreen = true;

            // A new form is made when the caller asks for one or when no form is active, so an
            // in-place request still works with no window open. A fresh form gets the sidebar
            // turned on and keeps resetPreviousScreen true.
            if (inNewWindow || WindowManager.Instance.ActiveForm == null)
            {
                form = WindowManager.Instance.CreateNewForm();
                form.Sidebar = true;
            }
            else
            {
                form = WindowManager.Instance.ActiveForm;
                // Only entity screens get a PreviousScreen here; any other screen switches in the
                // active form with resetPreviousScreen left true.
                if (screen is IEntityScreen entityScreen)
                {
                    IScreen? current = form.CurrentScreen;
                    // If the current screen is itself an entity screen, the new one inherits that
                    // screen's PreviousScreen instead of pointing at it, so successive details
                    // replace the link rather than chaining it. For example, from a list screen L,
                    // opening A and then B leaves B.PreviousScreen as L, not A.
                    if (current is IEntityScreen currentEntityScreen)
                    {
                        current = currentEntityScreen.PreviousScreen;
                    }
                    else
                    {
                        // Coming from a non-entity screen, or from no screen at all (current
                        // null), that screen becomes the previous one. This is the only path that
                        // passes resetPreviousScreen as false.
                        resetPreviousScreen = false;
                    }
                    entityScreen.PreviousScreen = current;
                }
            }

            // The second argument is true in every case except an entity screen opened in place
            // over a non-entity screen.
            form.SwitchScreen(screen, resetPreviousScreen, true);
        }

        /// <summary>
        /// Each typed overload serializes its config to a JSON string with Newtonsoft's
        /// JObject.FromObject and pairs it with the matching GraphType, so callers choose the graph
        /// type just by passing a config of that class.
        /// </summary>
        private static void ShowInGraph(EntityType entityType, EntityId entityId, PriceGraphConfig config, bool inNewWindow)
        {
            ShowInGraph(entityType, entityId, GraphType.PRICE, Newtonsoft.Json.Linq.JObject.FromObject(config).ToString(), inNewWindow);
        }

        private static void ShowInGraph(EntityType entityType, EntityId entityId, EarningsGraphConfig config, bool inNewWindow)
        {
            ShowInGraph(entityType, entityId, GraphType.EARNINGS, Newtonsoft.Json.Linq.JObject.FromObject(config).ToString(), inNewWindow);
        }

        private static void ShowInGraph(EntityType entityType, EntityId entityId, PerformanceGraphConfig config, bool inNewWindow)
        {
            ShowInGraph(entityType, entityId, GraphType.PERFORMANCE, Newtonsoft.Json.Linq.JObject.FromObject(config).ToString(), inNewWindow);
        }

        /// <summary>
        /// Builds a graph of the given type with a range length of 30 and the JSON config, attaches
        /// one series that plots the given entity, and opens the result in a GraphViewScreen
        /// through OpenScreen.
        /// </summary>
        private static void ShowInGraph(EntityType entityType, EntityId entityId, GraphType graphType, string graphConfigJson, bool inNewWindow)
        {
            var graph = GraphEntity.CreateNew()
                .AsEditable()
                .SetType(graphType)
                .SetRangeLength(30)
                .SetConfigJson(graphConfigJson);

            // The series type starts as LINE. The switch sets it again for EARNINGS and
            // PERFORMANCE, and any other type, such as PRICE, keeps the starting value.
            var graphSeriesType = GraphSeriesType.LINE;
            switch (graphType)
            {
                case GraphType.EARNINGS:
                case GraphType.PERFORMANCE:
                    graphSeriesType = GraphSeriesType.LINE;
                    break;
            }

            // The series is tied to the graph through SetGraph and names the plotted row only by
            // entity type and id, so the same path serves portfolios, positions, instruments and
            // currencies.
            var graphSeries = GraphSeriesEntity.CreateNew()
                .AsEditable()
                .SetGraph(graph)
                .SetEntityType(entityType)
                .SetEntityId(entityId)
                .SetType(graphSeriesType);

            // The series array passed to the screen holds exactly the one series built above.
            OpenScreen(
                new GraphViewScreen(
                    graph,
                    new[]
                    {
                        graphSeries
                    },
                    false
                ),
                inNewWindow
            );
        }


        /// <summary>
        /// In each pair, the two actions differ only in the inNewWindow flag they pass on. The
        /// earnings graph takes its CurrencyId from the portfolio's currency, converting its id to
        /// long for the config. The performance config is created with no properties set.
        /// </summary>
        public static RowContextMenuAction<PortfolioEntity> ShowDetailPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Open detail", p => OpenScreen(new PortfolioDetailScreen(p), false));
        public static RowContextMenuAction<PortfolioEntity> ShowDetailInNewWindowPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Open detail in new window", p => OpenScreen(new PortfolioDetailScreen(p), true));
        public static RowContextMenuAction<PortfolioEntity> ShowCurrencyDetailPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Open currency detail", p => OpenScreen(new CurrencyDetailScreen(p.Currency), false));
        public static RowContextMenuAction<PortfolioEntity> ShowCurrencyDetailInNewWindowPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Open currency detail in new window", p => OpenScreen(new CurrencyDetailScreen(p.Currency), true));
        public static RowContextMenuAction<PortfolioEntity> ShowEarningsGraphPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Show earnings graph", p => ShowInGraph(EntityType.PORTFOLIO, p.Id, new EarningsGraphConfig() { CurrencyId = (long)p.Currency.Id }, false));
        public static RowContextMenuAction<PortfolioEntity> ShowEarningsGraphInNewWindowPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Show earnings graph in new window", p => ShowInGraph(EntityType.PORTFOLIO, p.Id, new EarningsGraphConfig() { CurrencyId = (long)p.Currency.Id }, true));
        public static RowContextMenuAction<PortfolioEntity> ShowPerformanceGraphPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Show performance graph", p => ShowInGraph(EntityType.PORTFOLIO, p.Id, new PerformanceGraphConfig(), false));
        public static RowContextMenuAction<PortfolioEntity> ShowPerformanceGraphInNewWindowPortfolioAction = new RowContextMenuAction<PortfolioEntity>("Show performance graph in new window", p => ShowInGraph(EntityType.PORTFOLIO, p.Id, new PerformanceGraphConfig(), true));
        /// <summary>
        /// Static field initializers run in textual order, so this list must stay below the action
        /// fields it holds; placed above them, it would capture null entries. The list order is
        /// also the order in which AddActionsToList appends the actions.
        /// </summary>
        public static IReadOnlyList<RowContextMenuAction<PortfolioEntity>> PortfolioActions = new List<RowContextMenuAction<PortfolioEntity>>()
        {
            ShowDetailPortfolioAction, ShowDetailInNewWindowPortfolioAction,
            ShowCurrencyDetailPortfolioAction, ShowCurrencyDetailInNewWindowPortfolioAction,
            ShowEarningsGraphPortfolioAction, ShowEarningsGraphInNewWindowPortfolioAction,
            ShowPerformanceGraphPortfolioAction, ShowPerformanceGraphInNewWindowPortfolioAction
        };

        /// <summary>
        /// Position actions open screens for the position's instrument rather than the position
        /// itself. The currency actions and the earnings graph read p.Instrument.Currency, so they
        /// throw if Instrument is null.
        /// </summary>
        public static RowContextMenuAction<PositionEntity> ShowInstrumentDetailPositionAction = new RowContextMenuAction<PositionEntity>("Open instrument detail", p => OpenScreen(new InstrumentDetailScreen(p.Instrument), false));
        public static RowContextMenuAction<PositionEntity> ShowInstrumentDetailInNewWindowPositionAction = new RowContextMenuAction<PositionEntity>("Open instrument detail in new window", p => OpenScreen(new InstrumentDetailScreen(p.Instrument), true));
        public static RowContextMenuAction<PositionEntity> ShowCurrencyDetailPositionAction = new RowContextMenuAction<PositionEntity>("Open currency detail", p => OpenScreen(new CurrencyDetailScreen(p.Instrument.Currency), false));
        public static RowContextMenuAction<PositionEntity> ShowCurrencyDetailInNewWindowPositionAction = new RowContextMenuAction<PositionEntity>("Open currency detail in new window", p => OpenScreen(new CurrencyDetailScreen(p.Instrument.Currency), true));
        /// <summary>
        /// The series plots the position by its own id under EntityType.POSITION, while the
        /// earnings config carries the id of the instrument's currency.
        /// </summary>
        public static RowContextMenuAction<PositionEntity> ShowEarningsGraphPositionAction = new RowContextMenuAction<PositionEntity>("Show earnings graph", p => ShowInGraph(EntityType.POSITION, p.Id, new EarningsGraphConfig() { CurrencyId = (long)p.Instrument.Currency.Id }, false));
        public static RowContextMenuAction<PositionEntity> ShowEarningsGraphInNewWindowPositionAction = new RowContextMenuAction<PositionEntity>("Show earnings graph in new window", p => ShowInGraph(EntityType.POSITION, p.Id, new EarningsGraphConfig() { CurrencyId = (long)p.Instrument.Currency.Id }, true));
        public static RowContextMenuAction<PositionEntity> ShowPerformanceGraphPositionAction = new RowContextMenuAction<PositionEntity>("Show performance graph", p => ShowInGraph(EntityType.POSITION, p.Id, new PerformanceGraphConfig(), false));
        public static RowContextMenuAction<PositionEntity> ShowPerformanceGraphInNewWindowPositionAction = new RowContextMenuAction<PositionEntity>("Show performance graph in new window", p => ShowInGraph(EntityType.POSITION, p.Id, new PerformanceGraphConfig(), true));
        /// <summary>
        /// Kept below the position action fields for the same initialization-order reason as
        /// PortfolioActions.
        /// </summary>
        public static IReadOnlyList<RowContextMenuAction<PositionEntity>> PositionActions = new List<RowContextMenuAction<PositionEntity>>()
        {
            ShowInstrumentDetailPositionAction, ShowInstrumentDetailInNewWindowPositionAction,
            ShowCurrencyDetailPositionAction, ShowCurrencyDetailInNewWindowPositionAction,
            ShowEarningsGraphPositionAction, ShowEarningsGraphInNewWindowPositionAction,
            ShowPerformanceGraphPositionAction, ShowPerformanceGraphInNewWindowPositionAction
        };

        /// <summary>
        /// Instruments offer detail, currency detail, market detail and a price graph, whose config
        /// carries the id of the instrument's currency.
        /// </summary>
        public static RowContextMenuAction<InstrumentEntity> ShowDetailInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Open detail", i => OpenScreen(new InstrumentDetailScreen(i), false));
        public static RowContextMenuAction<InstrumentEntity> ShowDetailInNewWindowInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Open detail in new window", i => OpenScreen(new InstrumentDetailScreen(i), true));
        public static RowContextMenuAction<InstrumentEntity> ShowCurrencyDetailInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Open currency detail", i => OpenScreen(new CurrencyDetailScreen(i.Currency), false));
        public static RowContextMenuAction<InstrumentEntity> ShowCurrencyDetailInNewWindowInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Open currency detail in new window", i => OpenScreen(new CurrencyDetailScreen(i.Currency), true));
        public static RowContextMenuAction<InstrumentEntity> ShowMarketDetailInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Open market detail", i => OpenScreen(new MarketDetailScreen(i.Market), false));
        public static RowContextMenuAction<InstrumentEntity> ShowMarketDetailInNewWindowInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Open market detail in new window", i => OpenScreen(new MarketDetailScreen(i.Market), true));
        public static RowContextMenuAction<InstrumentEntity> ShowGraphInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Show graph", i => ShowInGraph(EntityType.INSTRUMENT, i.Id, new PriceGraphConfig { CurrencyId = (long)i.Currency.Id }, false));
        public static RowContextMenuAction<InstrumentEntity> ShowGraphInNewWindowInstrumentAction = new RowContextMenuAction<InstrumentEntity>("Show graph in new window", i => ShowInGraph(EntityType.INSTRUMENT, i.Id, new PriceGraphConfig { CurrencyId = (long)i.Currency.Id }, true));
        /// <summary>
        /// Order here is detail, currency, market, graph, each followed by its new-window variant.
        /// </summary>
        public static IReadOnlyList<RowContextMenuAction<InstrumentEntity>> InstrumentActions = new List<RowContextMenuAction<InstrumentEntity>>()
        {
            ShowDetailInstrumentAction, ShowDetailInNewWindowInstrumentAction,
            ShowCurrencyDetailInstrumentAction, ShowCurrencyDetailInNewWindowInstrumentAction,
            ShowMarketDetailInstrumentAction, ShowMarketDetailInNewWindowInstrumentAction,
            ShowGraphInstrumentAction, ShowGraphInNewWindowInstrumentAction
        };

        public static RowContextMenuAction<CurrencyEntity> ShowDetailCurrencyAction = new RowContextMenuAction<CurrencyEntity>("Open detail", c => OpenScreen(new CurrencyDetailScreen(c), false));
        public static RowContextMenuAction<CurrencyEntity> ShowDetailInNewWindowCurrencyAction = new RowContextMenuAction<CurrencyEntity>("Open detail in new window", c => OpenScreen(new CurrencyDetailScreen(c), true));
        /// <summary>
        /// A currency's graph plots the currency by its own id, but the config's CurrencyId is set
        /// to Entity.NEW_ENTITY_ID rather than to that id.
        /// </summary>
        public static RowContextMenuAction<CurrencyEntity> ShowGraphCurrencyAction = new RowContextMenuAction<CurrencyEntity>("Show graph", c => ShowInGraph(EntityType.CURRENCY, c.Id, new PriceGraphConfig { CurrencyId = (long)Entity.NEW_ENTITY_ID }, false));
        public static RowContextMenuAction<CurrencyEntity> ShowGraphInNewWindowCurrencyAction = new RowContextMenuAction<CurrencyEntity>("Show graph in new window", c => ShowInGraph(EntityType.CURRENCY, c.Id, new PriceGraphConfig { CurrencyId = (long)Entity.NEW_ENTITY_ID }, true));
        /// <summary>
        /// Holds four actions, two pairs, declared after the fields it references.
        /// </summary>
        public static IReadOnlyList<RowContextMenuAction<CurrencyEntity>> CurrencyActions = new List<RowContextMenuAction<CurrencyEntity>>()
        {
            ShowDetailCurrencyAction, ShowDetailInNewWindowCurrencyAction,
            ShowGraphCurrencyAction, ShowGraphInNewWindowCurrencyAction
        };

        /// <summary>
        /// Markets offer only the detail screen, in the current or a new window.
        /// </summary>
        public static RowContextMenuAction<MarketEntity> ShowDetailMarketAction = new RowContextMenuAction<MarketEntity>("Open detail", m => OpenScreen(new MarketDetailScreen(m), false));
        public static RowContextMenuAction<MarketEntity> ShowDetailInNewWindowMarketAction = new RowContextMenuAction<MarketEntity>("Open detail in new window", m => OpenScreen(new MarketDetailScreen(m), true));
        public static IReadOnlyList<RowContextMenuAction<MarketEntity>> MarketActions = new List<RowContextMenuAction<MarketEntity>>()
        {
            ShowDetailMarketAction, ShowDetailInNewWindowMarketAction
        };

        /// <summary>
        /// Holiday groups, like markets, offer only the detail screen pair.
        /// </summary>
        public static RowContextMenuAction<HolidayGroupEntity> ShowDetailHolidayGroupAction = new RowContextMenuAction<HolidayGroupEntity>("Open detail", h => OpenScreen(new HolidayGroupDetailScreen(h), false));
        public static RowContextMenuAction<HolidayGroupEntity> ShowDetailInNewWindowHolidayGroupAction = new RowContextMenuAction<HolidayGroupEntity>("Open detail in new window", h => OpenScreen(new HolidayGroupDetailScreen(h), true));
        public static IReadOnlyList<RowContextMenuAction<HolidayGroupEntity>> HolidayGroupActions = new List<RowContextMenuAction<HolidayGroupEntity>>()
        {
            ShowDetailHolidayGroupAction, ShowDetailInNewWindowHolidayGroupAction
        };

        /// <summary>
        /// Graph rows open an existing graph, either in the editor or in the view. Unlike
        /// ShowInGraph, which passes its series explicitly, the view uses the single-argument
        /// GraphViewScreen constructor.
        /// </summary>
        public static RowContextMenuAction<GraphEntity> ShowEditorGraphAction = new RowContextMenuAction<GraphEntity>("Open editor", g => OpenScreen(new GraphEditorScreen(g), false));
        public static RowContextMenuAction<GraphEntity> ShowEditorInNewWindowGraphAction = new RowContextMenuAction<GraphEntity>("Open editor in new window", g => OpenScreen(new GraphEditorScreen(g), true));
        public static RowContextMenuAction<GraphEntity> ShowViewGraphAction = new RowContextMenuAction<GraphEntity>("Show graph", g => OpenScreen(new GraphViewScreen(g), false));
        public static RowContextMenuAction<GraphEntity> ShowViewInNewWindowGraphAction = new RowContextMenuAction<GraphEntity>("Show graph in new window", g => OpenScreen(new GraphViewScreen(g), true));
        /// <summary>
        /// Editor actions come before view actions, each followed by its new-window variant.
        /// </summary>
        public static IReadOnlyList<RowContextMenuAction<GraphEntity>> GraphActions = new List<RowContextMenuAction<GraphEntity>>()
        {
            ShowEditorGraphAction, ShowEditorInNewWindowGraphAction,
            ShowViewGraphAction, ShowViewInNewWindowGraphAction
        };
    }
}
