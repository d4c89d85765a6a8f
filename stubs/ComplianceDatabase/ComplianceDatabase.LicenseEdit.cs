// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of editing a licence.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// The product ID that stands for a licence's product that names no product.
        /// </summary>
        private const int NoProductID = -1000000001;

        private static void RegisterLicenseEdit()
        {
            XpoSession.RegisterTableFunction("dbo.SoftwareLicenseProductListModelWithChanges", (session, args) =>
                LicenseProducts(session, (int?)args[0], (ListChanges<int, SoftwareLicenseProductChangesModel>)args[1])
                    .Select(p => new SoftwareLicenseProductListModel { SoftwareTitleProductID = p.SoftwareTitleProductID }));
            XpoSession.RegisterTableFunction("dbo.SoftwareLicenseProductEditModelByID", (session, args) =>
                LicenseProducts(session, (int?)args[0], (ListChanges<int, SoftwareLicenseProductChangesModel>)args[2])
                    .Where(p => p.SoftwareTitleProductID == (int)args[1]).Take(1));
            XpoSession.RegisterTableFunction("dbo.ContractUseRightsGetByLicenseID", (session, args) => ContractUseRights(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterView(session => HistoryRows<LicenseHistoryListModel>(session, h => h.ObjectType == "SoftwareLicense", (row, h) => row.SoftwareLicenseID = h.ObjectID));
            XpoSession.RegisterView(PartialRenewalPurchases);
            XpoSession.RegisterDelete<SoftwareLicense>((session, license) =>
                session.Query<EntitlementTransaction>().Where(t => t.SoftwareLicenseID == license.SoftwareLicenseID).ToList().ForEach(t => session.Delete(t)));
            XpoSession.RegisterProcedure("dbo.UpdateLicenseWithInheritanceRulesBySoftwareLicenseID", (session, args) =>
            {
                UpdateLicenseInheritance(session, Convert.ToInt32(args[0]));
                return null;
            });
        }

        /// <summary>
        /// The purchase order lines whose entitlements each licence holds, as the partial renewal reads them: a
        /// line licenses its quantity unless it is maintenance only, and maintains it where it is maintenance or a
        /// service agreement.
        /// </summary>
        private static IEnumerable<LicensePartialRenewalPurchaseListModel> PartialRenewalPurchases(XpoSession session)
        {
            Dictionary<int, PurchaseOrderDetail> details = session.Query<PurchaseOrderDetail>().ToDictionary(d => d.PurchaseOrderDetailID);
            Dictionary<int, PurchaseOrder> orders = session.Query<PurchaseOrder>().ToDictionary(o => o.PurchaseOrderID);
            return session.Query<EntitlementTransaction>().Where(t => details.ContainsKey(t.PurchaseOrderDetailID)).ToList().Select(t =>
            {
                PurchaseOrderDetail detail = details[t.PurchaseOrderDetailID];
                PurchaseOrder order;
                orders.TryGetValue(detail.PurchaseOrderID, out order);
                bool maintenanceOnly = detail.PurchaseOrderDetailTypeID == (int)KBSoftwarePurchaseOrderType.MaintenanceOnly;
                return new LicensePartialRenewalPurchaseListModel
                {
                    SoftwareLicenseID = t.SoftwareLicenseID,
                    PurchaseOrderDetailID = detail.PurchaseOrderDetailID,
                    PurchaseOrderDetailTypeID = detail.PurchaseOrderDetailTypeID,
                    PurchaseOrderDate = (order == null || order.PurchaseOrderDate == DateTime.MinValue ? (DateTime?)null : order.PurchaseOrderDate) ?? detail.EffectiveDateNullable ?? DateTime.MinValue,
                    EffectiveDate = detail.EffectiveDateNullable,
                    ExpiryDate = detail.ExpiryDateNullable,
                    IsMaintenanceOnly = maintenanceOnly,
                    Licensed = maintenanceOnly ? 0 : t.Quantity,
                    Maintained = detail.MaintenanceOrServiceAgreement ? t.Quantity : 0
                };
            }).ToList();
        }

        /// <summary>
        /// The names of the contracts from which the licence inherits each use right, with the end
        /// of the contract it inherits its upgrade rights from; no row where it inherits nothing.
        /// </summary>
        private static IEnumerable<LicenseContractProductUseRights> ContractUseRights(XpoSession session, int licenseID)
        {
            SoftwareLicense license = session.GetObjectByKey<SoftwareLicense>(licenseID);
            if (license == null || !InheritedContractIDs(license).Any(id => id.HasValue))
            {
                return Enumerable.Empty<LicenseContractProductUseRights>();
            }
            Func<bool, int?, string> name = (inherits, contractID) =>
            {
                Contract contract = inherits && contractID.HasValue ? session.GetObjectByKey<Contract>(contractID.Value) : null;
                return contract == null ? null : contract.ContractName;
            };
            return new[]
            {
                new LicenseContractProductUseRights
                {
                    SecondUseContractName = name(license.InheritRightsOfSecondUseFromContract, license.InheritRightsOfSecondUseFromContractID),
                    MultiUseContractName = name(license.InheritRightsOfMultipleUseFromContract, license.InheritRightsOfMultipleUseFromContractID),
                    VirtualContractName = name(license.InheritLicensingOnVMHostsFromContract, license.InheritLicensingOnVMHostsFromContractID),
                    ConsumptionContractName = name(license.InheritLicenseConsumptionFromContract, license.InheritLicenseConsumptionFromContractID),
                    MobilityContractName = name(license.InheritLicenseMobilityFromContract, license.InheritLicenseMobilityFromContractID),
                    ProcessorContractName = name(license.InheritProcessorLimitsFromContract, license.InheritProcessorLimitsFromContractID)
                }
            };
        }

        private static IEnumerable<int?> InheritedContractIDs(SoftwareLicense license)
        {
            return new[]
            {
                license.InheritRightsOfSecondUseFromContract ? license.InheritRightsOfSecondUseFromContractID : null,
                license.InheritRightsOfMultipleUseFromContract ? license.InheritRightsOfMultipleUseFromContractID : null,
                license.InheritLicensingOnVMHostsFromContract ? license.InheritLicensingOnVMHostsFromContractID : null,
                license.InheritLicenseConsumptionFromContract ? license.InheritLicenseConsumptionFromContractID : null,
                license.InheritLicenseMobilityFromContract ? license.InheritLicenseMobilityFromContractID : null,
                license.InheritProcessorLimitsFromContract ? license.InheritProcessorLimitsFromContractID : null
            };
        }

        /// <summary>
        /// dbo.UpdateLicenseWithInheritanceRulesBySoftwareLicenseID: a licence stops inheriting a use
        /// right from a contract that no longer exists.
        /// </summary>
        private static void UpdateLicenseInheritance(XpoSession session, int licenseID)
        {
            SoftwareLicense license = session.GetObjectByKey<SoftwareLicense>(licenseID);
            if (license == null)
            {
                return;
            }
            Func<int?, bool> exists = id => id.HasValue && session.GetObjectByKey<Contract>(id.Value) != null;
            license.InheritRightsOfSecondUseFromContract &= exists(license.InheritRightsOfSecondUseFromContractID);
            license.InheritRightsOfMultipleUseFromContract &= exists(license.InheritRightsOfMultipleUseFromContractID);
            license.InheritLicensingOnVMHostsFromContract &= exists(license.InheritLicensingOnVMHostsFromContractID);
            license.InheritLicenseConsumptionFromContract &= exists(license.InheritLicenseConsumptionFromContractID);
            license.InheritLicenseMobilityFromContract &= exists(license.InheritLicenseMobilityFromContractID);
            license.InheritProcessorLimitsFromContract &= exists(license.InheritProcessorLimitsFromContractID);
            session.Save(license);
        }

        /// <summary>
        /// The products of the licence with the unsaved changes applied: an updated product takes the
        /// changed use rights, an added one is among them. A product's current application is the licence's
        /// application of that product that it covers by name.
        /// </summary>
        private static IEnumerable<SoftwareLicenseProductEditModel> LicenseProducts(XpoSession session, int? licenseID, ListChanges<int, SoftwareLicenseProductChangesModel> changes)
        {
            changes = changes ?? new ListChanges<int, SoftwareLicenseProductChangesModel>();
            var products = session.Query<SoftwareLicenseProduct>().Where(p => licenseID.HasValue && p.SoftwareLicenseID == licenseID.Value).ToList()
                .Select(p => new SoftwareLicenseProductEditModel
                {
                    SoftwareTitleProductID = p.IsSoftwareTitleProductIDNull ? NoProductID : p.SoftwareTitleProductID,
                    UpgradeEnabled = p.UpgradeEnabled ? 1 : 0,
                    DowngradeEnabled = p.DowngradeEnabled ? 1 : 0,
                    UpgradeToVersionID = p.UpgradeToVersionIDNullable ?? NoProductID,
                    DowngradeToVersionID = p.DowngradeToVersionIDNullable ?? NoProductID,
                    DowngradeToEditionID = p.DowngradeToEditionIDNullable ?? NoProductID - 1,
                    UpgradeUntilDate = p.UpgradeUntilDateNullable,
                    InheritUpgradeFromContract = p.InheritUpgradeFromContract,
                    InheritDowngradeFromContract = p.InheritDowngradeFromContract
                }).ToList();
            foreach (SoftwareLicenseProductChangesModel change in changes.Added.Concat(changes.Updated))
            {
                SoftwareLicenseProductEditModel product = products.FirstOrDefault(p => p.SoftwareTitleProductID == change.SoftwareTitleProductID);
                if (product == null)
                {
                    product = new SoftwareLicenseProductEditModel { SoftwareTitleProductID = change.SoftwareTitleProductID };
                    products.Add(product);
                }
                product.UpgradeEnabled = change.UpgradeEnabled;
                product.DowngradeEnabled = change.DowngradeEnabled;
                product.UpgradeToVersionID = change.UpgradeToVersionID;
                product.DowngradeToVersionID = change.DowngradeToVersionID;
                product.DowngradeToEditionID = change.DowngradeToEditionID;
                product.UpgradeUntilDate = change.UpgradeUntilDate;
                product.InheritUpgradeFromContract = change.InheritUpgradeFromContract;
                product.InheritDowngradeFromContract = change.InheritDowngradeFromContract;
            }
            var titleIDs = new HashSet<int>(session.Query<SoftwareTitleLicense>()
                .Where(l => licenseID.HasValue && l.SoftwareLicenseID == licenseID.Value && !l.AddedByUpDownGradeRights).Select(l => l.SoftwareTitleID));
            List<SoftwareTitle> titles = session.Query<SoftwareTitle>().Where(t => titleIDs.Contains(t.SoftwareTitleID)).ToList();
            products.ForEach(p => p.CurrentSoftwareTitleID = titles.Where(t => t.SoftwareTitleProductID == p.SoftwareTitleProductID).Select(t => t.SoftwareTitleID).FirstOrDefault());
            var removed = new HashSet<int>(changes.Removed.Select(c => c.SoftwareTitleProductID));
            return products.Where(p => !removed.Contains(p.SoftwareTitleProductID)).ToList();
        }
    }
}
