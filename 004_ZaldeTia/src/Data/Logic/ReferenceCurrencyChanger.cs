/*
 * Rebases all stored currency exchange history from the current reference currency onto a newly
 * chosen one. The new reference's history is inverted into history of the old reference, and every
 * other currency's history is multiplied by the old reference's value, interpolated at each date.
 * A dialog asks the user for a reference value wherever the history has no earlier neighbour or
 * its neighbours are further apart than the allowed days. All values are computed before the outer
 * transaction starts. Inside that transaction, both reference histories are deleted, the new
 * records saved, each currency's value set to its latest record, and the new reference's download
 * tasks disabled.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Dialog;
using System.Windows.Forms;

#nullable enable
namespace ZaldeTia.Data.Logic;

/// <summary>
/// Contains methods for changing the reference currency (and updating needed data).
/// </summary>
internal static class ReferenceCurrencyChanger
{
  /// <summary>
  /// Values at or above this threshold are rounded to the number of decimals below; smaller ones
  /// stay unrounded, so tiny rates keep their significant digits.
  /// </summary>
  private const decimal ROUNDING_THRESHOLD = 0.001m;
  private const int ROUNDING_DECIMALS = 5;

  /// <summary>
  /// Starting gap in days between neighbouring reference records at or below which interpolation is
  /// accepted without asking; the dialog can change it for the rest of the run.
  /// </summary>
  private const int DEFAULT_ALLOWED_DAYS_DIFFERENCE = 1;


  /// <summary>
  /// Changes the reference currency.
  /// </summary>
  public static void ChangeReferenceCurrency(CurrencyEntity newReferenceCurrency, DataChangedEventArgs dataChangedArgs)
  {
    IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
    // The whole change, including any user dialogs, runs while the write lock is held.
    Utils.ExecuteInLock(LockType.WRITE, () =>
    {
      CurrencyEntity oldReferenceCurrency = EntityUtils.GetReferenceCurrency();

      // Nothing changes when there is no current or no new reference, or when the same currency is
      // chosen again.
      if (oldReferenceCurrency == null || newReferenceCurrency == null || oldReferenceCurrency == newReferenceCurrency)
        return;

      List<CurrencyHistoryEntity> newReferenceCurrencyHistory = dataManager.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters() { CurrencyId = newReferenceCurrency.Id }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC);
      // This list is only passed to deletion, so its descending order has no effect.
      List<CurrencyHistoryEntity> oldReferenceCurrencyHistory = dataManager.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters() { CurrencyId = oldReferenceCurrency.Id }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.DESC);
      List<EditableCurrencyHistoryEntity> newReferenceCurrencyHistoryInOldCurrency = new(); // newReferenceCurrencyHistory which will be in old currency (instead of desired new currency)
      foreach (var historyRecord in newReferenceCurrencyHistory)
      {
        // Inverting turns the new reference's value in the old one into the old reference's value
        // in the new one, e.g. 0.04 becomes 25; a zero value throws DivideByZeroException. The
        // ascending order is kept, which the conversion relies on.
        decimal value = RoundValue(1 / historyRecord.Value);
        newReferenceCurrencyHistoryInOldCurrency.Add(historyRecord.CopyAsNew()
          .AsEditable()
          .SetCurrency(oldReferenceCurrency)
          .SetSourceType(HistorySource.MANUAL)
          .SetValue(value));
      }

      // The conversion runs now and may insert user-entered records into the inverted list; Concat
      // reads that list lazily, so those records are saved too. The appended record fixes the new
      // reference at value 1. The sequence is enumerated twice, by GetCurrentValuesOfCurrencies
      // and by SaveCurrencyHistory.
      var historyRecordsForSave = ConvertCurrenciesHistoryToNewReferenceCurrency(newReferenceCurrencyHistoryInOldCurrency, oldReferenceCurrency, newReferenceCurrency)
        .Concat(newReferenceCurrencyHistoryInOldCurrency)
          .Append(CurrencyHistoryEntity.CreateNew()
            .AsEditable()
            .SetCurrency(newReferenceCurrency)
            .SetDate(Utils.DefaultReferenceCurrencyDate)
            .SetSourceType(HistorySource.MANUAL)
            .SetValue(1));

      Dictionary<CurrencyEntity, CurrencyHistoryEntity> valuesOfCurrencies = GetCurrentValuesOfCurrencies(historyRecordsForSave);

      // Every dialog has already run by here, so a cancellation throws before anything is deleted.
      // The helpers take the write lock and a transaction again while the outer ones are held.
      dataManager.ExecuteInTransaction(() =>
      {
        DeleteCurrencyHistory(newReferenceCurrencyHistory, dataChangedArgs);
        DeleteCurrencyHistory(oldReferenceCurrencyHistory, dataChangedArgs);

        SaveCurrencyHistory(historyRecordsForSave, dataChangedArgs);

        UpdateCurrencyPrice(valuesOfCurrencies, dataChangedArgs);

        DisableCurrencyDownloadTasks(newReferenceCurrency, dataChangedArgs);
      });
    });
  }


  private static void SaveCurrencyHistory(IEnumerable<EditableCurrencyHistoryEntity> entities, DataChangedEventArgs dataChangedEventArgs)
  {
    Utils.ExecuteInLock(LockType.WRITE, () =>
    {
      var dataManager = IZaldeTiaApp.Instance.DataManager;
      dataManager.ExecuteInTransaction(() =>
      {
        foreach (var entity in entities)
        {
          // Read before Save so the reported change type reflects whether the record was new
          // before it was stored.
          var isNew = entity.IsNew;
          entity.Save(dataManager);
          dataChangedEventArgs.AddChangedEntity(entity.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
        }
      });
    });
  }


  private static void DeleteCurrencyHistory(IEnumerable<CurrencyHistoryEntity> entities, DataChangedEventArgs dataChangedEventArgs)
  {
    Utils.ExecuteInLock(LockType.WRITE, () =>
    {
      var dataManager = IZaldeTiaApp.Instance.DataManager;
      dataManager.ExecuteInTransaction(() =>
      {
        foreach (var entity in entities)
        {
          entity.Delete(dataManager);
        }
      });
    });
    // Removals are reported only after the lock and transaction complete; if a delete throws,
    // nothing is reported.
    dataChangedEventArgs.AddChangedEntities(entities, DataChangeType.REMOVAL);
  }


  private static void UpdateCurrencyPrice(Dictionary<CurrencyEntity, CurrencyHistoryEntity> currentValues, DataChangedEventArgs dataChangedEventArgs)
  {
    Utils.ExecuteInLock(LockType.WRITE, () =>
    {
      var dataManager = IZaldeTiaApp.Instance.DataManager;
      var currencies = dataManager.GetCurrencyList();
      dataManager.ExecuteInTransaction(() =>
      {
        foreach (CurrencyEntity currency in currencies)
        {
          // Every currency is updated; one with no record among the saved history gets value 1.
          var currentValue = currentValues.GetValueOrDefault(currency);
          var entity = currency.AsEditable()
            .SetValue(currentValue?.Value ?? 1);
          entity.Save(dataManager);
          dataChangedEventArgs.AddChangedEntity(entity.BaseEntity, DataChangeType.MODIFICATION);
        }
      });
    });
  }


  /// <summary>
  /// Gets current values of each currency from history records.
  /// </summary>
  public static Dictionary<CurrencyEntity, CurrencyHistoryEntity> GetCurrentValuesOfCurrencies(IEnumerable<CurrencyHistoryEntity> historyRecords)
  {
    Dictionary<CurrencyEntity, CurrencyHistoryEntity> currencyCurrentValues = new();
    foreach (var historyRecord in historyRecords)
    {
      // The latest-dated record wins; only a strictly later date replaces it, so on equal dates
      // the first record seen is kept.
      CurrencyHistoryEntity currentValue = currencyCurrentValues.GetValueOrDefault(historyRecord.Currency)!;
      if (currentValue == null || currentValue.Date < historyRecord.Date)
        currencyCurrentValues[historyRecord.Currency] = historyRecord;
    }

    return currencyCurrentValues;
  }


  private static List<EditableCurrencyHistoryEntity> ConvertCurrenciesHistoryToNewReferenceCurrency(IList<EditableCurrencyHistoryEntity> referenceCurrencyHistory, CurrencyEntity oldReferenceCurrency, CurrencyEntity newReferenceCurrency)
  {
    List<EditableCurrencyHistoryEntity> newHistory = new();
    IEnumerable<CurrencyHistoryEntity>? currencyHistory = null;
    // History of all other currencies, ascending by date, with currencies interleaved; the
    // reference list is walked forward once over this order.
    Utils.ExecuteInLock(LockType.READ, () => currencyHistory = IZaldeTiaApp.Instance.DataManager.GetCurrencyHistoryList(null, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC).Where(h => h.Currency != oldReferenceCurrency && h.Currency != newReferenceCurrency));

    if (currencyHistory == null || !currencyHistory.Any()) return newHistory; // nothing to do

    int allowedDaysDifference = DEFAULT_ALLOWED_DAYS_DIFFERENCE;

    // i is the index of futureReferenceHistory in referenceCurrencyHistory. Starting at -1 makes
    // the first lookup take element 0, or ask for a value at the first record's date when the list
    // is empty.
    int i = -1;
    EditableCurrencyHistoryEntity? pastReferenceHistory = null; // reference history record with date before past currencyHistory record
    EditableCurrencyHistoryEntity? futureReferenceHistory = GetNextCurrencyHistoryRecord(referenceCurrencyHistory, i, () => RequestHistoryValue(oldReferenceCurrency, newReferenceCurrency, currencyHistory.First().Date, ref allowedDaysDifference)); // reference history record with date after past currencyHistory record
    i++;
    foreach (CurrencyHistoryEntity historyRecord in currencyHistory)
    {
      // Advances until the future record is after the current date, or on it when it is the last
      // one; when the reference history runs out the user is asked for a value at that date, which
      // is appended.
      while (futureReferenceHistory.Date < historyRecord.Date || futureReferenceHistory.Date == historyRecord.Date && i + 1 < referenceCurrencyHistory.Count)
      {
        // shifting history records by one
        pastReferenceHistory = futureReferenceHistory;
        futureReferenceHistory = GetNextCurrencyHistoryRecord(referenceCurrencyHistory, i, () => RequestHistoryValue(oldReferenceCurrency, newReferenceCurrency, historyRecord.Date, ref allowedDaysDifference));
        i++;
      }
      // No reference record lies before this date, so a value at the record's date is requested
      // and inserted at the front; the increment keeps i pointing at the future record.
      if (pastReferenceHistory == null) // first in while loop
      {
        pastReferenceHistory = RequestHistoryValue(oldReferenceCurrency, newReferenceCurrency, historyRecord.Date, ref allowedDaysDifference);
        referenceCurrencyHistory.Insert(0, pastReferenceHistory);
        i++;
      }

      // Inserting at i puts the requested value before the old future record, so i now indexes the
      // new future record.
      if (IsNecessaryToAskUserForValue(pastReferenceHistory, futureReferenceHistory, historyRecord, allowedDaysDifference))
      {
        futureReferenceHistory = RequestHistoryValue(oldReferenceCurrency, newReferenceCurrency, historyRecord.Date, ref allowedDaysDifference);
        referenceCurrencyHistory.Insert(i, futureReferenceHistory);
      }

      var referenceValue = ApproximateCurrencyValue(pastReferenceHistory, futureReferenceHistory, historyRecord.Date);
      // The record's value is in the old reference; multiplying by the old reference's value in
      // the new one expresses it in the new reference.
      var value = RoundValue(historyRecord.Value * referenceValue);

      newHistory.Add(historyRecord.AsEditable().SetValue(value));
    }

    return newHistory;
  }


  private static void DisableCurrencyDownloadTasks(CurrencyEntity currency, DataChangedEventArgs dataChangedEventArgs)
  {
    Utils.ExecuteInLock(LockType.WRITE, () =>
    {
      IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
      dataManager.ExecuteInTransaction(() =>
      {
        var downloadTasks = dataManager.GetDownloaderTaskList(new DownloaderTaskEntity.Filters() { Enabled = true, EntityType = EntityType.CURRENCY, EntityId = currency.Id });
        foreach (var downloadTask in downloadTasks)
        {
          var editableEntity = downloadTask.AsEditable().SetEnabled(false);
          editableEntity.Save(dataManager);
          dataChangedEventArgs.AddChangedEntity(editableEntity.BaseEntity, DataChangeType.MODIFICATION);
        }
      });
    });
  }


  /// <summary>
  /// When the list is exhausted, the callback's result is appended, so the list grows with
  /// user-entered records and the caller's index stays valid.
  /// </summary>
  private static EditableCurrencyHistoryEntity GetNextCurrencyHistoryRecord(IList<EditableCurrencyHistoryEntity> referenceCurrencyHistory, int lastUsedIndex, Func<EditableCurrencyHistoryEntity> requestHistoryValue)
  {
    EditableCurrencyHistoryEntity result;
    if (lastUsedIndex + 1 >= referenceCurrencyHistory.Count)
    {
      result = requestHistoryValue();
      referenceCurrencyHistory.Add(result);
    }
    else
    {
      result = referenceCurrencyHistory[lastUsedIndex + 1];
    }

    return result;
  }


  private static EditableCurrencyHistoryEntity RequestHistoryValue(CurrencyEntity fromCurrency, CurrencyEntity referenceCurrency, DateTime dateTime, ref int allowedDaysDifference)
  {
    var dialog = new CurrencyValueRequestDialog(fromCurrency, referenceCurrency, dateTime, allowedDaysDifference);
    LoadingDialog.ShowDialogWhileLoading(dialog);
    // Any result other than OK aborts the whole change; the dialog's day gap is written back
    // through ref and used for later checks.
    if (dialog.DialogResult != DialogResult.OK)
      throw new OperationCanceledByUserException();

    allowedDaysDifference = dialog.AllowedDaysDifference;
    return CurrencyHistoryEntity.CreateNew().AsEditable().SetCurrency(fromCurrency).SetDate(dateTime).SetValue(dialog.EnteredValue).SetSourceType(HistorySource.MANUAL);
  }


  private static decimal ApproximateCurrencyValue(CurrencyHistoryEntity pastRecord, CurrencyHistoryEntity futureRecord, DateTime dateTime)
  {
    if (pastRecord is null) throw new ArgumentNullException(nameof(pastRecord));
    if (futureRecord is null) throw new ArgumentNullException(nameof(futureRecord));

    if (pastRecord.Date > dateTime || futureRecord.Date < dateTime)
      throw new ArgumentException($"Date values of arguments are not in order {nameof(pastRecord)} - {nameof(dateTime)} - {nameof(futureRecord)}.");

    // Linear interpolation, e.g. past 2.0 on day 0, future 3.0 on day 10, date on day 5: 2.0 + 5 ×
    // (1.0 / 10) = 2.5.
    decimal daysDiff = (decimal)(futureRecord.Date - pastRecord.Date).TotalDays;
    decimal daysPastRecordDiff = (decimal)(dateTime - pastRecord.Date).TotalDays;
    decimal priceDiff = futureRecord.Value - pastRecord.Value;
    return pastRecord.Value + daysPastRecordDiff * (priceDiff / daysDiff); // linear approximation
  }


  private static decimal RoundValue(decimal value)
  {
    // E.g. 1.2345678 becomes 1.23457, while 0.0004567891 is kept as is; Decimal.Round uses
    // banker's rounding at midpoints.
    if (value >= ROUNDING_THRESHOLD)
      value = Decimal.Round(value, ROUNDING_DECIMALS);

    return value;
  }


  private static bool IsNecessaryToAskUserForValue(CurrencyHistoryEntity pastReferenceHistory, CurrencyHistoryEntity futureReferenceHistory, CurrencyHistoryEntity historyRecord, int allowedDaysDifference)
  {
    // A prompt is needed only when the date matches neither neighbour and the neighbours are more
    // than the allowed days apart, e.g. with 1 allowed day, neighbours on 1 and 4 January and a
    // record on 2 January.
    return historyRecord.Date != futureReferenceHistory.Date &&
      historyRecord.Date != pastReferenceHistory.Date &&
      (futureReferenceHistory.Date - pastReferenceHistory.Date).TotalDays > allowedDaysDifference;
  }
}
