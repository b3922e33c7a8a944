/*
 * Asynchronously searches for instruments that can be imported, filtered by a query, market and
 * currency. It then produces task settings text for a chosen instrument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZaldeTia.API.Entity;

namespace ZaldeTia.API
{
    public interface IInstrumentImporter
    {
        Task<IList<ImportableInstrument>> SearchImportableInstrumentsAsync(string searchQuery, MarketEntity market, CurrencyEntity currency);
        string GetInstrumentTaskSettings(ImportableInstrument instrument);
    }
}
