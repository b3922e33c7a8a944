/*
 * Signals an operation the user canceled; it carries no message or data of its own.
 */
using System;

namespace ZaldeTia
{
    internal class OperationCanceledByUserException : ApplicationException
    {
        public OperationCanceledByUserException() { }
    }
}
