// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of contracts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Contracts;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterContracts()
        {
            XpoSession.RegisterView(session => session.Query<ContractType>().Select(t => new ContractTypeInfo { ContractTypeID = t.ContractTypeID, ResourceName = t.ResourceName, DefaultValue = t.DefaultValue }));
            XpoSession.RegisterView(session => ContractRows(session));
            XpoSession.RegisterView(session => session.Query<Contract>().Select(c => new ContractSearchModel { ContractId = c.ContractID, ContractNo = c.ContractNo, ContractName = c.ContractName }));
            XpoSession.RegisterView(session => HistoryRows<ContractHistoryListModel>(session, h => h.ObjectType == "Contract", (row, h) => row.ContractID = h.ObjectID));
            XpoSession.RegisterView(session => session.Query<TermAndCondition>().Where(t => t.EndDate.HasValue).Select(t => new ExpiringTermsConditionsModel
            {
                ContractID = t.ContractID,
                TermsConditionID = t.TermAndConditionID,
                TermsConditionDescription = t.Description,
                EndDate = t.EndDate,
                Threshold = (t.EndDate.Value.Date - DateTime.Today).Days
            }));

            XpoSession.RegisterTableFunction("dbo.Grid_ContractsWithExpiringTermsAndConditions", (session, args) => ExpiringTerms(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.Grid_ContractPurchaseListModelByContract", (session, args) =>
                WithChanges(session.Query<PurchaseOrderDetail>(), d => d.PurchaseOrderDetailID, d => d.ContractID, (int?)args[0], (ListChanges<int>)args[1])
                    .Select(d => new ContractPurchaseListModel
                    {
                        PurchaseOrderDetailID = d.PurchaseOrderDetailID,
                        PurchaseOrderNo = session.Query<PurchaseOrder>().Where(p => p.PurchaseOrderID == d.PurchaseOrderID).Select(p => p.PurchaseOrderNo).FirstOrDefault(),
                        ItemDescription = d.ItemDescription
                    }));
            XpoSession.RegisterTableFunction("dbo.Grid_ContractLicensesListModelByContract", (session, args) =>
                Related<SoftwareLicense, SoftwareLicenseContract>(session, l => l.SoftwareLicenseID, r => r.SoftwareLicenseID, r => r.ContractID, args)
                    .Select(l => new ContractLicensesListModel { SoftwareLicenseID = l.SoftwareLicenseID, Name = l.Name }));
            XpoSession.RegisterTableFunction("dbo.Grid_ContractAssetsListModelByContract", (session, args) =>
                Related<Asset, AssetContract>(session, a => a.AssetID, r => r.AssetID, r => r.ContractID, args)
                    .Select(a => new ContractAssetsListModel { AssetID = a.AssetID, ShortDescription = a.ShortDescription }));
            XpoSession.RegisterTableFunction("dbo.Grid_ContractPaymentSchedule", (session, args) =>
                WithChanges(session.Query<PaymentSchedule>(), p => p.PaymentScheduleID, p => p.ContractID, (int?)args[0], (ListChanges<int>)args[1])
                    .Select(p => new PaymentScheduleListModel { PaymentScheduleID = p.PaymentScheduleID, ContractID = p.ContractID, Name = p.Description }));
            XpoSession.RegisterTableFunction("dbo.Grid_ContractVendorListModelByContract", (session, args) =>
            {
                bool thirdParty = Convert.ToBoolean(args[1]);
                return Related<Vendor, ContractVendor>(session.Query<ContractVendor>().Where(r => r.ThirdParty == thirdParty), session.Query<Vendor>(), v => v.VendorID, r => r.VendorID, r => r.ContractID, (int?)args[0], (ListChanges<int>)args[2])
                    .Select(v => new ContractVendorListModel { VendorID = v.VendorID, Name = v.VendorName });
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ContractResponsibilitesListModelByContract", (session, args) =>
                Responsibilities(session, (int?)args[0], (ListChanges<int, ContractResponsibilitesEditModel>)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_MergeTermsandConditions", (session, args) => TermsAndConditions(session, (int?)args[0], (string)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_ContractPaymentScheduleSearchListModel", (session, args) =>
                ContractPaymentTree(session, Convert.ToInt32(args[0]) == 1, ((XpoXmlValue)args[1]).Xml));

            XpoSession.RegisterProcedure("dbo.GetAlertsByContractIds", (session, args) =>
            {
                var ids = new HashSet<int>(args.Select(a => Convert.ToInt32(ArgumentValue(a))));
                return AlertRows(session, a => a.ContractIDNullable != null && ids.Contains(a.ContractIDNullable.Value));
            });
            XpoSession.RegisterProcedure("dbo.UpdateLicenseWithInheritanceRulesByContractID", (session, args) =>
            {
                InheritContractRights(session, Convert.ToInt32(args[0]));
                return null;
            });
            XpoSession.RegisterProcedure("dbo.SoftwareLicenseContract_SpecialUse_Unlinked", (session, args) =>
            {
                foreach (int licenseID in IDsOf(args[0]))
                {
                    StopInheritingFromUnlinkedContracts(session, licenseID);
                }
                return null;
            });
        }

        private static IEnumerable<ContractListModel> ContractRows(XpoSession session)
        {
            Dictionary<int, string> types = session.Query<ContractType>().ToDictionary(t => t.ContractTypeID, t => t.DefaultValue);
            Dictionary<int, string> vendors = session.Query<Vendor>().ToDictionary(v => v.VendorID, v => v.VendorName);
            return session.Query<Contract>().ToList().Select(c => new ContractListModel
            {
                ContractID = c.ContractID,
                ContractNo = c.ContractNo,
                ContractName = c.ContractName,
                ContractType = types.ContainsKey(c.ContractTypeID) ? types[c.ContractTypeID] : null,
                VendorName = c.VendorID.HasValue && vendors.ContainsKey(c.VendorID.Value) ? vendors[c.VendorID.Value] : null,
                StartDate = c.StartDate,
                EndDate = c.EndDate,
                ContractExpiryThreshold = c.EndDate.HasValue ? (c.EndDate.Value.Date - DateTime.Today).Days : (int?)null,
                ContractRenewalThreshold = c.RenewalDate.HasValue ? (c.RenewalDate.Value.Date - DateTime.Today).Days : (int?)null,
                ContractReviewThreshold = c.PreExpiryDate.HasValue ? (c.PreExpiryDate.Value.Date - DateTime.Today).Days : (int?)null
            });
        }

        /// <summary>
        /// The terms and conditions that end from today up to the given number of days on, each with its contract.
        /// </summary>
        private static IEnumerable<ContractsWithExpiringTermsConditionsModel> ExpiringTerms(XpoSession session, int daysToExpiry)
        {
            DateTime today = DateTime.Today;
            DateTime last = today.AddDays(daysToExpiry);
            Dictionary<int, Contract> contracts = session.Query<Contract>().ToDictionary(c => c.ContractID);
            return session.Query<TermAndCondition>()
                .Where(t => t.EndDate.HasValue && t.EndDate.Value.Date >= today && t.EndDate.Value.Date <= last && contracts.ContainsKey(t.ContractID))
                .OrderBy(t => t.EndDate).ToList()
                .Select(t => new ContractsWithExpiringTermsConditionsModel
                {
                    ContractID = t.ContractID,
                    ContractNo = contracts[t.ContractID].ContractNo,
                    ContractName = contracts[t.ContractID].ContractName,
                    TermsConditionDescription = t.Description,
                    EndDate = t.EndDate
                });
        }

        /// <summary>
        /// The rows linked to the contract through the link table, with the unsaved changes of the related list applied;
        /// the arguments are the contract's ID and the changes.
        /// </summary>
        private static IEnumerable<T> Related<T, TLink>(XpoSession session, Func<T, int> key, Func<TLink, int> linkedKey, Func<TLink, int> linkContract, object[] args)
        {
            return Related(session.Query<TLink>(), session.Query<T>(), key, linkedKey, linkContract, (int?)args[0], (ListChanges<int>)args[1]);
        }

        private static IEnumerable<T> Related<T, TLink>(IEnumerable<TLink> links, IEnumerable<T> rows, Func<T, int> key, Func<TLink, int> linkedKey, Func<TLink, int> linkContract, int? contractID, ListChanges<int> changes)
        {
            changes = changes ?? new ListChanges<int>();
            var linked = new HashSet<int>(links.Where(l => contractID.HasValue && linkContract(l) == contractID.Value).Select(linkedKey));
            return rows.Where(r => (linked.Contains(key(r)) || changes.Added.Contains(key(r))) && !changes.Removed.Contains(key(r))).ToList();
        }

        /// <summary>
        /// The users responsible for the contract: the stored ones with the updated ones changed and the removed ones
        /// left out, and the added ones.
        /// </summary>
        private static IEnumerable<ContractResponsibilitesListModel> Responsibilities(XpoSession session, int? contractID, ListChanges<int, ContractResponsibilitesEditModel> changes)
        {
            changes = changes ?? new ListChanges<int, ContractResponsibilitesEditModel>();
            var removed = new HashSet<int>(changes.Removed.Select(r => r.ComplianceResponsibilityID));
            Dictionary<int, ContractResponsibilitesEditModel> updated = changes.Updated.GroupBy(r => r.ComplianceResponsibilityID).ToDictionary(g => g.Key, g => g.Last());
            Func<int, string> userName = userID => session.Query<ComplianceUser>().Where(u => u.ComplianceUserID == userID).Select(u => u.UserName).FirstOrDefault();
            var rows = session.Query<ComplianceResponsibility>().Where(r => contractID.HasValue && r.ContractID == contractID.Value && !removed.Contains(r.ComplianceResponsibilityID)).ToList()
                .Select(r => updated.ContainsKey(r.ComplianceResponsibilityID)
                    ? new ContractResponsibilitesEditModel
                    {
                        ComplianceResponsibilityID = r.ComplianceResponsibilityID,
                        ComplianceUserID = r.ComplianceUserID,
                        ResponsibilityTypeId = updated[r.ComplianceResponsibilityID].ResponsibilityTypeId,
                        Comments = updated[r.ComplianceResponsibilityID].Comments
                    }
                    : new ContractResponsibilitesEditModel { ComplianceResponsibilityID = r.ComplianceResponsibilityID, ComplianceUserID = r.ComplianceUserID, ResponsibilityTypeId = r.ResponsibilityTypeID, Comments = r.Comment })
                .Concat(changes.Added);
            return rows.Select(r => new ContractResponsibilitesListModel
            {
                ComplianceResponsibilityID = r.ComplianceResponsibilityID,
                ComplianceUserID = r.ComplianceUserID,
                UserName = userName(r.ComplianceUserID),
                ResponsibilityTypeId = r.ResponsibilityTypeId,
                Comments = r.Comments
            }).ToList();
        }

        /// <summary>
        /// The terms and conditions of the contract merged with the changes of the edit (the XML of
        /// <see cref="ListChanges{TKey,TModel}.ToXml"/>): the updated ones changed, the removed ones left out, the added ones added.
        /// </summary>
        private static IEnumerable<TermsConditionListModel> TermsAndConditions(XpoSession session, int? contractID, string changesXml)
        {
            var rows = session.Query<TermAndCondition>().Where(t => contractID.HasValue && t.ContractID == contractID.Value).OrderBy(t => t.TermAndConditionID).ToList()
                .Select(t => new TermsConditionListModel
                {
                    TermsConditionID = t.TermAndConditionID,
                    ContractID = t.ContractID,
                    Type = t.TermAndConditionTypeID,
                    TermsConditionDescription = t.Description,
                    TermsConditionComments = t.Comments,
                    DocumentReference = t.DocReference,
                    BeginDate = t.BeginDate,
                    EndDate = t.EndDate
                }).ToList();
            foreach (XElement change in String.IsNullOrWhiteSpace(changesXml) ? Enumerable.Empty<XElement>() : XElement.Parse(changesXml).Elements())
            {
                Func<string, string> value = name => change.Attribute(name) == null ? null : change.Attribute(name).Value;
                Func<string, DateTime?> date = name => value(name) == null ? (DateTime?)null : DateTime.Parse(value(name), CultureInfo.InvariantCulture);
                int id = value("TermsConditionID") == null ? 0 : Convert.ToInt32(value("TermsConditionID"), CultureInfo.InvariantCulture);
                TermsConditionListModel row = rows.FirstOrDefault(r => id != 0 && r.TermsConditionID == id);
                if (change.Name.LocalName == "removed")
                {
                    rows.Remove(row);
                    continue;
                }
                if (row == null)
                {
                    if (change.Name.LocalName != "added")
                    {
                        continue;
                    }
                    row = new TermsConditionListModel { TermsConditionID = id, ContractID = contractID ?? 0 };
                    rows.Add(row);
                }
                row.Type = value("Type") == null ? 0 : Convert.ToInt32(value("Type"), CultureInfo.InvariantCulture);
                row.TermsConditionDescription = value("TermsConditionDescription");
                row.TermsConditionComments = value("TermsConditionComments");
                row.DocumentReference = value("DocumentReference");
                row.BeginDate = date("BeginDate");
                row.EndDate = date("EndDate");
            }
            return rows;
        }

        /// <summary>
        /// The contracts (level 1, key "C" and the ID) and their payment schedules (level 2, key "C", the contract's
        /// ID, "P" and the schedule's ID); as a tree, the payment schedules of the expanded contracts only.
        /// </summary>
        private static IEnumerable<ContractPaymentSearchTreeListModel> ContractPaymentTree(XpoSession session, bool isTree, string expandedIdsXml)
        {
            var expanded = new HashSet<string>(String.IsNullOrWhiteSpace(expandedIdsXml) ? Enumerable.Empty<string>() : XElement.Parse(expandedIdsXml).Elements().Select(e => e.Value));
            var rows = new List<ContractPaymentSearchTreeListModel>();
            foreach (Contract contract in session.Query<Contract>().OrderBy(c => c.ContractID))
            {
                string contractKey = "C" + contract.ContractID;
                rows.Add(new ContractPaymentSearchTreeListModel { TreeKey = contractKey, TreeLevel = 1, ContractID = contract.ContractID, ContractNo = contract.ContractNo, Name = contract.ContractName });
                if (isTree && !expanded.Contains(contractKey))
                {
                    continue;
                }
                int contractID = contract.ContractID;
                rows.AddRange(session.Query<PaymentSchedule>().Where(p => p.ContractID == contractID).OrderBy(p => p.PaymentScheduleID).Select(p => new ContractPaymentSearchTreeListModel
                {
                    TreeKey = contractKey + "P" + p.PaymentScheduleID,
                    TreeParentKey = contractKey,
                    TreeLevel = 2,
                    ContractID = contractID,
                    PaymentScheduleID = p.PaymentScheduleID,
                    ContractNo = contract.ContractNo,
                    Name = p.Description
                }));
            }
            return rows;
        }

        /// <summary>
        /// dbo.UpdateLicenseWithInheritanceRulesByContractID: the licences that inherit a use right from the contract
        /// take the contract's values of that right.
        /// </summary>
        private static void InheritContractRights(XpoSession session, int contractID)
        {
            Contract contract = session.GetObjectByKey<Contract>(contractID);
            if (contract == null)
            {
                return;
            }
            foreach (SoftwareLicense license in session.Query<SoftwareLicense>().ToList())
            {
                bool changed = false;
                if (license.InheritRightsOfSecondUseFromContract && license.InheritRightsOfSecondUseFromContractID == contractID)
                {
                    license.SecondUsageWorkLaptop = contract.GrantSecondUseToLicense && contract.SecondUsageWorkLaptop;
                    license.SecondUsageAtHome = contract.GrantSecondUseToLicense && contract.SecondUsageAtHome;
                    changed = true;
                }
                if (license.InheritRightsOfMultipleUseFromContract && license.InheritRightsOfMultipleUseFromContractID == contractID)
                {
                    license.LimitUserInstallation = contract.GrantLimitPointsToLicense && contract.LimitUserDevices;
                    license.NumberOfComputersAllowedPerUserLicensePoint = license.LimitUserInstallation ? contract.NumberOfDevicesAllowedPerUser : null;
                    license.LimitDeviceInstallation = contract.GrantLimitPointsToLicense && contract.LimitDeviceInstallation;
                    license.NumberOfApplicationInstallsAllowedPerLicensePoint = license.LimitDeviceInstallation ? contract.NumberOfApplicationInstallsAllowedPerLicensePoint : null;
                    changed = true;
                }
                if (license.InheritLicensingOnVMHostsFromContract && license.InheritLicensingOnVMHostsFromContractID == contractID)
                {
                    license.CoverInstallsOnVirtualMachines = contract.GrantVirtualInstallsToLicense && contract.CoverInstallsOnVirtualMachines;
                    license.UseHostProcessorInformation = contract.GrantVirtualInstallsToLicense && contract.UseHostProcessorInformation;
                    license.LimitNumberOfVirtualInstalls = contract.GrantVirtualInstallsToLicense && contract.LimitNumberOfVirtualInstalls;
                    license.NumberOfAllowedVirtualInstalls = contract.NumberOfAllowedVirtualInstalls.GetValueOrDefault();
                    license.LimitVirtualInstallsIncludesHost = contract.GrantVirtualInstallsToLicense && contract.LimitVirtualInstallsIncludesHost;
                    changed = true;
                }
                if (changed)
                {
                    session.Save(license);
                }
            }
        }

        /// <summary>
        /// dbo.SoftwareLicenseContract_SpecialUse_Unlinked: a licence unlinked from a contract stops inheriting the use
        /// rights that it inherited from a contract it is no longer linked to.
        /// </summary>
        private static void StopInheritingFromUnlinkedContracts(XpoSession session, int licenseID)
        {
            SoftwareLicense license = session.GetObjectByKey<SoftwareLicense>(licenseID);
            if (license == null)
            {
                return;
            }
            var linked = new HashSet<int>(session.Query<SoftwareLicenseContract>().Where(r => r.SoftwareLicenseID == licenseID).Select(r => r.ContractID));
            Func<int?, bool> isLinked = id => id.HasValue && linked.Contains(id.Value);
            license.InheritRightsOfSecondUseFromContract &= isLinked(license.InheritRightsOfSecondUseFromContractID);
            license.InheritRightsOfMultipleUseFromContract &= isLinked(license.InheritRightsOfMultipleUseFromContractID);
            license.InheritLicensingOnVMHostsFromContract &= isLinked(license.InheritLicensingOnVMHostsFromContractID);
            license.InheritLicenseConsumptionFromContract &= isLinked(license.InheritLicenseConsumptionFromContractID);
            license.InheritLicenseMobilityFromContract &= isLinked(license.InheritLicenseMobilityFromContractID);
            license.InheritProcessorLimitsFromContract &= isLinked(license.InheritProcessorLimitsFromContractID);
            session.Save(license);
        }
    }
}
