/*
 * Names the kinds of property adapter; each adapter passes one kind to the PropertyAdapter base
 * constructor.
 */
namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The kinds of property adapters.
    /// </summary>
    public static class PropertyAdapterEnum
    {
        /// <summary>
        /// The values have no explicit numbers, so they count from 0 in order. MLManager is 0,
        /// License is 8 and PurchaseOrderDetail is 24. Inserting or reordering members renumbers
        /// every later one.
        /// </summary>
        public enum AdapterTypes
        {
            MLManager,
            Host,
            Publisher,
            User,
            PolicyBreak,
            PolicyRule,
            UploadType,
            MLOwner,
            License,
            LicenseRelatedApplications,
            LicenseRelatedDocuments,
            LicenseRelatedGroupAllocations,
            Application,
            ApplicationRelatedLicenses,
            UserRelatedDocuments,
            Contract,
            ContractRelatedAssets,
            ContractRelatedDocuments,
            ContractRelatedSoftwareLicenses,
            ContractRelatedTermsAndConditions,
            ContractRelatedUserResponsibility,
            TermAndCondition,
            Asset,
            AssetRelatedDocuments,
            PurchaseOrderDetail
        }
    }
}
