using ZaldeTia.API.Entity;
using ZaldeTia.Data.ValueProvider;

namespace ZaldeTia.Data.Logic;

/// <summary>
/// Calculator for position and portfolio performance.
/// </summary>
public static class PerformanceCalculator
{

  private const double AllowedPerformanceDeviation = 0.001d; // allowed error for binary search
  private const int MaximumPerformanceIterations = 10_000;

  /// <summary>
  /// Calculates performance of specified position.
  /// </summary>
  /// <param name="position">Position, for which performance will be calculated.</param>
  /// <param name="instrumentPrice">Actual price of instrument on position.</param>
  /// <param name="transactions">History of transactions of position, in ascending order (from oldest one).</param>
  /// <param name="date">Date for which performance will be calculated (`null` for actual time).</param>
  /// <returns>Performance of specified position.</returns>
  public static decimal CalculatePositionPerformance(PositionEntity position, decimal instrumentPrice, IEnumerable<TransactionEntity> transactions, DateTime? date = null)
  {
    // complicated solution to avoid creating collection from IEnumerable parameter
    decimal amount = 0;
    // Without a date the stored position amount is used; for a past date the amount is rebuilt
    // from the given transactions, which must then end at that date.
    if (date == null)
    { // actual date
      amount = position.Amount;
      date = DateTime.Now;
    }
    else
    { // back in time
      // get amount manually
      foreach (var transaction in transactions)
        amount += transaction.Amount;
    }

    // A fully sold position has no value left, so the end date moves to its last transaction and
    // growth is measured only while it was held.
    if (amount == 0 && transactions.Any()) // transactions will be all of position
      date = transactions.Max(t => t.Date); // performance is already calculated, so we only need date of last transaction

    var target = amount * instrumentPrice;
    return CalculatePerformance((double)target, transactions, date.Value, new(), false);
  }


  /// <summary>
  /// Calculates performance of specified portfolio.
  /// </summary>
  /// <param name="positions">List of positions in portfolio.</param>
  /// <param name="transactions">History of all transactions of portfolio positions, in ascending order (from oldest one).</param>
  /// <param name="portfolioCurrency">Main currency of portfolio.</param>
  /// <param name="date">Date for which performance will be calculated (`null` for actual time).</param>
  /// <param name="instrumentValueProvider">Optional alternative provider for instrument values. Database value provider will be used if not provided.</param>
  /// <param name="currencyValueProvider">Optional alternative provider for currency values. Database values will be used if not provided.</param>
  /// <returns>Performance of specified portfolio.</returns>
  public static decimal CalculatePortfolioPerformance(IEnumerable<PositionEntity> positions, IEnumerable<TransactionEntity> transactions, CurrencyEntity portfolioCurrency, DateTime? date = null, IInstrumentValueProvider? instrumentValueProvider = null, ICurrencyValueProvider? currencyValueProvider = null)
  {
    date ??= DateTime.Now;
    instrumentValueProvider ??= InstrumentDatabaseHistoryValueProvider.Instance;

    decimal target = 0;
    var positionTotalTransactionAmount = new Dictionary<long, decimal>();
    var positionMaxDateTime = new Dictionary<long, DateTime>();

    // Net amount per position; zero means the position was fully sold within these transactions.
    foreach (var transaction in transactions)
      positionTotalTransactionAmount[transaction.Position.Id] = positionTotalTransactionAmount.GetValueOrDefault(transaction.Position.Id, 0) + transaction.Amount;

    foreach (var position in positions)
    {
      decimal totalTransactionAmount = positionTotalTransactionAmount.GetValueOrDefault(position.Id, 0);
      // Closed positions add nothing to target but record their last transaction date, which the
      // offset calculation uses as their end date.
      if (totalTransactionAmount == 0)
      {
        var positionTransactions = transactions.Where(p => p.Position.Id == position.Id);
        if (positionTransactions.Any())
          positionMaxDateTime[position.Id] = positionTransactions.Max(p => p.Date);
      }
      else
        target += Utils.ConvertToCurrency(instrumentValueProvider.GetValueForDate(position.Instrument, date.Value), position.Instrument.Currency, portfolioCurrency, date, currencyValueProvider) * totalTransactionAmount;
    }

    return CalculatePerformance((double)target, transactions, date.Value, positionMaxDateTime, true);
  }


