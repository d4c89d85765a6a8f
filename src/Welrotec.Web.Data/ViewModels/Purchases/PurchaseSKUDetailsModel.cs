/*
 * Holds a purchase's SKU details: status, SKU text, description, publisher, purchase type,
 * maintenance type, language, purchase program fields and licence type; PurchaseEditModel creates
 * it empty.
 */
namespace Welrotec.Web.Data.ViewModels.Purchases
{
    public class PurchaseSKUDetailsModel
    {
        public int RowID { get; set; }

        /// <summary>
        /// Defaults to NoSKU (0) until set.
        /// </summary>
        public SkuStatus SKUStatus { get; set; }

        public string SKU { get; set; }

        public string Description { get; set; }

        public string SKUPublisher { get; set; }

        /// <summary>
        /// Several values come as text plus an ID: SKUPublisher with SKUPublisherID,
        /// SKUPurchaseType with PurchaseTypeID, MaintainenceType with MaintainenceTypeId.
        /// </summary>
        public int SKUPublisherID { get; set; }

        public string SKUPurchaseType { get; set; }

        public int Quantity { get; set; }

        public string MaintainenceType { get; set; }

        public string Language { get; set; }

        public string SKUPurchaseProgram { get; set; }

        public string PurchaseProgramPool { get; set; }

        public string PurchaseLevel { get; set; }

        public int MsSelectPoolId { get; set; }

        public int PurchaseTypeID { get; set; }

        public int MaintainenceTypeId { get; set; }

        public string LicenseType { get; set; }
    }
}
