// Replacement for DevExpress' ConstraintViolationException (not served by any registry here).
using System;

namespace DevExpress.Xpo.DB.Exceptions
{
    /// <summary>
    /// Thrown when a save breaks a constraint of the store (a duplicate key).
    /// </summary>
    public class ConstraintViolationException : Exception
    {
        /// <summary>
        /// Unlike DevExpress, this takes only a message, not SQL, parameters and an inner
        /// exception.
        /// </summary>
        public ConstraintViolationException(string message)
            : base(message)
        {
        }
    }
}
