/*
 * Gives a currency's value, now or at a given date and time.
 */
using ZaldeTia.API.Entity;
using System;

namespace ZaldeTia.Data.ValueProvider
{
    public interface ICurrencyValueProvider
    {
        decimal GetCurrentValue(CurrencyEntity currency);
        decimal GetValueForDate(CurrencyEntity currency, DateTime dateTime);
    }
}
