/*
 * Gives an instrument's value, now or at a given date and time.
 */
using ZaldeTia.API.Entity;
using System;

namespace ZaldeTia.Data.ValueProvider
{
    public interface IInstrumentValueProvider
    {
        decimal GetCurrentValue(InstrumentEntity instrument);
        decimal GetValueForDate(InstrumentEntity instrument, DateTime dateTime);
    }
}
