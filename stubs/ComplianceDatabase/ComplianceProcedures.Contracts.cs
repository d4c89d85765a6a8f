// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of contracts and the objects related to them, each
// computing its answer from the stored rows.
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.AssetContractGetAllByManyContractID
        /// </summary>
        public AssetContractCollection AssetContractGetAllByManyContractID(int[] contractIDs)
        {
            var ids = new HashSet<int>(contractIDs ?? new int[0]);
            var rows = new AssetContractCollection();
            rows.AddRange(m_Layer.GetXpoSession().Query<AssetContract>().Where(r => ids.Contains(r.ContractID)).OrderBy(r => r.AssetContractID));
            return rows;
        }

        /// <summary>
        /// dbo.AssetContractPaymentScheduleGetAllByManyAssetID
        /// </summary>
        public AssetContractPaymentScheduleCollection AssetContractPaymentScheduleGetAllByManyAssetID(int[] assetIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var ids = new HashSet<int>(assetIDs ?? new int[0]);
            var assetContractIDs = new HashSet<int>(session.Query<AssetContract>().Where(r => ids.Contains(r.AssetID)).Select(r => r.AssetContractID));
            var rows = new AssetContractPaymentScheduleCollection();
            rows.AddRange(session.Query<AssetContractPaymentSchedule>().Where(r => assetContractIDs.Contains(r.AssetContractID)).OrderBy(r => r.AssetContractPaymentScheduleID));
            return rows;
        }

        /// <summary>
        /// dbo.AssetContractPaymentScheduleRemoveByAssetIDContractID
        /// </summary>
        public void AssetContractPaymentScheduleRemoveByAssetIDContractID(int assetID, int contractID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var assetContractIDs = new HashSet<int>(session.Query<AssetContract>().Where(r => r.AssetID == assetID && r.ContractID == contractID).Select(r => r.AssetContractID));
            DeleteRows(session, session.Query<AssetContractPaymentSchedule>().Where(r => assetContractIDs.Contains(r.AssetContractID)));
        }

        /// <summary>
        /// dbo.SoftwareLicenseContractPaymentScheduleRemoveBySoftwareLicenseIDContractID
        /// </summary>
        public void SoftwareLicenseContractPaymentScheduleRemoveBySoftwareLicenseIDContractID(int softwareLicenseID, int contractID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var linkIDs = new HashSet<int>(session.Query<SoftwareLicenseContract>().Where(r => r.SoftwareLicenseID == softwareLicenseID && r.ContractID == contractID).Select(r => r.SoftwareLicenseContractID));
            DeleteRows(session, session.Query<SoftwareLicenseContractPaymentSchedule>().Where(r => linkIDs.Contains(r.SoftwareLicenseContractID)));
        }

        /// <summary>
        /// dbo.PaymentScheduleDeleteByManyPaymentScheduleID
        /// </summary>
        public void PaymentScheduleDeleteByManyPaymentScheduleID(int[] paymentScheduleIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var ids = new HashSet<int>(paymentScheduleIDs ?? new int[0]);
            DeleteRows(session, session.Query<AssetContractPaymentSchedule>().Where(r => r.PaymentScheduleID.HasValue && ids.Contains(r.PaymentScheduleID.Value)));
            DeleteRows(session, session.Query<SoftwareLicenseContractPaymentSchedule>().Where(r => ids.Contains(r.PaymentScheduleID)));
            DeleteRows(session, session.Query<PaymentSchedule>().Where(r => ids.Contains(r.PaymentScheduleID)));
        }

        /// <summary>
        /// dbo.PurchaseOrderDetailUpdateContract
        /// </summary>
        public void PurchaseOrderDetailUpdateContract(Dictionary<int, int> contractIDsByPurchaseOrderDetailID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (KeyValuePair<int, int> link in contractIDsByPurchaseOrderDetailID ?? new Dictionary<int, int>())
            {
                PurchaseOrderDetail detail = session.GetObjectByKey<PurchaseOrderDetail>(link.Key);
                if (detail != null)
                {
                    detail.ContractID = link.Value;
                    session.Save(detail);
                }
            }
        }

        /// <summary>
        /// dbo.PurchaseOrderDetailRemoveContract
        /// </summary>
        public void PurchaseOrderDetailRemoveContract(Dictionary<int, int> contractIDsByPurchaseOrderDetailID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (KeyValuePair<int, int> link in contractIDsByPurchaseOrderDetailID ?? new Dictionary<int, int>())
            {
                PurchaseOrderDetail detail = session.GetObjectByKey<PurchaseOrderDetail>(link.Key);
                if (detail != null && detail.ContractID == link.Value)
                {
                    detail.ContractIDNullable = null;
                    session.Save(detail);
                }
            }
        }

        private static void DeleteRows<T>(XpoSession session, IEnumerable<T> rows)
        {
            foreach (T row in rows.ToList())
            {
                session.Delete(row);
            }
        }
    }
}
