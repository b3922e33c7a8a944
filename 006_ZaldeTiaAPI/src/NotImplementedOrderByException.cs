/*
 * Signals an unsupported sort order, naming the enum member and its enum type in the message.
 */
using System;

namespace ZaldeTia.API {
    public class NotImplementedOrderByException : NotImplementedException {
        public NotImplementedOrderByException() {
        }

        public NotImplementedOrderByException( Type enumType, object enumValue ) : base( CreateExceptionMessage( enumType, enumValue ) ) {
        }

        static string CreateExceptionMessage( Type enumType, object enumValue ) {
            // Example: CurrencyEntity.OrderBy.SHORT_NAME gives "Order SHORT_NAME from enumeration
            // OrderBy is not implemented."
            return $"Order {Enum.GetName( enumType, enumValue )} from enumeration {enumType.Name} is not implemented.";
        }
    }
}
