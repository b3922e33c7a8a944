/*
 * Runs the SQLite data manager against the tests' shared database file: logging in, storing and
 * filtering portfolios, refusing to delete a referenced currency, and rolling back a failed
 * transaction. Test entities are built through small subclasses that put new data into a copy and
 * write it to the stored entity with UpdateOriginal. One test opens a second manager on the same
 * file to read back what the shared manager wrote.
 */
using DBPlugin.SQLite;
using Newtonsoft.Json.Linq;
using Xunit;
using ZaldeTia.API;
using ZaldeTia.API.Entity;

namespace Tests
{
    /// <summary>
    /// The SQLite plug-in as the program joins it, on the tests' database (TestApp).
    /// </summary>
    public class SQLiteTests
    {
        /// <summary>
        /// Gives the plug-in only the database path, under the DBPath key. Saving does nothing, so
        /// the config never changes.
        /// </summary>
        private sealed class Config(string path) : IConfig
        {
            public JObject GetPluginConfig(IPlugin plugin) => new() { ["DBPath"] = path };
            public void SavePluginConfig(IPlugin plugin, JObject config) { }
        }

        // Save as 004's Editable*Entity classes do: UpdateOriginal on the stored entity.
        private sealed class EditCurrency(CurrencyEntity e, CurrencyEntity.Data d) : CurrencyEntity(e)
        {
            /// <summary>
            /// Puts the new data into this copy and writes it to the entity passed in. The caller
            /// gets back that original instance, now saved, not the copy.
            /// </summary>
            public CurrencyEntity Save(IDataManager dm) { _data = d; UpdateOriginal(dm, e); return e; }
        }
        private sealed class EditPortfolio(PortfolioEntity e, PortfolioEntity.Data d) : PortfolioEntity(e)
        {
            public PortfolioEntity Save(IDataManager dm) { _data = d; UpdateOriginal(dm, e); return e; }
        }

        private static readonly IDataManager s_dm = TestApp.DataManager;

        /// <summary>
        /// Builds a second data manager from a fresh plug-in on the same file that TestApp uses.
        /// </summary>
        private static IDataManager Open()
        {
            IDataManager dm = new SQLitePlugin().GetDataManager(new Config(TestApp.DBPath));
            dm.ParentDataManager = dm;
            return dm;
        }
        private static CurrencyEntity NewCurrency(string name) =>
            new EditCurrency(CurrencyEntity.CreateNew(), new() { Name = name, ShortName = name }).Save(s_dm);
        private static PortfolioEntity NewPortfolio(string name, CurrencyEntity currency) =>
            new EditPortfolio(PortfolioEntity.CreateNew(), new() { Name = name, Currency = currency }).Save(s_dm);

        [Fact]
        public void NewDatabaseLetsTheFirstUserLogInAndRefusesAWrongPassword()
        {
            // The fresh database accepts admin/admin. The Settings test changes this password and
            // sets it back in a finally block, and this check relies on that.
            Assert.Equal("admin", s_dm.LoginUser("admin", "admin").LoginName);
            Assert.Throws<IncorrectCredentialsException>(() => s_dm.LoginUser("admin", "wrong"));
        }

        [Fact]
        public void SavedPortfoliosAreStoredAndListedByCurrency()
        {
            CurrencyEntity usd = NewCurrency("USD");
            PortfolioEntity p = NewPortfolio("Stocks", usd);
            // A portfolio in another currency, so the CurrencyId filter has a row to leave out.
            NewPortfolio("Other", NewCurrency("EUR"));

            // A second data manager on the existing file reads what the first one stored.
            IDataManager again = Open();
            var list = again.GetPortfolioList(new PortfolioEntity.Filters { CurrencyId = usd.Id });
            // Assert.Same requires the second manager's list to hold the very instance the first
            // manager saved, not just an equal row.
            Assert.Same(p, Assert.Single(list));
            Assert.Equal(("Stocks", "USD"), (p.Name, p.Currency.Name));
        }

        [Fact]
        public void DeletingACurrencyInUseIsRefused()
        {
            CurrencyEntity czk = NewCurrency("CZK");
            NewPortfolio("Used", czk);

            // The portfolio created above refers to CZK, so the delete is refused and the currency
            // is still listed afterwards.
            Assert.Throws<ForeignKeyViolationException>(() => czk.Delete(s_dm));
            Assert.True(s_dm.GetCurrencyList().Contains(czk));
        }

        [Fact]
        public void RolledBackInsertLeavesNoRowInTheList()
        {
            CurrencyEntity gbp = NewCurrency("GBP");
            PortfolioEntity? rolledBack = null;

            // ExecuteInTransaction lets the exception out. The insert made inside it is rolled
            // back, which leaves the entity marked new and the list without RB.
            Assert.Throws<InvalidOperationException>(() => s_dm.ExecuteInTransaction(() =>
            {
                rolledBack = NewPortfolio("RB", gbp);
                throw new InvalidOperationException();
            }));
            Assert.True(rolledBack!.IsNew);
            Assert.False(s_dm.GetPortfolioList().Any(e => e.Name == "RB"));
        }
    }
}
