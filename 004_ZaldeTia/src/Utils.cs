using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.ValueProvider;
using ZaldeTia.UI;
using System.Globalization;
using System.Text;
using System.Threading;

namespace ZaldeTia
{
    /// <summary>
    /// Shared helpers: the data lock, grid loading, number, currency and time conversions, the
    /// working-days list, the built-in setting defaults and the remembered credentials.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// Days, hours and minutes as the interval masks "90\, 00:00" show them, e.g. "01, 00:15".
        /// </summary>
        public const string DownloaderTimespanFormat = @"dd\,\ hh\:mm";

        /// <summary>
        /// Built-in defaults, used where the matching setting is not stored.
        /// </summary>
        public static DaysSelector DefaultCurrencyWorkingDays => new(DaysSelector.WEEK_DAYS);
        public static DateTime DefaultCurrencyOpenTime => new(2021, 1, 1, 8, 0, 0);
        public static DateTime DefaultCurrencyCloseTime => new(2021, 1, 1, 16, 0, 0);
        public static DateTime DefaultDownloadBeginDate => DateTime.Today.AddMonths(-1);
        /// <summary>
        /// Date of the reference currency's seed rate of 1, before any other record.
        /// </summary>
        public static DateTime DefaultReferenceCurrencyDate => new(1900, 1, 1);
        public static TimeSpan DefaultTaskIntradayInterval => TimeSpan.FromMinutes(15);
        public static TimeSpan DefaultTaskDailyInterval => TimeSpan.FromDays(1);

        /// <summary>
        /// The week in the current culture's order, starting at its first day; the order of the
        /// working-days check lists.
        /// </summary>
        public static IEnumerable<DayOfWeek> DaysOfWeek =>
            Enumerable.Range(0, 7).Select(i => (DayOfWeek)(((int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + i) % 7));

        /// <summary>
        /// Runs the action under IZaldeTiaApp.Lock. A call nested in one that already holds the
        /// write lock, or a read nested in a read, runs under the lock already held.
        /// </summary>
        public static void ExecuteInLock(LockType lockType, Action action)
        {
            ReaderWriterLockSlim rwLock = IZaldeTiaApp.Lock;
            if (rwLock.IsWriteLockHeld || (lockType == LockType.READ && rwLock.IsReadLockHeld))
            {
                action();
                return;
            }

            if (lockType == LockType.WRITE) rwLock.EnterWriteLock();
            else rwLock.EnterReadLock();
            try
            {
                action();
            }
            finally
            {
                if (lockType == LockType.WRITE) rwLock.ExitWriteLock();
                else rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Loads the filler; a failure is logged and shown, and gives false.
        /// </summary>
        public static async Task<bool> LoadDataGridFiller(IDataGridFiller filler)
        {
            try
            {
                await filler.LoadAsync();
                return true;
            }
            catch (Exception e)
            {
                IZaldeTiaApp.Instance.Logger.Error("Loading of data failed", e);
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + e.Message);
                return false;
            }
        }

        public static string DecimalToEarningsString(decimal? value) => value?.ToString("N2") ?? "-";

        public static string DecimalToPerformanceString(decimal? value) => value?.ToString("N2") ?? "-";

        /// <summary>
        /// Rates are values in the reference currency. With a date both rates are taken at that date
        /// from the provider (the database when none is given); without one the currencies' current
        /// values are used.
        /// </summary>
        public static decimal ConvertToCurrency(decimal price, CurrencyEntity fromCurrency, CurrencyEntity toCurrency,
            DateTime? fromCurrencyDate = null, ICurrencyValueProvider? currencyValueProvider = null)
        {
            if (fromCurrency.Id == toCurrency.Id)
            {
                return price;
            }
            if (fromCurrencyDate == null)
            {
                return price * fromCurrency.Value / toCurrency.Value;
            }

            ICurrencyValueProvider provider = currencyValueProvider ?? CurrencyDatabaseValueProvider.Instance;
            return price * provider.GetValueForDate(fromCurrency, fromCurrencyDate.Value)
                / provider.GetValueForDate(toCurrency, fromCurrencyDate.Value);
        }

        /// <summary>
        /// Reads a time given in the time zone as local time.
        /// </summary>
        public static DateTime ConvertToLocalTimeZone(DateTime dateTime, TimeZoneInfo timeZone) =>
            TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), timeZone, TimeZoneInfo.Local);

        /// <summary>
        /// Shows a local time in the time zone.
        /// </summary>
        public static DateTime ConvertFromLocalTimeZone(DateTime dateTime, TimeZoneInfo timeZone) =>
            TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), TimeZoneInfo.Local, timeZone);

        /// <summary>
        /// isChecked tells whether row i of a list in DaysOfWeek order is checked.
        /// </summary>
        public static DaysSelector CheckedListToDaysSelector(Func<int, bool> isChecked)
        {
            DaysSelector selector = new();
            int row = 0;
            foreach (DayOfWeek day in DaysOfWeek)
            {
                selector.SetSelected(day, isChecked(row++));
            }
            return selector;
        }

        public static bool DaysSelectorSelectedEquals(DaysSelector selector, Func<int, bool> isChecked) =>
            CheckedListToDaysSelector(isChecked).Selected == selector.Selected;

        /// <summary>
        /// Keeps user and password together, reversibly, for config.json.
        /// </summary>
        public static string EncodeCredentials(string user, string pwd) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(user + "\n" + pwd));

        /// <summary>
        /// Null or empty (nothing saved yet) gives two empty strings.
        /// </summary>
        public static (string username, string password) DecodeCredentials(string? credentials)
        {
            if (string.IsNullOrEmpty(credentials))
            {
                return ("", "");
            }

            string text = Encoding.UTF8.GetString(Convert.FromBase64String(credentials));
            int separator = text.IndexOf('\n');
            return separator < 0 ? (text, "") : (text.Substring(0, separator), text.Substring(separator + 1));
        }
    }
}
