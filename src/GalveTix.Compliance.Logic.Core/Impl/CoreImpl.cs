/*
 * Serves the compliance core's operations over one database layer. Rights and roles come from
 * named stored procedures, while templates, applications, usage rights and SKUs are read through
 * Xpo LINQ queries. Accepting proposals and setting application statuses both run through
 * InTransaction, which joins a transaction the caller already has open or else opens and commits
 * one of its own. Every method reaches storage only through the layer given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.API.Properties;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl.Licensing;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The core compliance logic over a tenant's database layer.
    /// </summary>
    public class CoreImpl : IComplianceCore
    {
        public CoreImpl(IComplianceDatabaseLayer databaseLayer)
        {
            DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// Set only in the constructor; each member reaches storage through it.
        /// </summary>
        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }

        public RightInfoCollection RightsGetAllByGroup(int groupID)
        {
            var rights = new RightInfoCollection();
            // The procedure decides which rights belong to the group; the collection only gathers
            // its rows in the order they come back.
            rights.AddRange(DatabaseLayer.Session.GetObjectsFromSproc<RightInfo>("dbo.RightsGetAllByGroup", groupID));
            return rights;
        }

        public void RightsSaveAllByGroup(int groupID, RightInfoCollection rights)
        {
            // The whole collection goes to the procedure in one call, so what is kept or replaced
            // is decided there.
            DatabaseLayer.Session.ExecuteProcedure("dbo.RightsSaveAllByGroup", groupID, rights);
        }

        public RightInfoCollection RightsGetAllForCurrentOperator(bool includeDenied)
        {
            var rights = new RightInfoCollection();
            // Leaving out denied rights is done by the procedure on the flag; nothing is filtered
            // here.
            rights.AddRange(DatabaseLayer.Session.GetObjectsFromSproc<RightInfo>("dbo.RightsGetAllForCurrentOperator", includeDenied));
            return rights;
        }

        public GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(int groupID)
        {
            var roles = new GroupExtendedCollection();
            roles.AddRange(DatabaseLayer.Session.GetObjectsFromSproc<GroupExtended>("dbo.GroupGetAllRolesInEnterpriseScopeFilterByGroupID", groupID));
            return roles;
        }

        public void GroupDelete(int groupID)
        {
            DatabaseLayer.Session.ExecuteProcedure("dbo.GroupDelete", groupID);
        }

        /// <summary>
        /// Null ID arrays become empty ones, so the engine always gets three arrays, and a throw
        /// from it skips the commit of a transaction opened here.
        /// </summary>
        public void SoftwareLicenseUpdateProposalAcceptByManyIDs(int[] useRightProposalIDs, int[] titleProposalIDs, int[] typeChangeProposalIDs)
        {
            // The accepted proposals are written into their licences.
            InTransaction(() => new LicenseUpdateEngine(DatabaseLayer).Accept(useRightProposalIDs ?? new int[0], titleProposalIDs ?? new int[0], typeChangeProposalIDs ?? new int[0]));
        }

        /// <summary>
        /// Makes the changes one transaction: the caller's where it has begun one, else one of its own that is committed.
        /// </summary>
        private void InTransaction(Action changes)
        {
            XpoSession session = DatabaseLayer.Session;
            // Only a transaction opened here is committed here, so a transaction the caller holds
            // stays under the caller's control.
            bool ownTransaction = !session.InTransaction;
            // A using statement over null is legal and disposes nothing, so no scope is opened
            // when the caller's transaction is joined.
            using (ownTransaction ? session.DoTransaction() : null)
            {
                changes();
                // If changes throws, this is never reached and the transaction opened here is
                // disposed without a commit.
                if (ownTransaction)
                {
                    session.ExplicitCommitTransaction();
                }
            }
        }

        public TemplateApplication TemplateApplicationGetBySoftwareTitleID(int softwareTitleID)
        {
            // When several templates share the title, the lowest TemplateApplicationID wins; no
            // match gives null.
            return DatabaseLayer.Session.Query<TemplateApplication>()
                .Where(t => t.SoftwareTitleID == softwareTitleID)
                .OrderBy(t => t.TemplateApplicationID)
                .FirstOrDefault();
        }

        /// <summary>
        /// The templates of the application library whose names, publisher, product, version or edition hold the text.
        /// </summary>
        public GenericDataSource<TemplateApplicationCollection> TemplateApplicationGetAll(string searchText)
        {
            // Null and blank text both trim to empty, which found treats as matching every
            // template; for example, '  office ' becomes 'office' and matches a FullName of
            // 'Office Suite' in any case.
            string text = (searchText ?? string.Empty).Trim();
            Func<string, bool> found = value => text.Length == 0 || (value ?? string.Empty).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
            var templates = new TemplateApplicationCollection();
            // All templates are loaded by ToList before filtering, so the match runs in memory
            // under the current culture, and null fields count as empty text.
            templates.AddRange(DatabaseLayer.Session.Query<TemplateApplication>().ToList()
                .Where(t => found(t.FullName) || found(t.Publisher) || found(t.Product) || found(t.Version) || found(t.Edition))
                .OrderBy(t => t.FullName));
            return new GenericDataSource<TemplateApplicationCollection>(templates);
        }

        /// <summary>
        /// Gives the applications the status, and the operator manage state that goes with it.
        /// </summary>
        public void SoftwareTitleSetActionOnManySoftwareTitleIDs(int[] softwareTitleIDs, int softwareTitleActionID)
        {
            InTransaction(() =>
            {
                // Only titles whose IDs are in the array are changed; IDs with no title are simply
                // not matched.
                foreach (SoftwareTitle title in DatabaseLayer.Session.Query<SoftwareTitle>().Where(t => softwareTitleIDs.Contains(t.SoftwareTitleID)).ToList())
                {
                    title.SoftwareTitleActionID = softwareTitleActionID;
                    // Both fields get the same number, so the manage state follows the action one
                    // for one.
                    title.OperatorManageStateID = softwareTitleActionID;
                }
            });
        }

        public TemplateUsageRightList TemplateUsageRightGetAll(TemplateApplication templateApplication, string filter, bool recommendedOnly)
        {
            var result = new TemplateUsageRightList();
            // No template gives an empty list rather than an error.
            if (templateApplication == null)
            {
                return result;
            }
            XpoSession session = DatabaseLayer.Session;
            // Program names are indexed by ID once, so filling in each usage right needs no query
            // of its own.
            Dictionary<int, string> programs = session.Query<PurchaseProgram>().ToDictionary(p => p.PurchaseProgramID, p => p.Name);
            // An empty filter and recommendedOnly false each drop their condition; the filter
            // match ignores case and treats a null ProductUsageRights as empty, and ties in
            // ProductUsageRights fall back to the ID for a stable order.
            IEnumerable<TemplateUsageRight> templates = session.Query<TemplateUsageRight>()
                .Where(t => t.TemplateApplicationID == templateApplication.TemplateApplicationID
                    && (!recommendedOnly || t.Recommended)
                    && (String.IsNullOrEmpty(filter) || (t.ProductUsageRights ?? String.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
                .OrderBy(t => t.ProductUsageRights)
                .ThenBy(t => t.TemplateUsageRightID);
            foreach (TemplateUsageRight template in templates)
            {
                // A name already on the usage right is kept; the program's name is filled in only
                // when it is empty and its ID is in the dictionary.
                if (String.IsNullOrEmpty(template.PurchaseProgram) && template.PurchaseProgramIDNullable != null && programs.ContainsKey(template.PurchaseProgramIDNullable.Value))
                {
                    template.PurchaseProgram = programs[template.PurchaseProgramIDNullable.Value];
                }
                result.Items.Add(template);
            }
            return result;
        }

        public ContractTypeInfoCollection ContractTypeGetAll()
        {
            return DatabaseLayer.ContractTypeInfo.GetAll();
        }

        public GalveTix.Compliance.Logic.Core.API.InfosAndCollections.SoftwareSkuInfoCollection FindSKUs(string sku)
        {
            var found = new GalveTix.Compliance.Logic.Core.API.InfosAndCollections.SoftwareSkuInfoCollection();
            // The SKU must match exactly after trimming; a null SKU becomes empty text.
            string partNo = (sku ?? String.Empty).Trim();
            XpoSession session = DatabaseLayer.GetXpoSession();
            foreach (SoftwareSku row in session.Query<SoftwareSku>().Where(s => s.SKU == partNo).ToList())
            {
                // The detail comes from the row's XML definition; its LicenseType is kept both as
                // the info's own field and as one of the pairs.
                var detail = GalveTix.Compliance.Common.XmlDefinitionHelper.PrimaryDefinitionToDetail<GalveTix.Compliance.Logic.Core.API.InfosAndCollections.SoftwareSkuDetail>(row.SKUDefinition);
                var info = new GalveTix.Compliance.Logic.Core.API.InfosAndCollections.SoftwareSkuInfo
                {
                    SoftwareSkuID = row.SoftwareSkuID,
                    SoftwareSkuTypeID = row.SoftwareSkuTypeID,
                    MaintenanceTypeID = row.MaintenanceTypeID,
                    LicenseTypeI18N = detail.LicenseType
                };
                // Pairs keep this fixed order and are labelled by resource names; a null detail
                // value drops its pair, while empty text is kept.
                foreach (var pair in new[]
                {
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_SKU, row.SKU),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_Description, detail.Description),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_Manufacturer, detail.Manufacturer),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_LicenseType, detail.LicenseType),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_LicenseCount, detail.LicenseCount),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_MaintenanceType, detail.MaintenanceType),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_LanguageCode, detail.LanguageCode),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_LicenseGroup, detail.LicenseGroup),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_Pool, detail.Pool),
                    new KeyValuePair<string, string>(PartialsResource.SoftwareSkuDetail_PurchaseLevel, detail.PurchaseLevel)
                }.Where(p => p.Value != null))
                {
                    info.PropertyValuePair.Add(new GalveTix.Compliance.Logic.Core.API.InfosAndCollections.SoftwareSkuPropertyValue { Property = pair.Key, Value = pair.Value });
                }
                found.Add(info);
            }
            return found;
        }
    }
}
