using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A document attached to an asset, contract, licence, purchase or user.
    /// </summary>
    public class Document : DatabaseObject
    {
        [Key(true)]
        public int DocumentID { get; set; }

        public int AssetID { get; set; }

        public int ComplianceUserID { get; set; }

        public int ContractID { get; set; }

        public string DocumentDescription { get; set; }

        public byte[] DocumentFile { get; set; }

        public string DocumentName { get; set; }

        public int DocumentSize { get; set; }

        public int DocumentTypeID { get; set; }

        public string FileType { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// When the document was attached, or last replaced.
        /// </summary>
        public DateTime AttachDate { get; set; }
    }
}
