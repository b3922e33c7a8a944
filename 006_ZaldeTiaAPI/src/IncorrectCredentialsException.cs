/*
 * Defines the application's error types: fixed default messages for bad credentials and foreign
 * key violations, caller-supplied messages for invalid input and for unavailable values or value
 * sources, the last able to wrap an inner exception.
 */
using System;

namespace ZaldeTia.API
{
    public class IncorrectCredentialsException : ApplicationException
    {
        public IncorrectCredentialsException() : base("Wrong username or password!") {
        }
    }
    public class InvalidInputException : ApplicationException {
        public InvalidInputException( string message ) : base( message ) {
        }
    }
    public class ForeignKeyViolationException : ApplicationException {
        public ForeignKeyViolationException() : base("Foreign key violated") {
        }
        public ForeignKeyViolationException( string message ) : base(message) {
        }
        public ForeignKeyViolationException(string message, Exception innerException) : base(message, innerException) {
        }
        /// <summary>
        /// Serialization constructor that rebuilds the exception from SerializationInfo.
        /// </summary>
        protected ForeignKeyViolationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
        }
    }
    public class ValueNotAvailableException : ApplicationException {
        /// <summary>
        /// The one-argument constructor keeps Continue true; only the two-argument one can set it
        /// to false.
        /// </summary>
        public bool Continue { get; } = true;
        public ValueNotAvailableException(string message) : base(message) {
        }
        public ValueNotAvailableException(string message, bool shouldContinue) : base(message) {
            Continue = shouldContinue;
        }
    }
    public class ValueSourceNotAvailableException : ApplicationException {
        public ValueSourceNotAvailableException(string message) : base(message) {
        }
        public ValueSourceNotAvailableException(string message, System.Exception ex) : base(message, ex) {
        }
    }
}