  /// <summary>
  /// Solves for a daily growth factor g such that the sum of amount * price * g^(days from
  /// transaction to end) equals target, then annualises nothing but compounds g over the whole
  /// span; the result is percent growth over that span.
  /// </summary>
  private static decimal CalculatePerformance(double target, IEnumerable<TransactionEntity> transactions, DateTime date, Dictionary<long, DateTime> positionMaxDateTime, bool portfolio)
  {
    if (!transactions.Any())
      return 0;

    // A zero or negative target would let the search drive the multiplier to zero; a tiny positive
    // target keeps the tolerance check meaningful.
    if (target <= Double.Epsilon)
      target = 0.0001d;

    double multiplier = 1;
    int lastSign = 0;
    int iterations = 0;

    var oldestTransactionDate = transactions.Min(value => value.Date);
    var allPeriods = (date - oldestTransactionDate).TotalDays;
    // With no time between each transaction and its end date there is nothing to compound.
    if (transactions.All(t => positionMaxDateTime.GetValueOrDefault(t.Position.Id, date) <= t.Date))
      return 0;

    double offset = CalculatePerformanceOffset(multiplier, target, transactions, date, positionMaxDateTime, portfolio);
    // Starting step is one per-day unit of the span, capped at 1; for a 200-day span it starts at
    // 0.005.
    double searchStep = Math.Min(1d / allPeriods, 1d);

    // Tolerance is relative to target, so with target 10,000 the loop stops once the offset is
    // within 10.
    while (Math.Abs(offset) > target * AllowedPerformanceDeviation && iterations < MaximumPerformanceIterations)
    {
      // Positive offset means compounded cash flows fall short of target, so the factor must grow;
      // the step halves on each change of direction, as in a bisection.
      if (offset > 0)
      {
        multiplier += searchStep;
        if (lastSign == -1)
          searchStep /= 2;

        lastSign = 1;
      }
      else
      {
        multiplier -= searchStep;
        if (lastSign == 1)
          searchStep /= 2;

        lastSign = -1;
      }

      offset = CalculatePerformanceOffset(multiplier, target, transactions, date, positionMaxDateTime, portfolio);
      iterations++;
    }


    // Hitting the iteration cap reports the extreme decimal value in the direction the search was
    // heading instead of a partial result.
    if (iterations >= MaximumPerformanceIterations) // binary search did not find result with wanted precision
      return multiplier > 1 ? Decimal.MaxValue : Decimal.MinValue; // one of the values is too big, so we will return max display value

    // Raises the daily factor to the number of days; a factor of 1.0005 over 365 days gives about
    // 1.2002, returned as about 20.02 percent.
    multiplier = Math.Pow(multiplier, allPeriods);

    return (decimal)(multiplier - 1d) * 100; // return percents
  }


  private static double CalculatePerformanceOffset(double multiplier, double target, IEnumerable<TransactionEntity> transactions, DateTime targetDate, Dictionary<long, DateTime> positionMaxDateTime, bool portfolio)
  {
    double offset = 0d;
    foreach (var transactionRecord in transactions)
    {
      // Closed positions compound only up to their last transaction, so their cash flows do not
      // keep growing to the target date.
      var toDate = positionMaxDateTime.GetValueOrDefault(transactionRecord.Position.Id, targetDate);
      offset += (double)transactionRecord.Amount * (double)(portfolio ? transactionRecord.PricePortfolio : transactionRecord.Price) * Math.Pow(multiplier, (toDate - transactionRecord.Date).TotalDays);
    }
    return target - offset;
  }
}
