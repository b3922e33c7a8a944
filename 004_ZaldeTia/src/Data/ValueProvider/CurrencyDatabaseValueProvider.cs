/*
 * Uncached singleton currency provider: each lookup goes to EntityUtils.GetCurrencyValue, and the
 * current value is the value at DateTime.Now.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.ValueProvider
{
    internal class CurrencyDatabaseValueProvider : ICurrencyValueProvider
    {
        public static CurrencyDatabaseValueProvider Instance { get; } = new CurrencyDatabaseValueProvider();

        private CurrencyDatabaseValueProvider()
        {
        }

        public decimal GetCurrentValue(CurrencyEntity currency)
        {
            return GetValueForDate(currency, DateTime.Now);
        }

        public decimal GetValueForDate(CurrencyEntity currency, DateTime dateTime)
        {
            return EntityUtils.GetCurrencyValue(currency, dateTime);
        }
    }
}
