namespace Welrotec.Web.Data.ViewModels
{
    public enum DocumentOwnerObjectType
    {
        License,

        Asset,

        ComplianceUser,

        Contract,

        PurchaseOrder,

        PurchaseOrderDetail,

        SoftwareLicense,
    }
}
