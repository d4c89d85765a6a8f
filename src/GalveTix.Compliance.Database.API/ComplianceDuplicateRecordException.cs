using System;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Thrown where a row would repeat the unique values of a row that the database holds.
    /// </summary>
    [Serializable]
    public class ComplianceDuplicateRecordException : Exception
    {
        public ComplianceDuplicateRecordException()
            : base("A record with the same values already exists.")
        {
        }
    }
}
