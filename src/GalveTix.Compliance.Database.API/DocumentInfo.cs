namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A document with the change that a save makes to it.
    /// </summary>
    public class DocumentInfo : Document
    {
        public int AssetID { get; set; }

        public int ComplianceUserID { get; set; }

        public int ContractID { get; set; }

        public string DocumentDescription { get; set; }

        public string DocumentName { get; set; }

        public int DocumentTypeID { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string UserName { get; set; }
    }
}
