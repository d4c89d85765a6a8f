using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// One run of the inventory importer.
    /// </summary>
    public class ImporterRun : DatabaseObject
    {
        [Key(true)]
        public int ImporterRunID { get; set; }

        /// <summary>
        /// When the run applied the imported inventory sources; null while it has not.
        /// </summary>
        public DateTime? ImportSourcesAppliedDateNullable { get; set; }
    }
}
