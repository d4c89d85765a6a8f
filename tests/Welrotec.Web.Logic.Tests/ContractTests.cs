/*
 * Exercises the contract logic service and the contract edit persistence strategy. The tests cover
 * creating, listing, searching, updating and deleting contracts and their history, and the related
 * licences, vendors, purchases, assets, responsible users, payment schedules and terms. They also
 * check which features each contract privilege level grants. Most tests open a request as "admin"
 * with the rights in s_Rights, build contracts through NewContract or the strategy's LoadEmpty,
 * save them and read them back. Related rows are attached by filling the Added and Removed lists
 * of ListChanges collections on the edit model, and the list methods take such a collection to
 * show pending changes before a save.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;
using static Welrotec.Web.Logic.Tests.AccessRightTestData;
using static Welrotec.Web.Logic.Tests.PurchaseTestData;

namespace Welrotec.Web.Logic.Tests
{
    public class ContractTests
    {
        /// <summary>
        /// Contract create, modify and delete rights plus licence create and modify, granted to the
        /// admin request in every database test here.
        /// </summary>
        private static readonly string[] s_Rights = { "CMContracts_create", "CMContracts_modify", "CMContracts_delete", "CMLicenses_create", "CMLicenses_modify" };

        [Fact]
        public void ContractsAreListedWithTheirExpiringTermsAndSearched()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var contracts = WebHost.Resolve<ILogic>().Contract;
                // The support contract gets a term ending ten days from today and the lease gets
                // none, so the expiry checks hold on whatever day the test runs.
                ContractEditModel support = NewContract("LS-1", "Listed Support", DateTime.Today.AddDays(10));
                ContractEditModel lease = NewContract("LS-2", "Listed Lease", null);
                contracts.SaveContract(support);
                contracts.SaveContract(lease);

                // Filtering by the two IDs keeps other contracts out of the comparison. The listed
                // ContractName carries what the edit model calls Description, and the two
                // contracts appear in save order.
                Assert.Equal(new[] { "Listed Support", "Listed Lease" }, contracts.GetAllContracts().Where(c => c.ContractID == support.ContractId || c.ContractID == lease.ContractId).Select(c => c.ContractName));
                Assert.Equal("General", contracts.GetAllContracts().Single(c => c.ContractID == lease.ContractId).ContractType);
                // With a 30-day window, the ten-day term counts as expiring and is reported under
                // its description.
                Assert.Contains(contracts.GetAllContractsWithExpiringTermsConditions(30), c => c.ContractID == support.ContractId && c.TermsConditionDescription == "Notice period");
                Assert.Equal(new[] { "Notice period" }, contracts.GetExpiringTermsConditionsForContract(support.ContractId, 30).Select(t => t.TermsConditionDescription));
                // The lowercase term matches the stored name, so the contract search ignores case.
                Assert.Equal(new[] { lease.ContractId }, contracts.SearchForContract("listed lease").Select(c => c.ContractId));
                // Passing the lease's own ID as the second argument is expected to leave it out,
                // which empties the result.
                Assert.Empty(contracts.SearchForContract("listed lease", lease.ContractId));
                // With a null term the search returns the whole tree, in which a contract is keyed
                // "C" plus its ID at level 1.
                Assert.Contains(contracts.SearchForContractsAndRelatedPaymentSchedules(null), n => n.TreeKey == "C" + support.ContractId && n.TreeLevel == 1);
                Assert.Equal(new[] { "Listed Lease" }, contracts.SearchForContractsAndRelatedPaymentSchedules("listed lease").Select(n => n.Name));
            }
        }

        [Fact]
        public void AContractIsCreatedLoadedUpdatedAndDeletedWithItsHistory()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ContractEditPersistenceStrategy>();
                // The strategy's LoadEmpty gives a blank contract of the requested type; Save then
                // assigns ContractId.
                ContractEditModel contract = strategy.LoadEmpty(ContractType.General);
                contract.ContractNo = "ED-1";
                contract.Description = "Edited Maintenance";
                contract.Status.Key = 1;
                contract.StartDate = new DateTime(2026, 1, 1);
                contract.ExpiryDate = new DateTime(2027, 1, 1);
                strategy.Save(contract);
                ContractEditModel second = strategy.LoadEmpty(ContractType.General);
                second.ContractNo = "ED-2";
                strategy.Save(second);

                ContractEditModel loaded = strategy.Load(contract.ContractId);
                loaded.Description = "Edited Support";
                loaded.Status.Key = 2;
                strategy.Save(loaded);

                var contracts = WebHost.Resolve<ILogic>().Contract;
                ContractEditModel saved = contracts.GetContractForEdit(contract.ContractId);
                Assert.Equal("Edited Support", saved.Description);
                Assert.Equal(2, saved.Status.Key);
                Assert.Equal(new DateTime(2027, 1, 1), saved.ExpiryDate);
                // CreatedBy records the user the request was begun with.
                Assert.Equal("admin", saved.CreatedBy);
                Assert.False(saved.IsReadOnly);
                // One Created row is followed by one Updated row per changed property: the
                // Description change is logged as ContractName and the status change as
                // ContractStatusID.
                Assert.Equal(new[] { "Created", "Updated", "Updated" }, contracts.GetContractHistory(contract.ContractId).Select(h => h.Action));
                Assert.Equal(new[] { "ContractName", "ContractStatusID" }, contracts.GetContractHistory(contract.ContractId).Where(h => h.Action == "Updated").Select(h => h.PropertyName));

                // DeleteContracts returns how many contracts it removed, here both.
                Assert.Equal(2, contracts.DeleteContracts(new[] { contract.ContractId, second.ContractId }));

                Assert.DoesNotContain(contracts.GetAllContracts(), c => c.ContractID == contract.ContractId || c.ContractID == second.ContractId);
                // The history outlives the contract and ends with a Deleted row.
                Assert.Equal("Deleted", contracts.GetContractHistory(contract.ContractId).Last().Action);
            }
        }

        [Fact]
        public void AContractsRelatedRowsAreSavedAndListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                // The session inserts purchase lines, assets, users and payment schedules
                // directly, so the contract only has to link them.
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                int[] licenses = { NewLicense("Related Office"), NewLicense("Related Visio") };
                int[] vendors = { VendorTestData.SaveVendor("Related Reseller"), VendorTestData.SaveVendor("Related Outsourcer") };
                var order = new PurchaseOrder { PurchaseOrderNo = "RP-1" };
                session.Save(order);
                // The lines are built only after the order is saved, so they read its
                // PurchaseOrderID then.
                var lines = new[] { new PurchaseOrderDetail { PurchaseOrderID = order.PurchaseOrderID, ItemDescription = "Support year 1" }, new PurchaseOrderDetail { PurchaseOrderID = order.PurchaseOrderID, ItemDescription = "Support year 2" } };
                var assets = new[] { new Asset { ShortDescription = "Related laptop" }, new Asset { ShortDescription = "Related printer" } };
                var users = new[] { new ComplianceUser { UserName = "rel.owner" }, new ComplianceUser { UserName = "rel.buyer" } };
                // Casting to object lets one ForEach pass rows of three types to session.Save.
                Array.ForEach<object>(lines.Cast<object>().Concat(assets).Concat(users).ToArray(), session.Save);
                var contracts = WebHost.Resolve<ILogic>().Contract;

                ContractEditModel contract = NewContract("RL-1", "Related Support", null);
                // The primary vendor is also added to the additional vendors, where it is listed
                // later, and its name comes back as PrimaryVendor.
                contract.General.PrimaryVendorId = vendors[0];
                contract.Vendors.Added.Add(vendors[0]);
                contract.Contract3rdPartyVendors.Added.Add(vendors[1]);
                contract.Licenses.Added.AddRange(licenses);
                contract.Purchases.Added.AddRange(lines.Select(l => l.PurchaseOrderDetailID));
                contract.Assets.Added.AddRange(assets.Select(a => a.AssetID));
                contract.Responsibilities.Added.AddRange(users.Select(u => new ContractResponsibilitesEditModel { ComplianceUserID = u.ComplianceUserID }));
                contracts.SaveContract(contract);
                int id = contract.ContractId;
                var quarterly = new PaymentSchedule { ContractID = id, Description = "Quarterly" };
                session.Save(quarterly);
                session.Save(new PaymentSchedule { ContractID = id, Description = "Yearly" });
                var schedules = WebHost.Resolve<PaymentSchedulePersistenceStrategy>();
                PaymentScheduleEditModel schedule = schedules.Load(quarterly.PaymentScheduleID);
                // Saving the contract linked assets[0] to it through an AssetContract row, found
                // here by asset ID; Single throws unless there is exactly one such row. The
                // quarterly schedule is then tied to that row.
                schedule.Assets.Added.Add(new PaymentScheduleAssetEditModel { AssetContractId = session.Query<AssetContract>().Single(l => l.AssetID == assets[0].AssetID).AssetContractID });
                schedules.Save(schedule);
                // The asset's tree holds the contract node "C" plus its ID, followed by the
                // quarterly schedule keyed "C" + ID + "P" + schedule ID. The yearly schedule is
                // not tied to the asset and does not appear.
                Assert.Equal(new[] { "C" + id, "C" + id + "P" + quarterly.PaymentScheduleID }, WebHost.Resolve<ILogic>().Assets.GetContractsAndRelatedPaymentSchedules(assets[0].AssetID, null).Select(c => c.TreeKey));

                // An empty ListChanges shows only what is stored, with no pending additions or
                // removals.
                Assert.Equal(new[] { "Related Office", "Related Visio" }, contracts.GetContractLicenses(id, new ListChanges<int>()).Select(l => l.Name));
                Assert.Equal(new[] { "Support year 1", "Support year 2" }, contracts.GetContractPurchases(id, new ListChanges<int>()).Select(p => p.ItemDescription));
                Assert.Equal(new[] { "Related laptop", "Related printer" }, contracts.GetRelatedAssets(id, new ListChanges<int>()).Select(a => a.ShortDescription));
                Assert.Equal(new[] { "Quarterly", "Yearly" }, contracts.GetContractPaymentSchedules(id, new ListChanges<int>()).Select(p => p.Name));
                Assert.Equal("Related Reseller", contracts.GetContractAddtionalVendors(id, new ListChanges<int>()).Single().Name);
                Assert.Equal("Related Outsourcer", contracts.GetContract3rdPartyVendors(id, new ListChanges<int>()).Single().Name);
                Assert.Equal(new[] { "rel.owner", "rel.buyer" }, contracts.GetContractResponsibilitiesUsers(id, new ListChanges<int, ContractResponsibilitesEditModel>()).Select(u => u.UserName));
                Assert.Equal("Related Reseller", contracts.GetContractForEdit(id).General.PrimaryVendor);
            }
        }

        [Fact]
        public void ContractTypesAndAContractsTermsAndConditionsAreListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var contracts = WebHost.Resolve<ILogic>().Contract;
                ContractEditModel contract = NewContract("TC-1", "Terms Support", new DateTime(2027, 3, 31));
                // This term is added after the "Notice period" term from NewContract, which sets
                // the listed order.
                contract.TermsConditions.Added.Add(new TermsConditionEditModel { TermsConditionDescription = "Audit clause", DocumentReference = "Sec. 4" });
                contracts.SaveContract(contract);
                var pending = new ListChanges<int, TermsConditionEditModel>();
                pending.Added.Add(new TermsConditionEditModel { TermsConditionDescription = "Price cap", EndDate = new DateTime(2028, 1, 1) });

                Assert.Contains(contracts.GetContractTypes(), t => t.ID == ContractType.General && t.DisplayName == "General");
                // The strategy's list of contract types is expected to equal the logic's list
                // sorted by display name.
                Assert.Equal(contracts.GetContractTypes().Select(t => t.DisplayName).OrderBy(n => n), WebHost.Resolve<ContractEditPersistenceStrategy>().GetContractTypes().Select(t => t.DisplayName));
                Assert.Equal(new[] { "Notice period", "Audit clause" }, contracts.GetTermsAndConditions(contract.ContractId, new ListChanges<int, TermsConditionEditModel>()).Select(t => t.TermsConditionDescription));
                // Terms that are only in the pending Added list follow the saved ones, without any
                // save.
                Assert.Equal(new[] { "Notice period", "Audit clause", "Price cap" }, contracts.GetTermsAndConditions(contract.ContractId, pending).Select(t => t.TermsConditionDescription));
                Assert.Equal("Sec. 4", contracts.GetTermsAndConditions(contract.ContractId, pending).ElementAt(1).DocumentReference);
            }
        }

        [Fact]
        public void EachContractPrivilegeGrantsTheContractFeaturesUpToItsLevel()
        {
            // Granted comes from AccessRightTestData. The assertions list the contract features
            // granted at the read-only and public-write levels and count those at the private
            // level.
            AccessRight contractRight = new ContractAccessRight().GetAccessRight();

            Assert.Equal(new[] { "CMContracts_list", "CMContracts_read" }, Granted(contractRight, PrivilegeType.ReadOnly));
            Assert.Equal(new[] { "CMContracts_list", "CMContracts_read", "CMContracts_modify", "CMContracts_create" }, Granted(contractRight, PrivilegeType.WritePublic));
            Assert.Equal(5, Granted(contractRight, PrivilegeType.Private).Length);
        }

        [Fact]
        public void ATermThatEndsWithinThePeriodIsExpiringAndOneThatEndsLaterIsNot()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var contracts = WebHost.Resolve<ILogic>().Contract;
                // Terms ending 20 and 40 days from today fall on either side of the 30-day window.
                ContractEditModel soon = NewContract("EX-1", "Expiring Soon", DateTime.Today.AddDays(20));
                ContractEditModel later = NewContract("EX-2", "Expiring Later", DateTime.Today.AddDays(40));
                contracts.SaveContract(soon);
                contracts.SaveContract(later);

                var expiring = contracts.GetAllContractsWithExpiringTermsConditions(30).Select(c => c.ContractID).ToList();
                Assert.Contains(soon.ContractId, expiring);
                Assert.DoesNotContain(later.ContractId, expiring);
                Assert.Single(contracts.GetExpiringTermsConditionsForContract(soon.ContractId, 30));
                Assert.Empty(contracts.GetExpiringTermsConditionsForContract(later.ContractId, 30));
            }
        }

        [Fact]
        public void RelatedRowsAddedAndRemovedBeforeTheSaveAreSavedAsListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                int[] licenses = { NewLicense("Listed Project"), NewLicense("Listed Access"), NewLicense("Listed Excel") };
                int[] vendors = { VendorTestData.SaveVendor("Listed Vendor A"), VendorTestData.SaveVendor("Listed Vendor B") };
                var contracts = WebHost.Resolve<ILogic>().Contract;
                ContractEditModel contract = NewContract("RA-1", "Added And Removed", null);
                contract.Licenses.Added.AddRange(licenses.Take(2));
                contract.Vendors.Added.Add(vendors[0]);
                contracts.SaveContract(contract);

                ContractEditModel edit = contracts.GetContractForEdit(contract.ContractId);
                edit.Licenses.Removed.Add(licenses[0]);
                edit.Licenses.Added.Add(licenses[2]);
                edit.Vendors.Removed.Add(vendors[0]);
                edit.Vendors.Added.Add(vendors[1]);
                // Both lists are taken from the pending changes before the save. Licences 0 and 1
                // were saved, 0 is removed and 2 is added, which gives licences 1 and 2; vendor A
                // is swapped for vendor B.
                var listedLicenses = contracts.GetContractLicenses(edit.ContractId, edit.Licenses).Select(l => l.SoftwareLicenseID).ToList();
                var listedVendors = contracts.GetContractAddtionalVendors(edit.ContractId, edit.Vendors).Select(v => v.VendorID).ToList();
                contracts.SaveContract(edit);

                Assert.Equal(new[] { licenses[1], licenses[2] }, listedLicenses);
                // After the save, the stored rows match what the pending view listed.
                Assert.Equal(listedLicenses, contracts.GetContractLicenses(edit.ContractId, new ListChanges<int>()).Select(l => l.SoftwareLicenseID));
                Assert.Equal(new[] { vendors[1] }, listedVendors);
                Assert.Equal(listedVendors, contracts.GetContractAddtionalVendors(edit.ContractId, new ListChanges<int>()).Select(v => v.VendorID));
            }
        }

        [Fact]
        public void AnUpdateKeepsOthersChangesToPropertiesItLeftAlone()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var contracts = WebHost.Resolve<ILogic>().Contract;
                ContractEditModel contract = NewContract("MG-1", "Merge Support", null);
                contracts.SaveContract(contract);
                ContractEditModel mine = contracts.GetContractForEdit(contract.ContractId);
                // Both edit models are taken from the same stored state before either is saved.
                ContractEditModel theirs = contracts.GetContractForEdit(contract.ContractId);

                theirs.Comments = "Renew in spring";
                contracts.SaveContract(theirs);
                mine.Description = "Merged Support";
                // Saving mine is expected to write only the Description it changed and keep the
                // Comments saved from theirs.
                contracts.SaveContract(mine);

                ContractEditModel saved = contracts.GetContractForEdit(contract.ContractId);
                Assert.Equal("Merged Support", saved.Description);
                Assert.Equal("Renew in spring", saved.Comments);
            }
        }

        /// <summary>
        /// Builds an unsaved General contract with the given number and name from the logic's empty
        /// edit model. When termEnd has a value, it adds one "Notice period" term ending then,
        /// which the listing and expiry tests look for. The caller does the save.
        /// </summary>
        private static ContractEditModel NewContract(string number, string name, DateTime? termEnd)
        {
            ContractEditModel contract = WebHost.Resolve<ILogic>().Contract.GetEmptyContractForEdit(ContractType.General);
            contract.ContractNo = number;
            contract.Description = name;
            if (termEnd.HasValue)
            {
                contract.TermsConditions.Added.Add(new TermsConditionEditModel { TermsConditionDescription = "Notice period", EndDate = termEnd });
            }
            return contract;
        }
    }
}
