// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of hardware assets, each computing its answer from
// the stored rows.
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// The asset compliance status of a computer whose inventory made changes to its asset that wait for approval.
        /// </summary>
        private const int c_AssetChanged = 3;

        /// <summary>
        /// The asset compliance status of a computer whose asset agrees with its inventory.
        /// </summary>
        private const int c_AssetCompliant = 1;

        /// <summary>
        /// dbo.ComplianceComputerCreateAssetByComputerIDs: an asset of the type for each computer that is no asset's
        /// inventory yet, described from the computer's inventory and linked to it.
        /// </summary>
        public void ComplianceComputerCreateAssetByComputerIDs(int[] complianceComputerIDs, int assetTypeID, string createdBy, string updatedBy)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (int id in complianceComputerIDs)
            {
                ComplianceComputer computer = session.GetObjectByKey<ComplianceComputer>(id);
                if (computer == null || computer.AssetID != 0)
                {
                    continue;
                }
                var asset = new Asset
                {
                    AssetTypeID = assetTypeID,
                    ShortDescription = computer.ComputerName,
                    SerialNumber = computer.SerialNoNullable,
                    Manufacturer = computer.ManufacturerNullable,
                    ModelNo = computer.ModelNo,
                    InventoryDate = computer.InventoryDate,
                    InventoryAgent = computer.InventorySource,
                    AssetStatusID = 1,
                    AcquisitionModeID = 1,
                    AssetWarrantyTypeID = 1,
                    ChargeBackPeriodID = 1,
                    EndOfLifeReasonID = 1,
                    LeasePeriodTypeID = 1,
                    LeaseEndReasonID = 1,
                    LocationID = computer.LocationIDNullable,
                    BusinessUnitID = computer.BusinessUnitIDNullable,
                    CostCenterID = computer.CostCenterIDNullable,
                    CategoryID = computer.CategoryIDNullable,
                    AssignToUserIDNullable = computer.AssignedUserIDNullable,
                    CreationUser = createdBy,
                    CreationDate = DateTime.Now,
                    UpdatedUser = updatedBy,
                    UpdatedDate = DateTime.Now
                };
                session.Save(asset);
                computer.AssetID = asset.AssetID;
                session.Save(computer);
                session.Save(new ComplianceHistory { ObjectType = "Asset", ObjectID = asset.AssetID, Action = "Created", HistoryDate = DateTime.Now, OperatorLogin = createdBy });
            }
        }

        /// <summary>
        /// dbo.AssetGetMany: the asset rows with the IDs.
        /// </summary>
        public AssetCollection AssetGetMany(int[] assetIDs)
        {
            var assets = new AssetCollection();
            assets.AddRange(m_Layer.GetXpoSession().Query<Asset>().Where(a => assetIDs.Contains(a.AssetID)));
            return assets;
        }

        /// <summary>
        /// dbo.AssetPurchaseOrderLinkAnAssetToManyPOLines: links the asset to each purchase order line it is not linked to yet.
        /// </summary>
        public void AssetPurchaseOrderLinkAnAssetToManyPOLines(int assetID, int[] purchaseOrderDetailIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (int id in purchaseOrderDetailIDs.Distinct())
            {
                if (!session.Query<AssetPurchaseOrderDetail>().Any(l => l.AssetID == assetID && l.PurchaseOrderDetailID == id))
                {
                    session.Save(new AssetPurchaseOrderDetail { AssetID = assetID, PurchaseOrderDetailID = id });
                }
            }
        }

        /// <summary>
        /// dbo.AssetPurchaseOrderUnlinkAnAssetFromManyPOLines: removes the asset's links to the purchase order lines.
        /// </summary>
        public void AssetPurchaseOrderUnlinkAnAssetFromManyPOLines(int assetID, int[] purchaseOrderDetailIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (AssetPurchaseOrderDetail link in session.Query<AssetPurchaseOrderDetail>().Where(l => l.AssetID == assetID && purchaseOrderDetailIDs.Contains(l.PurchaseOrderDetailID)).ToList())
            {
                session.Delete(link);
            }
        }

        /// <summary>
        /// dbo.AssetUpdateComplianceStatusForComputerID: the computer's asset is changed while a change of its inventory
        /// waits for approval, else compliant.
        /// </summary>
        public void AssetUpdateComplianceStatusForComputerID(int complianceComputerID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            ComplianceComputer computer = session.GetObjectByKey<ComplianceComputer>(complianceComputerID);
            if (computer == null)
            {
                return;
            }
            bool waiting = session.Query<ComplianceHistory>().Any(h => h.ComplianceComputerID == complianceComputerID && h.NeedsApproval);
            computer.AssetComplianceStatusIDNullable = waiting ? c_AssetChanged : c_AssetCompliant;
            session.Save(computer);
        }

        /// <summary>
        /// dbo.AssetAcceptAllChangesByComputerID: no change of the computer's inventory waits for approval any more.
        /// </summary>
        public void AssetAcceptAllChangesByComputerID(int complianceComputerID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (ComplianceHistory change in session.Query<ComplianceHistory>().Where(h => h.ComplianceComputerID == complianceComputerID && h.NeedsApproval).ToList())
            {
                change.NeedsApproval = false;
                session.Save(change);
            }
            AssetUpdateComplianceStatusForComputerID(complianceComputerID);
        }
    }
}
