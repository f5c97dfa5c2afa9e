/*
 * An exception carrying a message, optionally wrapping the exception that caused it.
 */
using System;

namespace TaldaDor.SecureOutlook.Exceptions
{
    public class SubmissionEmailException : Exception
    {
        /// <summary>
        /// The cause stays readable through InnerException.
        /// </summary>
        public SubmissionEmailException(String message, Exception innerException)
            : base(message, innerException) { }

        public SubmissionEmailException(String message)
            : base(message) { }
    }
}
