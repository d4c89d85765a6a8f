/*
 * Maps a purchase order line between its database row and the property adapter that edits it.
 * GetPropertyAdapter builds a new row or copies the stored one, then loads the order, lookup
 * objects, custom properties, access rights and choice lists into the adapter. Save takes the
 * adapter back. It snapshots the stored values of the columns in s_Columns, copies adapter values
 * into the row, saves it and writes one history entry per changed column. It then saves custom
 * property values, entitlement transactions to linked licences and asset links under the line's
 * ID. Both work through the session from the database layer, which the history writer shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves purchase order lines through their property adapters, with their custom property values and
    /// their linked licences and assets, and records their history.
    /// </summary>
    public class PurchaseOrderDetailPersistence
    {
        /// <summary>
        /// The line's columns that its history records.
        /// </summary>
        private static readonly string[] s_Columns =
        {
            "SequenceNumber", "PurchaseOrderDetailTypeID", "PurchaseOrderDetailStatusID", "ItemDescription", "LicensePartNo",
            "Quantity", "QuantityPerUnit", "MaintenanceOrServiceAgreement", "ContractIDNullable", "PublisherIDNullable",
            "EffectiveDateNullable", "ExpiryDateNullable", "UnitPrice", "SalesTax", "ShippingAndHandling", "TotalPrice",
            "ShippingDate", "ShippingLocationID", "InvoiceNo", "InvoiceDateNullable", "MSSelectPoolID", "MSSelectPoints", "Comments",
            "LocationID", "BusinessUnitID", "CostCenterID", "RequestNo", "RequestDate", "RequestedByIDNullable",
            "AuthorizedByIDNullable", "ProcessedByIDNullable"
        };

        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public PurchaseOrderDetailPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "PurchaseOrderDetail");
        }

        /// <summary>
        /// The properties of the purchase order line, or those of a new line where no key is given.
        /// </summary>
        /// <param name="purchaseOrderID">The purchase order of a new line; 0 for a line of a new order.</param>
        /// <param name="nextInOrder">Whether a new line takes the next sequence number of its purchase order.</param>
        /// <param name="purchaseOrderDetailID">The line to load; 0 for a new line.</param>
        public PurchaseOrderDetailPropertyAdapter GetPropertyAdapter(int purchaseOrderID, bool nextInOrder, int purchaseOrderDetailID = 0)
        {
            PurchaseOrderDetail detail;
            // Key 0 makes a new line, with sequence 1 unless it is to follow the order's other
            // lines.
            if (purchaseOrderDetailID == 0)
            {
                detail = new PurchaseOrderDetail { PurchaseOrderID = purchaseOrderID, SequenceNumber = 1 };
                if (nextInOrder && purchaseOrderID != 0)
                {
                    detail.SequenceNumber = m_Session.Query<PurchaseOrderDetail>().Where(d => d.PurchaseOrderID == purchaseOrderID)
                        .Select(d => d.SequenceNumber).DefaultIfEmpty(0).Max() + 1;
                }
            }
            else
            {
                // The adapter edits a copy, so the session's row keeps its stored values until
                // Save.
                detail = Copy(GetDetail(purchaseOrderDetailID));
            }
            // A line of no order gets an empty order rather than a lookup.
            PurchaseOrder order = detail.PurchaseOrderID == 0 ? new PurchaseOrder() : PurchaseOrderPersistence.GetPurchaseOrder(m_Session, detail.PurchaseOrderID);

            // All custom property definitions are passed, but values only for a stored line, so a
            // new line gets none.
            var adapter = new PurchaseOrderDetailPropertyAdapter(order, detail,
                m_Session.Query<PurchaseOrderDetailProperty>().ToList(),
                m_Session.Query<PurchaseOrderDetailPropertyValue>().Where(v => detail.PurchaseOrderDetailID != 0 && v.PurchaseOrderDetailID == detail.PurchaseOrderDetailID).ToList());

            // Writing needs the create right for a new line and the modify right for a stored one;
            // otherwise the adapter is read-only.
            adapter.AccessAllowed = ComplianceRights.HasAccess("CMPurchaseOrders", new[] { detail.PurchaseOrderDetailID == 0 ? "create" : "modify" })
                ? PropertyAdapterAccess.Read | PropertyAdapterAccess.Write
                : PropertyAdapterAccess.Read;
            // Vendor, publisher and contract are null where the row names none or the ID matches
            // no row.
            adapter.Vendor = order.VendorID == null ? null : m_Session.Query<Vendor>().FirstOrDefault(v => v.VendorID == order.VendorID);
            adapter.Publisher = detail.PublisherIDNullable == null ? null : m_Session.Query<Vendor>().FirstOrDefault(v => v.VendorID == detail.PublisherIDNullable);
            adapter.Contract = detail.ContractIDNullable == null ? null : m_Session.Query<Contract>().FirstOrDefault(c => c.ContractID == detail.ContractIDNullable);
            // The shipping location is found by its tree key string, unlike the three groups
            // below, which are found by numeric ID.
            adapter.ShippingLocation = String.IsNullOrEmpty(detail.ShippingLocationID) ? null : m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupExID == detail.ShippingLocationID);
            // Group gives an empty group with ID 0 where none is set or found, so these are never
            // null.
            adapter.Location = Group(detail.LocationID);
            adapter.Department = Group(detail.BusinessUnitID);
            adapter.CostCenter = Group(detail.CostCenterID);
            // User gives an empty UserInfo for no ID, and one with only the ID where no such user
            // is found.
            adapter.Requestor = User(detail.RequestedByIDNullable);
            adapter.AuthorizedBy = User(detail.AuthorizedByIDNullable);
            adapter.ProcessedBy = User(detail.ProcessedByIDNullable);
            // No pool, or an unknown one, gives an empty name info.
            adapter.MSSelectPool = detail.MSSelectPoolID == null ? new NameIDInfoI18N()
                : m_Session.Query<MSSelectPoolI18N>().Where(p => p.MSSelectPoolID == detail.MSSelectPoolID)
                    .Select(p => new NameIDInfoI18N(p.MSSelectPoolID, p.ResourceName, p.DefaultValue)).FirstOrDefault() ?? new NameIDInfoI18N();
            adapter.PurchaseOrderDetailStatusCollection.AddRange(m_Session.Query<PurchaseOrderDetailStatus>().ToList()
                .Select(s => new NameIDInfoI18N(s.PurchaseOrderDetailStatusID, s.ResourceName, s.DefaultValue)));
            adapter.PurchaseOrderDetailTypeCollection.AddRange(m_Session.Query<PurchaseOrderDetailType>().ToList()
                .Select(t => new NameIDInfoI18N(t.PurchaseOrderDetailTypeID, t.ResourceName, t.DefaultValue)));
            return adapter;
        }

        /// <summary>
        /// Creates the line where the key is 0, else writes the adapter's row over the stored one, identifying the SKU
        /// whose part number the line names; writes the changed
        /// custom property values, linked licences and linked assets, and records the changes in the line's history.
        /// Runs in the caller's transaction.
        /// </summary>
        /// <returns>The line's ID.</returns>
        public int Save(ref PurchaseOrderDetailPropertyAdapter adapter, int purchaseOrderDetailID = 0)
        {
            Ensure.ArgumentNotNull("adapter", adapter);
            PurchaseOrderDetail detail = adapter.PurchaseOrderDetail;
            // A line is new only where both its row and the argument have ID 0; a non-zero
            // argument picks the stored row to replace.
            bool isNew = detail.PurchaseOrderDetailID == 0 && purchaseOrderDetailID == 0;
            PurchaseOrderDetail stored = isNew ? null : GetDetail(purchaseOrderDetailID != 0 ? purchaseOrderDetailID : detail.PurchaseOrderDetailID);
            // Old values are read before the row changes, for the comparison after the save.
            Dictionary<string, object> oldValues = s_Columns.ToDictionary(c => c, c => stored == null ? null : ColumnValue(stored, c));

            // The line follows the adapter's order, whose ID replaces the one the row held.
            detail.PurchaseOrderID = adapter.PurchaseOrder.PurchaseOrderID;
            // The part number is trimmed and matched exactly against SKUs; no match clears the SKU
            // ID.
            SoftwareSku sku = String.IsNullOrEmpty(detail.LicensePartNo) ? null : m_Session.Query<SoftwareSku>().FirstOrDefault(s => s.SKU == detail.LicensePartNo.Trim());
            detail.SoftwareSkuIDNullable = sku == null ? (int?)null : sku.SoftwareSkuID;
            // Each money value is split into its amount and its currency rate ID.
            detail.UnitPrice = adapter.UnitPrice.Value;
            detail.UnitPriceRateID = adapter.UnitPrice.CurrencyRateID;
            detail.SalesTax = adapter.SalesTax.Value;
            detail.SalesTaxRateID = adapter.SalesTax.CurrencyRateID;
            detail.ShippingAndHandling = adapter.ShippingAndHandling.Value;
            detail.ShippingAndHandlingRateID = adapter.ShippingAndHandling.CurrencyRateID;
            detail.TotalPrice = adapter.TotalPrice.Value;
            detail.TotalPriceRateID = adapter.TotalPrice.CurrencyRateID;
            // A pool ID of 0 means none.
            detail.MSSelectPoolID = adapter.MSSelectPool == null || adapter.MSSelectPool.ID == 0 ? (int?)null : adapter.MSSelectPool.ID;
            // Groups go back from tree key to numeric ID; GroupID gives null for no key or an
            // unknown one.
            detail.LocationID = GroupID(adapter.Location);
            detail.BusinessUnitID = GroupID(adapter.Department);
            detail.CostCenterID = GroupID(adapter.CostCenter);
            if (isNew)
            {
                detail.CreationUser = ComplianceHistoryWriter.OperatorLogin;
                detail.CreationDate = DateTime.Now;
            }
            // Update fields are set on every save, creation fields only on the first.
            detail.UpdatedUser = ComplianceHistoryWriter.OperatorLogin;
            detail.UpdatedDate = DateTime.Now;
            // Where the adapter holds a copy rather than the stored object, the stored row is
            // deleted and the copy saved under its ID, so the copy takes the row's place.
            if (stored != null && !ReferenceEquals(stored, detail))
            {
                detail.PurchaseOrderDetailID = stored.PurchaseOrderDetailID;
                m_Session.Delete(stored);
            }
            m_Session.Save(detail);

            if (isNew)
            {
                // A new line gets a single Created entry instead of one entry per column.
                m_History.Write(detail.PurchaseOrderDetailID, "Created");
            }
            else
            {
                foreach (string column in s_Columns)
                {
                    object newValue = ColumnValue(detail, column);
                    // Equals compares boxed values by value: Quantity changed from 5 to 8 writes
                    // one entry from 5 to 8, while an unchanged 5 writes nothing.
                    if (!Equals(oldValues[column], newValue))
                    {
                        m_History.Write(detail.PurchaseOrderDetailID, "Updated", column, oldValues[column], newValue);
                    }
                }
            }

            // Child rows are keyed by the line's ID as it stands after the save.
            CustomPropertyValueRows.Save(m_Session, adapter.PurchaseOrderDetailPropertyValueCollection, "PurchaseOrderDetailID", detail.PurchaseOrderDetailID, "PurchaseOrderDetailPropertyID");
            SaveRelatedLicenses(detail, adapter.RelatedLicenses);
            SaveRelatedAssets(detail.PurchaseOrderDetailID, adapter.RelatedAssetsFromChild);
            return detail.PurchaseOrderDetailID;
        }

        private PurchaseOrderDetail GetDetail(int purchaseOrderDetailID)
        {
            PurchaseOrderDetail detail = m_Session.Query<PurchaseOrderDetail>().FirstOrDefault(d => d.PurchaseOrderDetailID == purchaseOrderDetailID);
            if (detail == null)
            {
                throw new ArgumentException("There is no purchase order line " + purchaseOrderDetailID + ".", "purchaseOrderDetailID");
            }
            return detail;
        }

        /// <summary>
        /// A copy of the stored row, for the adapter to change until it is saved.
        /// </summary>
        private static PurchaseOrderDetail Copy(PurchaseOrderDetail stored)
        {
            // Only properties declared on PurchaseOrderDetail itself are copied, not those of its
            // base types.
            return RowCopy.Of(stored, p => p.DeclaringType == typeof(PurchaseOrderDetail));
        }

        private static object ColumnValue(PurchaseOrderDetail detail, string column)
        {
            // Each name in s_Columns has to be a public property of the row; a name without one
            // makes GetProperty return null.
            return typeof(PurchaseOrderDetail).GetProperty(column).GetValue(detail);
        }

        private GroupEx Group(int? groupID)
        {
            return (groupID == null ? null : m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupID == groupID)) ?? new GroupEx(0);
        }

        /// <summary>
        /// The ID of the group that the adapter names by its tree key; null for none.
        /// </summary>
        private int? GroupID(GroupEx group)
        {
            // The adapter's group carries only its tree key; the stored group with that key gives
            // the ID.
            if (group == null || String.IsNullOrEmpty(group.GroupExID))
            {
                return null;
            }
            GroupEx stored = m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupExID == group.GroupExID);
            return stored == null ? (int?)null : stored.GroupID;
        }

        private UserInfo User(int? complianceUserID)
        {
            if (complianceUserID == null)
            {
                return new UserInfo();
            }
            ComplianceUser user = m_Session.Query<ComplianceUser>().FirstOrDefault(u => u.ComplianceUserID == complianceUserID);
            // A user ID with no stored user still yields its ID, without domain or name.
            return user == null ? new UserInfo(complianceUserID.Value) : new UserInfo(complianceUserID.Value) { Domain = user.Domain, UserName = user.UserName };
        }

        /// <summary>
        /// Writes the licences linked to the line: a removed link drops its transaction; any other link makes or updates
        /// the line's accepted transaction to the licence with the number of entitlements given.
        /// </summary>
        private void SaveRelatedLicenses(PurchaseOrderDetail detail, IEnumerable<PODetailLicenseTransactionInfo> licenses)
        {
            // A null list leaves the links as stored; a link is deleted only when it comes marked
            // Removed.
            if (licenses == null)
            {
                return;
            }
            // Links without a licence are skipped.
            foreach (PODetailLicenseTransactionInfo license in licenses.Where(l => l.SoftwareLicenseID != 0))
            {
                // The link's own transaction ID is used where it has one; otherwise the line's
                // accepted transaction to that licence is looked up.
                EntitlementTransaction transaction = m_Session.Query<EntitlementTransaction>().FirstOrDefault(t =>
                    (license.EntitlementTransactionID != 0 && t.EntitlementTransactionID == license.EntitlementTransactionID)
                    || (license.EntitlementTransactionID == 0 && t.PurchaseOrderDetailID == detail.PurchaseOrderDetailID && t.SoftwareLicenseIDNullable == license.SoftwareLicenseID
                        && t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted));
                if (license.ModifyState == DatabaseObject.ModifyStates.Removed)
                {
                    if (transaction != null)
                    {
                        m_Session.Delete(transaction);
                        // History records the removed quantity as going to null.
                        m_History.Write(detail.PurchaseOrderDetailID, "Updated", "SoftwareLicense " + license.SoftwareLicenseID, transaction.Quantity, null);
                    }
                    continue;
                }
                // Quantity takes the first of a non-zero entitlement count, the default and the
                // line's quantity. Example: count 0, default null and line quantity 20 give 20.
                int quantity = license.EntitlementCount != 0 ? license.EntitlementCount : license.EntitlementDefaultNullable ?? detail.Quantity;
                // Where none is found, a new accepted transaction from this line to the licence is
                // made.
                transaction = transaction ?? EntitlementTransaction.Accepted(detail.PurchaseOrderDetailID, license.SoftwareLicenseID);
                int oldQuantity = transaction.Quantity;
                transaction.Quantity = quantity;
                transaction.Adjustment = quantity;
                m_Session.Save(transaction);
                if (oldQuantity != quantity)
                {
                    m_History.Write(detail.PurchaseOrderDetailID, "Updated", "SoftwareLicense " + license.SoftwareLicenseID, oldQuantity, quantity);
                }
            }
        }

        private void SaveRelatedAssets(int purchaseOrderDetailID, IEnumerable<AssetInfo> assets)
        {
            if (assets == null)
            {
                return;
            }
            foreach (AssetInfo info in assets)
            {
                // Assets that cannot be found are skipped.
                Asset asset = m_Session.Query<Asset>().FirstOrDefault(a => a.AssetID == info.AssetID);
                if (asset == null)
                {
                    continue;
                }
                // A removed link clears the asset's line; any other state links the asset to this
                // line.
                asset.PurchaseOrderDetailID = info.ModifyState == DatabaseObject.ModifyStates.Removed ? (int?)null : purchaseOrderDetailID;
                m_Session.Save(asset);
            }
        }
    }
}
