/*
 * Maps each known setting key to a pair of converters that parse the stored string into a typed
 * value and format a value back. The public extension methods find the converter by key through
 * GetSettingHelper, which also checks that the requested type T matches the converter exactly. An
 * unknown key throws NotImplementedException and a type mismatch throws ArgumentException. The
 * dictionary-based readers fall back to a caller-supplied default when the setting is absent or
 * null.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System.Globalization;

namespace ZaldeTia.Data
{
    internal static partial class SettingHelpers
    {
        /// <summary>
        /// Parses and formats with the same Utils.DownloaderTimespanFormat, so stored strings
        /// round-trip. Parsing is pinned to the invariant culture.
        /// </summary>
        private static readonly SettingHelper<TimeSpan> s_downloaderTimeSpan =
            new(s => TimeSpan.ParseExact(s, Utils.DownloaderTimespanFormat, CultureInfo.InvariantCulture),
                v => v.ToString(Utils.DownloaderTimespanFormat));

        /// <summary>
        /// An unparseable or empty string gives null. A null value or Entity.NEW_ENTITY_ID is
        /// stored as an empty string, so a NEW_ENTITY_ID written out reads back as null.
        /// </summary>
        private static readonly SettingHelper<EntityId?> s_optionalEntityId =
            new(s => long.TryParse(s, out long v) ? v : null,
                v => (v == null || v == Entity.NEW_ENTITY_ID) ? string.Empty : v.ToString()!);

        /// <summary>
        /// Chooses the converter from the setting's own Key, so T must be the exact type registered
        /// for that key.
        /// </summary>
        public static string GetString<T>(this SettingEntity settingEntity, T value)
        {
            SettingHelper<T> helper = GetSettingHelper<T>(settingEntity.Key);
            return helper.ValueToString(value);
        }

        /// <summary>
        /// If the entry exists, its raw Value is returned without being parsed. The converter is
        /// looked up only on the fallback path, so an unknown key with a present entry does not
        /// throw.
        /// </summary>
        public static string GetSettingAsStringOrDefault<T>(this IDictionary<string, SettingEntity> settings, string settingName, T value)
        {
            if (settings.TryGetValue(settingName, out SettingEntity settingEntity) && settingEntity != null)
            {
                return settingEntity.Value;
            }
            else
            {
                SettingHelper<T> helper = GetSettingHelper<T>(settingName);
                return helper.ValueToString(value);
            }
        }

        /// <summary>
        /// The converter is looked up before the presence check, so an unknown key or a wrong T
        /// throws even when the default would have been returned.
        /// </summary>
        public static T GetSettingAsValueOrDefault<T>(this IDictionary<string, SettingEntity> settings, string settingName, T value)
        {
            SettingHelper<T> helper = GetSettingHelper<T>(settingName);
            if (settings.TryGetValue(settingName, out SettingEntity settingEntity) && settingEntity != null)
            {
                return helper.StringToValue(settingEntity.Value);
            }
            else return value;
        }

        /// <summary>
        /// Unlike the optional variant, long.Parse throws on empty or non-numeric text.
        /// </summary>
        private static readonly SettingHelper<EntityId> s_entityId =
            new(s => long.Parse(s), v => v.ToString());

        /// <summary>
        /// The selection is stored as one byte. Text above 255 makes byte.Parse throw
        /// OverflowException.
        /// </summary>
        private static readonly SettingHelper<DaysSelector> s_daysSelector =
            new(s => new DaysSelector(byte.Parse(s)), v => v.Selected.ToString());

        /// <summary>
        /// The invariant culture's "t" pattern is HH:mm. ParseExact of a time-only string fills in
        /// the current date.
        /// </summary>
        private static readonly SettingHelper<DateTime> s_shortTime =
            new(s => DateTime.ParseExact(s, "t", CultureInfo.InvariantCulture),
                v => v.ToString("t", CultureInfo.InvariantCulture));

        /// <summary>
        /// The invariant culture's "d" pattern is MM/dd/yyyy.
        /// </summary>
        private static readonly SettingHelper<DateTime> s_shortDate =
            new(s => DateTime.ParseExact(s, "d", CultureInfo.InvariantCulture),
                v => v.ToString("d", CultureInfo.InvariantCulture));

        /// <summary>
        /// Declared after the helper fields it references. Static initializers run in textual
        /// order, so if this were moved above them it would store nulls.
        /// </summary>
        private static readonly Dictionary<string, ISettingHelper> s_helpers = new()
        {
            { SettingEntity.CURRENCY_REFERENCE_ID, s_entityId },
            { SettingEntity.CURRENCY_DEFAULT_OPEN, s_shortTime },
            { SettingEntity.CURRENCY_DEFAULT_CLOSE, s_shortTime },
            { SettingEntity.CURRENCY_DEFAULT_HOLIDAYS, s_optionalEntityId },
            { SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS, s_daysSelector },
            { SettingEntity.DOWNLOAD_BEGIN_DATE, s_shortDate },
            { SettingEntity.DOWNLOAD_TASK_DEFAULT_INTRADAY_INTERVAL, s_downloaderTimeSpan },
            { SettingEntity.DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL, s_downloaderTimeSpan }
        };

        public static T GetValue<T>(this SettingEntity settingEntity)
        {
            return GetValue<T>(settingEntity, settingEntity.Value);
        }

        /// <summary>
        /// Converts any string, not just the stored one, with the converter registered for this
        /// setting's key.
        /// </summary>
        public static T GetValue<T>(this SettingEntity settingEntity, string? stringValue)
        {
            SettingHelper<T> helper = GetSettingHelper<T>(settingEntity.Key);
            return helper.StringToValue(stringValue);
        }

        /// <summary>
        /// The type test is exact, so EntityId and EntityId? differ. For example, asking for
        /// EntityId on the holidays setting throws ArgumentException.
        /// </summary>
        private static SettingHelper<T> GetSettingHelper<T>(string settingKey)
        {
            if (!s_helpers.TryGetValue(settingKey, out ISettingHelper? helper))
            {
                throw new NotImplementedException("Unknown setting");
            }
            else if (helper is not SettingHelper<T> convertor)
            {
                throw new ArgumentException($"Type {typeof(T).Name} is not supported for this setting", nameof(settingKey));
            }
            else return convertor;
        }

        private class SettingHelper<T> : ISettingHelper
        {
            private readonly Func<string, T> convertToValue;
            private readonly Func<T, string> convertToString;

            internal SettingHelper(Func<string, T> convertToValue, Func<T, string> convertToString)
            {
                this.convertToValue = convertToValue;
                this.convertToString = convertToString;
            }

            public string ValueToString(T value) => convertToString(value);

            public T StringToValue(string value) => convertToValue(value);
        }
    }
}
