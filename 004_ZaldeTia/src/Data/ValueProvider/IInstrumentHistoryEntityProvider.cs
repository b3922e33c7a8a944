/*
 * Looks up an instrument's history records: the latest one, or the one for a given date and time.
 */
using ZaldeTia.API.Entity;
using System;

namespace ZaldeTia.Data.ValueProvider
{
    internal interface IInstrumentHistoryEntityProvider
    {
        InstrumentHistoryEntity GetLastHistoryRecord(InstrumentEntity instrument);
        InstrumentHistoryEntity GetHistoryRecordForDate(InstrumentEntity instrument, DateTime dateTime);
    }
}
