namespace ZaldeTia.Data
{
    internal static partial class SettingHelpers
    {
        /// <summary>
        /// Untyped handle for the registered helpers; GetSettingHelper casts it back to SettingHelper&lt;T&gt;.
        /// </summary>
        private interface ISettingHelper
        {
        }
    }
}
