using System;

namespace ZaldeTia.API {
    /// <summary>
    /// Represents selection of days. Each day is one bit indexed by its C# enumeration value (SUNDAY is bit 0, MONDAY bit 1, ..., SATURDAY bit 6).
    /// </summary>
    public struct DaysSelector {
        /// <summary>
        /// Selected days in binary format.
        /// </summary>
        public byte Selected { get; private set; }

        /// <summary>
        /// Initialize selector without selected days.
        /// </summary>
        public DaysSelector() {
            Selected = 0;
        }

        /// <summary>
        /// Initialize selector with specified days set as selected.
        /// </summary>
        /// <param name="selected">Selected days in binary format.</param>
        public DaysSelector( byte selected ) {
            Selected = 0;
            Selected = selected;
        }

        /// <summary>
        /// Set selection of day.
        /// </summary>
        /// <param name="day">Day to be set.</param>
        /// <param name="value">True if has to be selected, false if has to be unselected.</param>
        public void SetSelected( DayOfWeek day, bool value ) {
            // Shifting 1 by the enum value gives the day's bit, e.g. Wednesday (3) yields
            // 0b00001000; values above 7 would shift out of the byte.
            var flag = ( byte )( 1 << ( byte )day );
            if ( value )
                Selected |= flag;
            else
                Selected &= (byte)~flag;
        }

        /// <summary>
        /// Determine whether or not specfied day is selected.
        /// </summary>
        /// <param name="day">Day to be determined.</param>
        /// <returns>True if selected, false otherwise.</returns>
        public readonly bool IsSelected( DayOfWeek day ) {
            // Shifting the day's bit to position 0 and testing parity reads that single bit, e.g.
            // 0b00111110 >> 1 is 31, which is odd, so Monday is selected.
            return ( Selected >> ( byte )day ) % 2 == 1;
        }

        /// <summary>
        /// Special value that represents week days (MONDAY until FRIDAY) selected.
        /// </summary>
        public readonly static byte WEEK_DAYS = 0b00111110;
    }
}
