using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An import of a content library: the application recognition library (ARL), the product use rights library (PURL)
    /// or the SKU library; its version, when it ended and whether it succeeded.
    /// </summary>
    public class SoftwareRecognitionImport : DatabaseObject
    {
        [Key(true)]
        public int SoftwareRecognitionImportID { get; set; }

        /// <summary>
        /// The library imported: "ARL", "PURL" or "SKU".
        /// </summary>
        public string Library { get; set; }

        public int Version { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public bool IsSuccess { get; set; }
    }
}
