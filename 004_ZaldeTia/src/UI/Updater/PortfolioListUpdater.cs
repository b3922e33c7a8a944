/*
 * Reacts to a data-change event by updating a portfolio grid and the per-portfolio position grids
 * nested under its rows, then recalculating the rows the change touches. UpdateDataGridFillerAsync
 * runs the checks in a fixed order. Portfolio and position checks edit the grids and suspend
 * sorting, and the history checks scan every row for matches. All of them record work in one
 * shared dictionary that maps each portfolio to the set of its positions needing recalculation,
 * which RecalculateEntitiesAsync then processes. Sorting is resumed only when the returned flag is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.UI.Updater
{
    internal static class PortfolioListUpdater
    {
        public static async Task<Boolean> UpdateDataGridFillerAsync(PortfolioDataGridFiller portfolioDataGridFiller, DataChangedEventArgs e)
        {
            // The flag is OR-ed by each check, so one true result is enough to trigger a refresh.
            var needRefresh = false;
            // An entry with an empty set still causes a portfolio-level recalculation.
            var entitiesForRecalculation = new Dictionary<PortfolioEntity, HashSet<PositionEntity>>();

            // Runs before the position check, so the IndexOf lookups for positions see the grid as
            // already updated for portfolio changes.
            needRefresh |= CheckPortfolioChanges(portfolioDataGridFiller, e, entitiesForRecalculation);
            // Currency and instrument modifications only request a refresh; they queue nothing for
            // recalculation.
            needRefresh |= CheckCurrencyChanges(e);
            needRefresh |= CheckInstrumentChanges(e);
            // Returns nothing; its effect reaches the flag only through entries it queues, which
            // make RecalculateEntitiesAsync return true.
            CheckPositionChanges(portfolioDataGridFiller, e, entitiesForRecalculation);
            // The two history scans are awaited one after the other, because both write into the
            // same dictionary.
            await CheckCurrencyHistoryChangesAsync(portfolioDataGridFiller, e, entitiesForRecalculation);
            await CheckInstrumentHistoryChangesAsync(portfolioDataGridFiller, e, entitiesForRecalculation);
            needRefresh |= await RecalculateEntitiesAsync(portfolioDataGridFiller, entitiesForRecalculation);

            if (needRefresh)
                portfolioDataGridFiller.Sorter.ResumeSorting();

            return needRefresh;
        }

        private static Boolean CheckPortfolioChanges(PortfolioDataGridFiller portfolioDataGridFiller, DataChangedEventArgs e, Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation)
        {
            if (e.IsEntityTypeChanged<PortfolioEntity>())
            {
                portfolioDataGridFiller.Sorter.SuspendSorting();
                ScreenUtils.UpdateDataGridFillerAfterDataChange(portfolioDataGridFiller, e);
                // Added portfolios are queued with an empty position set so their own figures get
                // recalculated.
                foreach (var addedPortfolio in e.GetChangedEntities<PortfolioEntity>(DataChangeType.ADDITION))
                {
                    AddForRecalculation(entitiesForRecalculation, addedPortfolio);
                }
                return true;
            }
            return false;
        }
        private static Boolean CheckCurrencyChanges(DataChangedEventArgs e)
        {
            // Only modifications count; added or removed currencies do not request a refresh.
            return e.GetChangedEntities<CurrencyEntity>(DataChangeType.MODIFICATION).Any();
        }
        private static Boolean CheckInstrumentChanges(DataChangedEventArgs e)
        {
            return e.GetChangedEntities<InstrumentEntity>(DataChangeType.MODIFICATION).Any();
        }

        private static void CheckPositionChanges(PortfolioDataGridFiller portfolioDataGridFiller, DataChangedEventArgs e, Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation)
        {
            if (e.IsEntityTypeChanged<PositionEntity>())
            {
                portfolioDataGridFiller.Sorter.SuspendSorting();

                foreach (var addedPosition in e.GetChangedEntities<PositionEntity>(DataChangeType.ADDITION))
                {
                    // An index of -1 means the owning portfolio has no row, so the position is
                    // neither added nor queued.
                    var portfolioRowIndex = portfolioDataGridFiller.IndexOf(addedPosition.Portfolio);
                    if (portfolioRowIndex == -1)
                        continue;
                    var subDataGridFiller = portfolioDataGridFiller.GetSubDataGridFillerWithoutLoading(portfolioRowIndex);
                    subDataGridFiller.Add(addedPosition);
                    AddForRecalculation(entitiesForRecalculation, addedPosition);
                }

                // Modified positions are queued even if their row is absent;
                // RecalculateEntitiesAsync skips rows it cannot find.
                foreach (var changedPosition in e.GetChangedEntities<PositionEntity>(DataChangeType.MODIFICATION))
                {
                    AddForRecalculation(entitiesForRecalculation, changedPosition);
                }

                foreach (var removedPosition in e.GetChangedEntities<PositionEntity>(DataChangeType.REMOVAL))
                {
                    var portfolioRowIndex = portfolioDataGridFiller.IndexOf(removedPosition.Portfolio);
                    if (portfolioRowIndex == -1)
                        continue;
                    var subDataGridFiller = portfolioDataGridFiller.GetSubDataGridFillerWithoutLoading(portfolioRowIndex);
                    subDataGridFiller.Remove(removedPosition);
                    // The removed position's row is gone, so only its portfolio is queued, with no
                    // position entry.
                    AddForRecalculation(entitiesForRecalculation, removedPosition.Portfolio);
                }
            }
        }

        private static async Task CheckCurrencyHistoryChangesAsync(PortfolioDataGridFiller portfolioDataGridFiller, DataChangedEventArgs e, Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation)
        {
            if (e.IsEntityTypeChanged<CurrencyHistoryEntity>())
            {
                // A portfolio matches on its own currency. A position matches on its instrument's
                // currency, not on a currency of its own.
                await AddForRecalculationBasedOnHistoryChangeAsync(
                    portfolioDataGridFiller, 
                    entitiesForRecalculation, 
                    e.GetChangedEntities<CurrencyHistoryEntity>(), 
                    (a, p) => a.Currency == p.Currency, 
                    (b, p) => b.Currency == p.Instrument.Currency);
            }
        }
        private static async Task CheckInstrumentHistoryChangesAsync(PortfolioDataGridFiller portfolioDataGridFiller, DataChangedEventArgs e, Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation)
        {
            if (e.IsEntityTypeChanged<InstrumentHistoryEntity>())
            {
                // No portfolio is matched directly. Queuing a matching position still adds its
                // portfolio key through AddForRecalculation.
                await AddForRecalculationBasedOnHistoryChangeAsync(
                    portfolioDataGridFiller, 
                    entitiesForRecalculation, 
                    e.GetChangedEntities<InstrumentHistoryEntity>(), 
                    (a, p) => false, 
                    (b, p) => b.Instrument == p.Instrument);
            }
        }

        private static async Task<Boolean> RecalculateEntitiesAsync(PortfolioDataGridFiller portfolioDataGridFiller, Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation)
        {
            // An empty dictionary shows no dialog and returns false.
            if (entitiesForRecalculation.Count > 0)
            {
                portfolioDataGridFiller.Sorter.SuspendSorting();
                // The work inside the loading dialog is synchronous, so it blocks on the async
                // grid calls with Result and Wait.
                await LoadingDialog.ShowLoading(() =>
                {
                    foreach (var (portfolio, positions) in entitiesForRecalculation)
                    {
                        var portfolioRowIndex = portfolioDataGridFiller.IndexOf(portfolio);
                        if (portfolioRowIndex == -1)
                            continue;
                        var positionDataGridFiller = portfolioDataGridFiller.GetSubDataGridFillerAsync(portfolioRowIndex).Result;
                        foreach (var position in positions)
                        {
                            var positionRowIndex = positionDataGridFiller.IndexOf(position);
                            if (positionRowIndex == -1)
                                continue;
                            positionDataGridFiller.RecalculatePositionAsync(positionRowIndex).Wait();
                        }
                        // Runs after all of this portfolio's queued positions, and also when the
                        // set is empty (an added portfolio or a removed position).
                        portfolioDataGridFiller.RecalculatePortfolioAsync(portfolioRowIndex).Wait();
                    }
                }, "Recalculating performance and earnings");
                // Returns true even when every queued entity was skipped for lacking a row.
                return true;
            }
            return false;
        }

        private static async Task AddForRecalculationBasedOnHistoryChangeAsync<T>(PortfolioDataGridFiller portfolioDataGridFiller, Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation, IEnumerable<T> changedEntities, Func<T, PortfolioEntity, Boolean> portfolioChecker, Func<T, PositionEntity, Boolean> positionChecker)
        {
            // Checks every portfolio row and loads every sub grid, testing each changed entity
            // against each row. For example, 3 portfolios with 10 positions each and 2 changed
            // entities give up to 6 portfolio tests and 60 position tests.
            for (var portfolioIndex = 0; portfolioIndex < portfolioDataGridFiller.RowCount; portfolioIndex++)
            {
                var portfolioEntity = portfolioDataGridFiller.GetSourceEntity(portfolioIndex);
                if (changedEntities.Any(e => portfolioChecker(e, portfolioEntity)))
                {
                    AddForRecalculation(entitiesForRecalculation, portfolioEntity);
                }
                // Unlike CheckPositionChanges, this awaits the async sub-grid getter for each
                // portfolio row.
                var positionDataGridFiller = await portfolioDataGridFiller.GetSubDataGridFillerAsync(portfolioIndex);
                for (var positionIndex = 0; positionIndex < positionDataGridFiller.RowCount; positionIndex++)
                {
                    var positionEntity = positionDataGridFiller.GetSourceEntity(positionIndex);
                    if (changedEntities.Any(e => positionChecker(e, positionEntity)))
                    {
                        AddForRecalculation(entitiesForRecalculation, positionEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves an existing key alone, so a second call for the same portfolio keeps the
        /// positions already collected.
        /// </summary>
        private static void AddForRecalculation(Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation, PortfolioEntity portfolio)
        {
            if (!entitiesForRecalculation.ContainsKey(portfolio))
            {
                entitiesForRecalculation[portfolio] = new HashSet<PositionEntity>();
            }
        }
        /// <summary>
        /// Ensures the portfolio key exists before indexing into it. The HashSet drops duplicates,
        /// so a position both modified and matched by a history change is recalculated once.
        /// </summary>
        private static void AddForRecalculation(Dictionary<PortfolioEntity, HashSet<PositionEntity>> entitiesForRecalculation, PositionEntity position)
        {
            AddForRecalculation(entitiesForRecalculation, position.Portfolio);
            entitiesForRecalculation[position.Portfolio].Add(position);
        }
    }
}
