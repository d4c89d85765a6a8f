using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The core compliance logic, for the calls that the web logic does not hold itself.
    /// </summary>
    public interface IComplianceCore
    {
        /// <summary>
        /// The rights that the role holds.
        /// </summary>
        RightInfoCollection RightsGetAllByGroup(int groupID);

        /// <summary>
        /// Replaces the rights of the role with those given.
        /// </summary>
        void RightsSaveAllByGroup(int groupID, RightInfoCollection rights);

        /// <summary>
        /// The rights of the signed-in operator, through all its roles.
        /// </summary>
        RightInfoCollection RightsGetAllForCurrentOperator(bool includeDenied);

        /// <summary>
        /// The roles whose rights are limited to the group or to groups beneath it.
        /// </summary>
        GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(int groupID);

        /// <summary>
        /// Deletes the group (or role) with its memberships.
        /// </summary>
        void GroupDelete(int groupID);

        /// <summary>
        /// Accepts the proposed use-right and application changes to licences, and rejects the proposed licence
        /// type changes.
        /// </summary>
        void SoftwareLicenseUpdateProposalAcceptByManyIDs(int[] useRightProposalIDs, int[] titleProposalIDs, int[] typeChangeProposalIDs);

        /// <summary>
        /// The template application for the application, or null where it has none.
        /// </summary>
        TemplateApplication TemplateApplicationGetBySoftwareTitleID(int softwareTitleID);

        /// <summary>
        /// The licence templates of the template application whose use-right names hold the filter text; only the
        /// recommended ones where asked.
        /// </summary>
        GalveTix.Database.API.GenericDataSource<TemplateApplicationCollection> TemplateApplicationGetAll(string searchText);

        void SoftwareTitleSetActionOnManySoftwareTitleIDs(int[] softwareTitleIDs, int softwareTitleActionID);

        TemplateUsageRightList TemplateUsageRightGetAll(TemplateApplication templateApplication, string filter, bool recommendedOnly);

        /// <summary>
        /// The types of contracts.
        /// </summary>
        ContractTypeInfoCollection ContractTypeGetAll();

        /// <summary>
        /// The SKUs of the part number, with the properties of their definitions.
        /// </summary>
        GalveTix.Compliance.Logic.Core.API.InfosAndCollections.SoftwareSkuInfoCollection FindSKUs(string sku);
    }
}
