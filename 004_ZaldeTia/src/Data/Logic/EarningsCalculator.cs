/*
 * Computes unrealized earnings as current market value minus cost, for one position or for a whole
 * portfolio. The portfolio variants convert each instrument price into the portfolio currency with
 * Utils.ConvertToCurrency before subtracting cost already held in portfolio currency. The dated
 * variant rebuilds net holdings from the transactions it is given and prices them at the requested
 * date through InstrumentDatabaseHistoryValueProvider.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data.ValueProvider;

namespace ZaldeTia.Data.Logic
{
    public static class EarningsCalculator
    {
        /// <summary>
        /// Without transactions, position.Amount and position.Price are used as they are, so Price
        /// is taken as the position's total cost. With transactions, amount is summed and cost
        /// grows by amount times price, so sells lower the cost at their sale price.
        /// </summary>
        public static decimal CalculatePositionEarnings(
            PositionEntity position,
            decimal instrumentPrice,
            IEnumerable<TransactionEntity>? transactions = null)
        {
            decimal amount = default;
            decimal price = default;
            // An empty but non-null sequence gives zero amount and zero cost, so the result is
            // zero rather than the position's own figures.
            if (transactions == null)
            {
                amount = position.Amount;
                price = position.Price;
            }
            else
            {
                foreach (TransactionEntity transaction in transactions)
                {
                    amount += transaction.Amount;
                    price += transaction.Amount * transaction.Price;
                }
            }

            // Example: transactions of 10 at 5 and -4 at 6 give amount 6 and cost 50 - 24 = 26. At
            // instrumentPrice 7 the result is 42 - 26 = 16.
            return instrumentPrice * amount - price;
        }

        public static decimal CalculatePortfolioEarnings(
            IEnumerable<PositionEntity> positions,
            CurrencyEntity portfolioCurrency)
        {
            decimal totalEarnings = default;
            foreach (PositionEntity position in positions)
            {
                // Converts the instrument's stored Price without a date argument, multiplies it by
                // the held amount, and subtracts PricePortfolio, the cost already in portfolio
                // currency.
                totalEarnings += Utils.ConvertToCurrency(position.Instrument.Price, position.Instrument.Currency, portfolioCurrency)
                    * position.Amount - position.PricePortfolio;
            }

            return totalEarnings;
        }

        /// <summary>
        /// Every transaction passed in counts, because nothing here filters by date. Only the
        /// instrument price and the currency conversion use the date.
        /// </summary>
        public static decimal CalculatePortfolioEarnings(
            IEnumerable<PositionEntity> positions,
            CurrencyEntity portfolioCurrency,
            IEnumerable<TransactionEntity> transactions,
            DateTime date)
        {
            decimal totalEarnings = default;
            decimal portfolioCost = default;
            // Net amount per position, keyed by position Id, built from the transactions.
            Dictionary<long, decimal> positionNetAmount = new Dictionary<long, decimal>();

            foreach (TransactionEntity transaction in transactions)
            {
                positionNetAmount[transaction.Position.Id] = positionNetAmount.GetValueOrDefault(transaction.Position.Id, decimal.Zero) + transaction.Amount;
                // Each transaction's cost goes into the total, even when its position is not in
                // positions.
                portfolioCost += transaction.PricePortfolio * transaction.Amount;
            }

            // A position with no transactions gets a net amount of zero, so it adds nothing to the
            // value.
            foreach (PositionEntity position in positions)
            {
                // Reads the history provider directly, not a cached provider. The price is the
                // latest record at or before the date, or zero if there is none, and it is
                // converted at the same date.
                totalEarnings += Utils.ConvertToCurrency(
                    InstrumentDatabaseHistoryValueProvider.Instance.GetValueForDate(position.Instrument, date),
                    position.Instrument.Currency, portfolioCurrency, date)
                    * positionNetAmount.GetValueOrDefault(position.Id, decimal.Zero);
            }

            return totalEarnings - portfolioCost;
        }
    }
}
