/*
 * Exercises the asset service from ILogic together with the asset, computer and lookup strategies
 * against the compliance database. It covers listing and searching assets, editing them with
 * sub-assets and history, linking computers and accepting inventory changes, and tying purchases
 * and contracts. It also checks the asset type drop-downs and the hardware asset right. Each test
 * opens an "admin" request scope with the rights it needs and makes its rows through NewAsset and
 * NewComputer, which save through the edit strategies and return the new IDs. Names carry a
 * per-test prefix so that assertions can skip rows from other tests.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Assets;
using Xunit;
using static Welrotec.Web.Logic.Tests.AccessRightTestData;

namespace Welrotec.Web.Logic.Tests
{
    public class AssetTests
    {
        [Fact]
        public void AssetsAreListedAndSearched()
        {
            using (WebHost.BeginRequest("admin", "CMAssets_create", "CMAssets_list"))
            {
                var assets = WebHost.Resolve<ILogic>().Assets;
                // The first two assets share the serial "DUP-SN-1" and the third has its own,
                // which the duplicate check below relies on.
                int workstation = NewAsset(1, "LISTED-WS1", "DUP-SN-1");
                int monitor = NewAsset(3, "LISTED-MON1", "DUP-SN-1");
                int printer = NewAsset(4, "LISTED-PRN1", "UNIQUE-SN-2");

                // The ID range from the first to the last new asset drops rows from other tests,
                // and within it the list holds the three in creation order.
                Assert.Equal(new[] { workstation, monitor, printer }, assets.GetAllAssets().Select(a => a.AssetID).Where(id => id >= workstation && id <= printer));
                // Type 1 is listed as managed and types 3 and 4 as unmanaged, and of these only
                // the managed workstation waits for inventory.
                Assert.Contains(assets.GetAllManagedAssets(), a => a.AssetID == workstation);
                Assert.DoesNotContain(assets.GetAllManagedAssets(), a => a.AssetID == monitor);
                Assert.Equal(new[] { monitor, printer }, assets.GetAllUnManagedAssets().Select(a => a.AssetID).Where(id => id >= workstation && id <= printer));
                Assert.Contains(assets.GetAwaitingInventoryAssets(), a => a.AssetID == workstation);
                Assert.DoesNotContain(assets.GetAwaitingInventoryAssets(), a => a.AssetID == printer);
                // Given monitor and printer, the duplicate check returns the two assets that share
                // a serial, leaving out the printer with its unique one.
                Assert.Equal(new[] { workstation, monitor }, assets.GetDuplicateAssets(new[] { monitor, printer }).Select(a => a.AssetID));
                // The lower-case query finds upper-case names, so the search ignores case.
                Assert.Equal(new[] { "LISTED-MON1", "LISTED-PRN1" }, assets.SearchAssets("listed-").Select(a => a.ShortDescription).Where(n => n != "LISTED-WS1").OrderBy(n => n));
                // The second argument is the IDs each wrapped in double quotes and joined by
                // commas; the assets it names are left out, so only the printer remains.
                Assert.Equal(new[] { printer }, assets.SearchSubAssets("LISTED-", "\"" + workstation + "\",\"" + monitor + "\"").Select(a => a.AssetID));
            }
        }

        [Fact]
        public void AnAssetIsCreatedLoadedUpdatedAndDeletedWithItsHistoryAndSubAssets()
        {
            using (WebHost.BeginRequest("admin", "CMAssets_create", "CMAssets_modify", "CMAssets_delete"))
            {
                var strategy = WebHost.Resolve<AssetEditPersistenceStrategy>();
                var assets = WebHost.Resolve<ILogic>().Assets;
                int parent = NewAsset(2, "EDIT-SRV1", "EDIT-SN-1");
                // Both children are saved with MasterAssetId pointing at the parent, which makes
                // them its sub-assets.
                int[] children = new[] { "EDIT-MON1", "EDIT-MON2" }.Select(name =>
                {
                    AssetsEditModel child = strategy.LoadEmpty(3);
                    child.Name = name;
                    child.MasterAssetId = parent;
                    strategy.Save(child);
                    return child.AssetId;
                }).ToArray();

                AssetsEditModel loaded = strategy.Load(parent);
                Assert.Equal("EDIT-SRV1", loaded.Name);
                loaded.Note = "Rack 4";
                // StringWithKey carries only the key; the read-back below expects warranty key 3
                // to show as "Extended" and acquisition key 2 as "Leased".
                loaded.Warranty = new StringWithKey<int>(3);
                loaded.AcquisitionMode = new StringWithKey<int>(2);
                strategy.Save(loaded);
                Assert.Equal(new[] { "Extended", "Leased" }, new[] { strategy.Load(parent).Warranty.Value, strategy.Load(parent).AcquisitionMode.Value });

                Assert.Equal("Rack 4", assets.GetAssetForEdit(parent).Note);
                // A child loaded alone resolves its parent's name through MasterAssetId.
                Assert.Equal("EDIT-SRV1", strategy.Load(children[0]).MasterAssetName);
                // Distinct collapses repeated actions, so the check only needs both kinds to be
                // present.
                Assert.Equal(new[] { "Created", "Updated" }, assets.GetAssetHistory(parent).Select(h => h.Action).Distinct());
                Assert.Contains(assets.GetAssetHistory(parent), h => h.PropertyName == "Comments" && h.NewValue == "Rack 4");
                // GetSubAssets applies the pending ListChanges to the stored sub-assets without
                // saving them, so the first child is hidden only in the second call.
                Assert.Equal(new[] { "EDIT-MON1", "EDIT-MON2" }, assets.GetSubAssets(parent, new ListChanges<int>()).Select(a => a.ShortDescription));
                Assert.Equal(new[] { "EDIT-MON2" }, assets.GetSubAssets(parent, new ListChanges<int> { Removed = { children[0] } }).Select(a => a.ShortDescription));

                // DeleteAsset returns how many assets it removed.
                Assert.Equal(1, assets.DeleteAsset(new[] { children[0] }));
                strategy.Delete(parent);
                Assert.DoesNotContain(assets.GetAllAssets(), a => a.AssetID == parent || a.AssetID == children[0]);
                // After the parent is deleted, the surviving child is loaded again and no longer
                // points at any parent.
                Assert.Null(strategy.Load(children[1]).MasterAssetId);
            }
        }

        [Fact]
        public void AssetsAreCreatedFromComputersLinkedUnlinkedAndTheirInventoryChangesAccepted()
        {
            using (WebHost.BeginRequest("admin", "CMAssets_create", "CMAssets_modify", "EntComputers_create"))
            {
                var assets = WebHost.Resolve<ILogic>().Assets;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                int first = NewComputer("INVENTORY-PC1");
                int second = NewComputer("INVENTORY-PC2");
                int third = NewComputer("INVENTORY-PC3");

                // Both computers get an asset of type 11, and each computer's AssetID then points
                // at its new asset, read back from the session.
                assets.CreateAssetFromComputer(new[] { first, second }, 11);
                int firstAsset = session.GetObjectByKey<ComplianceComputer>(first).AssetID;
                Assert.Equal(new[] { "INVENTORY-PC1", "INVENTORY-PC2" }, assets.GetAllManagedAssets().Select(a => a.ShortDescription).Where(n => n.StartsWith("INVENTORY-PC")).OrderBy(n => n));
                Assert.Equal(11, assets.GetAssetForEdit(firstAsset).AssetTypeId);

                int workstation = NewAsset(1, "INVENTORY-WS1");
                // Linking and unlinking by computer ID both return true here, and after unlinking
                // the asset's LinkedComputerId reads 0.
                Assert.True(assets.LinkInventory(third, workstation));
                Assert.Equal("INVENTORY-PC3", assets.GetAssetForEdit(workstation).LinkedComputer);
                Assert.True(assets.UnlinkInventory(third));
                Assert.Equal(0, assets.GetAssetForEdit(workstation).LinkedComputerId);
                // The batch link returns the number of matches applied, and moving firstAsset to
                // the third computer sets the first computer's AssetID to 0.
                Assert.Equal(1, assets.LinkInventory(new ComputerAssetMatchCollection { new ComputerAssetMatch { AssetID = firstAsset, NewComputerID = third } }));
                Assert.Equal(third, assets.GetAssetForEdit(firstAsset).LinkedComputerId);
                Assert.Equal(0, session.GetObjectByKey<ComplianceComputer>(first).AssetID);

                // Two history rows for the asset are flagged as needing approval and tied to the
                // third computer, standing for inventory changes waiting to be accepted.
                var changes = new[] { "SerialNumber", "Manufacturer" }.Select(property => new ComplianceHistory
                {
                    ObjectType = "Asset", ObjectID = firstAsset, Action = "Updated", PropertyName = property, ComplianceComputerID = third, NeedsApproval = true
                }).ToList();
                changes.ForEach(c => session.Save(c));
                Assert.Equal(new[] { "SerialNumber", "Manufacturer" }, assets.ProcessChanges(third).Select(c => c.PropertyName));
                // AcceptChanges takes history row IDs, so only the serial number change leaves the
                // pending list. The asset stays among changed devices until AcceptAllChanges
                // clears the rest.
                assets.AcceptChanges(third, new[] { changes[0].ComplianceHistoryID });
                Assert.Equal(new[] { "Manufacturer" }, assets.ProcessChanges(third).Select(c => c.PropertyName));
                Assert.Contains(assets.GetChangedDevice(), a => a.AssetID == firstAsset);
                assets.AcceptAllChanges(new[] { third });
                Assert.Empty(assets.ProcessChanges(third));
                Assert.DoesNotContain(assets.GetChangedDevice(), a => a.AssetID == firstAsset);
                Assert.Contains(assets.SearchForComputers("INVENTORY-PC"), c => c.ComplianceComputerID == first);

                // While virtual machines follow their hosts, an asset made for one is not made, and no other asset takes its place.
                ComplianceTenantSetting vmsFollowHost = WebHost.Resolve<IComplianceDatabaseLayer>().ComplianceTenantSetting.GetBySettingNameID(40);
                // The setting is on only inside this block, and the finally block sets it back to
                // "0" so later tests see it off.
                vmsFollowHost.SettingValue = "1";
                try
                {
                    int newest = NewAsset(1, "INVENTORY-WS2");
                    var strategy = WebHost.Resolve<AssetEditPersistenceStrategy>();
                    AssetsEditModel virtualMachine = strategy.LoadEmpty(1);
                    virtualMachine.Name = "INVENTORY-VM1";
                    // The virtual machine's asset is linked to a new computer of type 3 when
                    // saved.
                    virtualMachine.LinkedComputerId = NewComputer("INVENTORY-VM1", 3);
                    strategy.Save(virtualMachine);
                    // The asset made just before still carries its own name, so the save did not
                    // write over it.
                    Assert.Equal("INVENTORY-WS2", assets.GetAssetForEdit(newest).Name);
                }
                finally
                {
                    vmsFollowHost.SettingValue = "0";
                }
            }
        }

        [Fact]
        public void AnAssetListsItsLicencesPurchasesAndContracts()
        {
            using (WebHost.BeginRequest("admin", "CMAssets_modify"))
            {
                var assets = WebHost.Resolve<ILogic>().Assets;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Two purchase lines and two contracts are made for linking, and the contracts are
                // saved straight through the session.
                var lines = new[] { "RELATED-LINE1", "RELATED-LINE2" }.Select(d => PurchaseTestData.NewPurchase("RELATED-PO", d, 1)).ToList();
                var contracts = new[] { "RELATED-C1", "RELATED-C2" }.Select(n => new Contract { ContractNo = n, ContractName = n }).ToList();
                contracts.ForEach(c => session.Save(c));
                int first = NewAsset(3, "RELATED-MON1");
                int second = NewAsset(3, "RELATED-MON2");

                // GetAssetsForEdit with two IDs gives one model for both, and SaveAsset adds the
                // purchases and the first contract to each asset.
                AssetsEditModel both = assets.GetAssetsForEdit(new[] { first, second });
                both.AssociatedPurchases.Added.AddRange(lines.Select(l => l.PurchaseOrderDetailID));
                both.AssociatedContracts.Added.Add(new ContractPaymentTreeListModel { ContractID = contracts[0].ContractID });
                assets.SaveAsset(both);

                // The shared save leaves each asset's own name as it was.
                Assert.Equal("RELATED-MON2", assets.GetAssetForEdit(second).Name);
                Assert.Equal(lines.Select(l => l.PurchaseOrderDetailID), assets.GetPurchases(second, new ListChanges<int>()).Select(p => p.PurchaseOrderDetailID));
                // Removed in the ListChanges hides the first line from the result without changing
                // what is stored.
                Assert.Equal(new[] { lines[1].PurchaseOrderDetailID }, assets.GetPurchases(first, new ListChanges<int> { Removed = { lines[0].PurchaseOrderDetailID } }).Select(p => p.PurchaseOrderDetailID));
                // A null change set is accepted and returns only the stored contracts, while at
                // the later call an added pending contract joins the stored one.
                Assert.Equal(new[] { "RELATED-C1" }, assets.GetContractsAndRelatedPaymentSchedules(first, null).Select(c => c.ContractNo));
                // The contract side lists both assets that the shared save tied to it.
                Assert.Equal(new[] { "RELATED-MON1", "RELATED-MON2" }, WebHost.Resolve<ILogic>().Contract.GetRelatedAssets(contracts[0].ContractID, new ListChanges<int>()).Select(a => a.ShortDescription));
                var addSecond = new ListChanges<string, ContractPaymentTreeListModel>();
                addSecond.Added.Add(new ContractPaymentTreeListModel { ContractID = contracts[1].ContractID });
                Assert.Equal(new[] { "RELATED-C1", "RELATED-C2" }, assets.GetContractsAndRelatedPaymentSchedules(second, addSecond).Select(c => c.ContractNo));
                // The lower-case query matches the upper-case descriptions.
                Assert.Contains(assets.SearchPurchases("related-line"), p => p.PurchaseOrderDetailID == lines[1].PurchaseOrderDetailID);

                // One edit removes a purchase line, adds the second contract and makes second a
                // sub-asset of first, all saved by a single SaveAsset.
                AssetsEditModel single = assets.GetAssetForEdit(first);
                single.AssociatedPurchases.Removed.Add(lines[0].PurchaseOrderDetailID);
                single.AssociatedContracts.Added.Add(new ContractPaymentTreeListModel { ContractID = contracts[1].ContractID });
                single.SubAssets.Added.Add(second);
                assets.SaveAsset(single);
                Assert.Equal(new[] { lines[1].PurchaseOrderDetailID }, assets.GetPurchases(first, new ListChanges<int>()).Select(p => p.PurchaseOrderDetailID));
                Assert.Equal(new[] { "RELATED-C1", "RELATED-C2" }, assets.GetContractsAndRelatedPaymentSchedules(first, null).Select(c => c.ContractNo));
                Assert.Equal(new[] { "RELATED-MON2" }, assets.GetSubAssets(first, new ListChanges<int>()).Select(a => a.ShortDescription));

                // The licences of an asset are a fixed placeholder row in the asset service.
                Assert.Equal(new[] { "Test" }, assets.GetLicences(first, new ListChanges<int>()).Select(l => l.Name));
            }
        }

        [Fact]
        public void TheAssetTypeDropDownsListTheTypesByManagedState()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var all = WebHost.Resolve<AssetTypeRangeLookupStrategy>().Lookup();
                var managed = WebHost.Resolve<ManagedAssetTypeRangeLookupStrategy>().Lookup();
                var unmanaged = WebHost.Resolve<UnmanagedAssetTypeRangeLookupStrategy>().Lookup();
                var bitwise = WebHost.Resolve<ManagedAssetTypeWithBitwiseValueLookupStrategy>().Lookup();
                var similar = WebHost.Resolve<SimilarAssetTypeRangeLookupStrategy>();

                // The full list is the managed keys followed by the unmanaged ones, in that order.
                Assert.Equal(managed.Concat(unmanaged).Select(t => t.Key), all.Select(t => t.Key));
                Assert.Equal(new[] { "Laptop", "Mobile device", "Server", "Workstation" }, managed.Select(t => t.Value));
                Assert.Equal(new[] { "Monitor", "Network device", "Printer" }, unmanaged.Select(t => t.Value));
                // The bitwise lookup gives its keys in the same order as the managed names above.
                Assert.Equal(new object[] { 1024, 2048, 2, 1 }, bitwise.Select(t => t.Key));
                // The similar lookup reads the asset type from the metadata's model, so type 4
                // yields the unmanaged list and type 2 the managed one.
                Assert.Equal(unmanaged, similar.Lookup(Metadata(4)));
                Assert.Equal(managed, similar.Lookup(Metadata(2)));
            }
        }

        [Fact]
        public void TheHardwareAssetRightGrantsTheAssetFeaturesByPrivilege()
        {
            AccessRight right = new HardwareAssetAccessRight().GetAccessRight();

            // Each higher privilege keeps the lower one's features: write adds modify and create,
            // and private adds delete and configure.
            Assert.Equal(new[] { "CMAssets_list", "CMAssets_read" }, Granted(right, PrivilegeType.ReadOnly));
            Assert.Equal(new[] { "CMAssets_list", "CMAssets_read", "CMAssets_modify", "CMAssets_create" }, Granted(right, PrivilegeType.WritePublic));
            Assert.Equal(new[] { "CMAssets_list", "CMAssets_read", "CMAssets_modify", "CMAssets_create", "CMAssets_delete", "CMAssets_configure" }, Granted(right, PrivilegeType.Private));
        }

        /// <summary>
        /// Makes an asset of the type through the asset edit strategy.
        /// </summary>
        private static int NewAsset(int assetTypeID, string name, string serialNumber = null)
        {
            var strategy = WebHost.Resolve<AssetEditPersistenceStrategy>();
            AssetsEditModel asset = strategy.LoadEmpty(assetTypeID);
            asset.Name = name;
            asset.SerialNumber = serialNumber;
            strategy.Save(asset);
            // Returns the AssetId that Save sets, and the serial number stays null unless given.
            return asset.AssetId;
        }

        [Fact]
        public void LinkingInventoryMovesAnAssetOutOfTheAwaitingInventoryListAndUnlinkingMovesItBack()
        {
            using (WebHost.BeginRequest("admin", "CMAssets_create", "CMAssets_modify", "EntComputers_create"))
            {
                var assets = WebHost.Resolve<ILogic>().Assets;
                int asset = NewAsset(1, "AWAITING-WS1");
                int computer = NewComputer("AWAITING-PC1");
                // A new type 1 asset with no linked computer starts in the awaiting-inventory
                // list.
                Assert.Contains(assets.GetAwaitingInventoryAssets(), a => a.AssetID == asset);

                assets.LinkInventory(computer, asset);
                Assert.DoesNotContain(assets.GetAwaitingInventoryAssets(), a => a.AssetID == asset);

                assets.UnlinkInventory(computer);
                Assert.Contains(assets.GetAwaitingInventoryAssets(), a => a.AssetID == asset);
            }
        }

        [Fact]
        public void AnUpdateKeepsAnotherOperatorsChangesToPropertiesItLeftAlone()
        {
            // stale is loaded in the first request and saved in the third, after another request
            // has changed Note.
            AssetsEditModel stale;
            int asset;
            using (WebHost.BeginRequest("admin", "CMAssets_create", "CMAssets_modify"))
            {
                asset = NewAsset(4, "MERGE-PRN1");
                stale = WebHost.Resolve<AssetEditPersistenceStrategy>().Load(asset);
            }
            using (WebHost.BeginRequest("admin", "CMAssets_modify"))
            {
                var strategy = WebHost.Resolve<AssetEditPersistenceStrategy>();
                AssetsEditModel other = strategy.Load(asset);
                other.Note = "Second floor";
                strategy.Save(other);
            }
            using (WebHost.BeginRequest("admin", "CMAssets_modify"))
            {
                var strategy = WebHost.Resolve<AssetEditPersistenceStrategy>();
                stale.Name = "MERGE-PRN1-RENAMED";
                // stale still holds the old Note, yet the new Note survives this save, so the save
                // is expected to write only the properties stale changed.
                strategy.Save(stale);

                AssetsEditModel saved = strategy.Load(asset);
                Assert.Equal("MERGE-PRN1-RENAMED", saved.Name);
                Assert.Equal("Second floor", saved.Note);
            }
        }

        private static System.Web.Mvc.ModelMetadata Metadata(int assetTypeID)
        {
            // The model accessor returns the asset type ID as an int under the name "AssetTypeId",
            // which is what the similar lookup reads.
            return new System.Web.Mvc.ModelMetadata(new System.Web.Mvc.EmptyModelMetadataProvider(), null, () => assetTypeID, typeof(int), "AssetTypeId");
        }

        /// <summary>
        /// Makes a computer through the computer edit strategy.
        /// </summary>
        private static int NewComputer(string name, int computerTypeID = 1)
        {
            var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
            ComputerPropertiesModel computer = strategy.LoadEmpty(computerTypeID);
            computer.Name = name;
            strategy.Save(computer);
            // Returns the ComplianceComputerID that Save sets, and the computer type defaults to
            // 1.
            return computer.ComplianceComputerID;
        }
    }
}
