namespace Welrotec.Web.Data.ViewModels
{
    public enum DocumentOwnerObjectType
    {
        License,

        Asset,

        ComplianceUser,

        /// <summary>
        /// The same as <see cref="ComplianceUser"/>.
        /// </summary>
        User = ComplianceUser,

        Contract,

        PurchaseOrder,

        PurchaseOrderDetail,

        SoftwareLicense,
    }
}
