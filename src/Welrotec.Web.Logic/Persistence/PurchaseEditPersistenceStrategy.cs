/*
 * Loads, creates and updates purchase order line items by translating between the web edit model
 * and the compliance layer's purchase order and detail property adapters. Reads call MapToModel on
 * a freshly loaded detail adapter; writes open a session transaction, resolve or save the purchase
 * order header, map the model back through MapToAdapter, save the detail and commit explicitly.
 * Updates and transfers rebuild a model from the stored row and pass it to Concurrency.TryMerge,
 * and throw when that merge fails. Licenses, assets, documents and custom properties are carried
 * as change sets on the model and converted into adapter collections during mapping. Currency
 * totals are recomputed from the adapter's cost parts, fetching any exchange rates they lack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;

using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Common.Logging;
using Welrotec.Web.Logic.Services.SystemSettings;

namespace Welrotec.Web.Logic.Persistence
{
    public class PurchaseEditPersistenceStrategy : DynamicPersistenceStrategy<PurchaseEditModel>
    {
        /// <summary>
        /// Used for two things in this class: converting stored creation and update times to the
        /// operator time zone, and supplying the default currency rate thunk when posted prices are
        /// written back.
        /// </summary>
        private ISystemSettingsService m_systemSettings;
        /// <summary>
        /// Shared by all instances; only CalculateTotal writes to it, and only when exchange rates
        /// are missing.
        /// </summary>
        private static readonly ILogger m_Log = LogManager.GetLogger<PurchaseEditPersistenceStrategy>();

        /// <summary>
        /// The settings service is passed to Ensure.ArgumentNotNull before it is stored, because
        /// MapToModel and MapToAdapter both dereference it.
        /// </summary>
        public PurchaseEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings) : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("system settings", systemSettings);
            m_systemSettings = systemSettings;
        }

        /// <inheritdoc />
        protected override PurchaseEditModel LoadEmptyCore(int? type)
        {
            // The type argument is not used; an adapter for purchase order 0 is mapped so that the
            // defaults MapToModel applies, such as a quantity of 1, appear on the blank model.
            PurchaseOrderDetailPersistence persistence = new PurchaseOrderDetailPersistence(DatabaseLayer);
            PurchaseOrderDetailPropertyAdapter propertyAdapter = persistence.GetPropertyAdapter(0, false);
            var model = new PurchaseEditModel();

            MapToModel(propertyAdapter, model);
            return model;
        }

        /// <inheritdoc />
        protected override PurchaseEditModel LoadCore(int key)
        {
            PurchaseOrderDetailPersistence persistence = new PurchaseOrderDetailPersistence(DatabaseLayer);
            // The key is the purchase order detail ID; the header ID comes back on the adapter and
            // is used on the next line.
            PurchaseOrderDetailPropertyAdapter propertyAdapter = persistence.GetPropertyAdapter(0, false, key);
            var model = new PurchaseEditModel();
            // The line count is set before mapping; MapToModel does not write LineItemCount, so
            // the value survives the mapping.
            model.PurchaseOrder.LineItemCount = DatabaseLayer.PurchaseOrderDetail.GetAllByPurchaseOrderID(propertyAdapter.PurchaseOrder.PurchaseOrderID).Count;
            MapToModel(propertyAdapter, model);
            // Only LoadCore attaches alerts; the other model builders here leave Notifications
            // unset.
            LoadNotifications(model);
            return model;
        }

        /// <summary>
        /// Creates a purchase edit model for a new line item of the given purchase order.
        /// </summary>
        public PurchaseEditModel CreatePurchaseEditModelForPO(int purchaseOrderID)
        {
            // The model is first filled with empty defaults and then mapped again from an adapter
            // bound to the given order, so header fields from that order overwrite the blank ones
            // while fields that adapter leaves alone keep their defaults.
            PurchaseEditModel model = LoadEmptyCore(null);
            PurchaseOrderDetailPersistence persistence = new PurchaseOrderDetailPersistence(DatabaseLayer);
            var propertyAdapter = persistence.GetPropertyAdapter(purchaseOrderID, true);

            // Counts the order's existing detail rows, so an order with three lines reports 3 for
            // the new line's model.
            model.PurchaseOrder.LineItemCount = DatabaseLayer.PurchaseOrderDetail.GetAllByPurchaseOrderID(purchaseOrderID).Count;
            MapToModel(propertyAdapter, model);

            return model;
        }

        /// <inheritdoc />
        protected override void CreateCore(PurchaseEditModel model)
        {
            // Every write in this block shares one transaction, and the only commit is
            // ExplicitCommitTransaction at the end, so an exception before that point leaves that
            // call unreached.
            using (var dbTransaction = Session.DoTransaction(System.Data.IsolationLevel.Unspecified))
            {
                var poColl = DatabaseLayer.PurchaseOrder.GetAllByNo(model.PurchaseOrder.PurchaseOrderNumber);

                // Purchase order numbers are matched through GetAllByNo; when several orders share
                // the number, the first one returned is used and the rest are ignored.
                PurchaseOrder po = poColl.Count > 0 ? poColl[0] : null;

                if (po == null)
                {
                    po = new PurchaseOrder();
                    po.PurchaseOrderNo = model.PurchaseOrder.PurchaseOrderNumber;
                    // A missing purchase date is stored as DateTime.MinValue here, whereas
                    // UpdateCore and Transfer pass the nullable date through unchanged.
                    po.PurchaseOrderDate =
                        model.PurchaseOrder.PurchaseDate.HasValue ? model.PurchaseOrder.PurchaseDate.Value : DateTime.MinValue;
                    // Only a positive supplier ID becomes a vendor link; null, 0 or a negative ID
                    // all store no vendor.
                    po.VendorIDNullable = (model.PurchaseOrder.SupplierID != null && model.PurchaseOrder.SupplierID > 0) ? (int?)model.PurchaseOrder.SupplierID : null;

                    po.CreationUser = ComplianceIdentity.UserName;
                    // The ID returned by Save is written back so the detail adapter below is bound
                    // to the new header.
                    po.PurchaseOrderID = DatabaseLayer.PurchaseOrder.Save(po);
                }

                var persistence = new PurchaseOrderDetailPersistence(DatabaseLayer);
                var adapter = persistence.GetPropertyAdapter(po.PurchaseOrderID, false);
                MapToAdapter(model, adapter);
                // The saved detail ID is copied back onto the model; the adapter is passed by ref,
                // so the later calls see whatever Save put in it.
                model.PurchaseOrderDetailID = persistence.Save(ref adapter);


                // Documents are attached to the purchase order header ID, not to the detail row,
                // with the PurchaseOrder owner type.
                UpdateDocuments(adapter.PurchaseOrder.PurchaseOrderID, model);
                // Runs after the detail save so the PurchaseOrderDetail passed in is the one
                // returned through the ref adapter.
                UpdateRelatedEntitlementTransactions(model, adapter.PurchaseOrder, adapter.PurchaseOrderDetail);

                Session.ExplicitCommitTransaction();
            }
        }

        /// <inheritdoc />
        protected override void UpdateCore(int key, PurchaseEditModel model)
        {
            using (var dbTransaction = Session.DoTransaction(System.Data.IsolationLevel.Unspecified))
            {
                var poPersistence = new PurchaseOrderPersistence(DatabaseLayer);
                // The header is loaded by the ID carried on the model, not by the purchase order
                // number, so editing the number renames this order rather than moving the line to
                // another one.
                var poAdapter = poPersistence.GetPropertyAdapter(model.PurchaseOrder.PurchaseOrderID);

                poAdapter.PurchaseOrderNo = model.PurchaseOrder.PurchaseOrderNumber;
                poAdapter.PurchaseOrderDate = model.PurchaseOrder.PurchaseDate;
                poAdapter.PurchaseOrder.VendorIDNullable = (model.PurchaseOrder.SupplierID != null && model.PurchaseOrder.SupplierID > 0) ? (int?)model.PurchaseOrder.SupplierID : null;

                // The header is saved inside the same transaction before the line item is checked
                // or merged.
                poPersistence.Save(ref poAdapter, model.PurchaseOrder.PurchaseOrderID);

                var detailPersistence = new PurchaseOrderDetailPersistence(DatabaseLayer);
                // Reloads the stored detail row so it can be compared with what the client posted.
                var detailAdapter = detailPersistence.GetPropertyAdapter(model.PurchaseOrder.PurchaseOrderID, true, model.PurchaseOrderDetailID);

                // Detect concurencny conflict if any.
                PurchaseEditModel currentModel = new PurchaseEditModel();
                MapToModel(detailAdapter, currentModel);
                // EnsureAllowed receives false when the stored row maps as read-only, i.e. when
                // the adapter does not grant exactly read and write.
                EnsureAllowed(!currentModel.IsReadOnly);
                List<ConcurrencyConflict> conflicts;
                // The posted model is passed as both of the first two arguments and currentModel
                // holds the stored state; the conflicts list is not read afterwards.
                if (Concurrency.TryMerge(model, model, currentModel, out conflicts))
                {
                    MapToAdapter(model, detailAdapter);
                    detailPersistence.Save(ref detailAdapter, key);

                    UpdateDocuments(detailAdapter.PurchaseOrder.PurchaseOrderID, model);
                    UpdateRelatedEntitlementTransactions(model, detailAdapter.PurchaseOrder, detailAdapter.PurchaseOrderDetail);

                    // Unlike CreateCore, an update also persists the model's notification changes
                    // before committing.
                    UpdateNotifications(model);

                    Session.ExplicitCommitTransaction();
                }
                else
                {
                    // A failed merge ends the method here, before ExplicitCommitTransaction is
                    // reached.
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
        }


        private void FillPurchasetDocuments(PurchaseOrderDetailPropertyAdapter adapter, PurchaseEditModel model)
        {
            // When the model has no document changes, RelatedDocuments on the adapter is not
            // assigned here.
            if (model.DocumentChanges.HasChanges())
            {
                DocumentCommonHelper helper = new DocumentCommonHelper(DatabaseLayer);
                // Uses the adapter's header ID, so the documents are tied to the purchase order
                // that owns this line item.
                adapter.RelatedDocuments = helper.RelatedDocuments(model.DocumentChanges, DocumentOwnerObjectType.PurchaseOrder, adapter.PurchaseOrderID);
            }
        }

        private void UpdateDocuments(int purchaeOderId, PurchaseEditModel model)
        {
            DocumentCommonHelper helper = new DocumentCommonHelper(DatabaseLayer);
            // Called after the detail save in both CreateCore and UpdateCore, regardless of
            // whether the change set has entries.
            helper.UpdateDocuments(model.DocumentChanges, DocumentOwnerObjectType.PurchaseOrder, purchaeOderId);
        }



        /// <summary>
        /// Creating purchases from license lot. 
        /// </summary>
        public void Transfer(PurchaseEditModel model)
        {
            using (var dbTransaction = Session.DoTransaction(System.Data.IsolationLevel.Unspecified))
            {
                // When several orders share the number, the one with the latest CreationDate is
                // reused.
                var po = DatabaseLayer.PurchaseOrder.GetAllByNo(model.PurchaseOrder.PurchaseOrderNumber)
                    .OrderByDescending(order => order.CreationDate).FirstOrDefault();

                if (po != null)
                {
                    // Reusing an order only rewrites the model's header ID; the existing order's
                    // date and vendor are not touched.
                    model.PurchaseOrder.PurchaseOrderID = po.PurchaseOrderID;
                }
                else
                {
                    var poPersistence = new PurchaseOrderPersistence(DatabaseLayer);
                    // Key 0 requests a new header adapter, and the save below passes 0 as well, so
                    // a new purchase order row is created.
                    var poAdapter = poPersistence.GetPropertyAdapter(0);

                    poAdapter.PurchaseOrderNo = model.PurchaseOrder.PurchaseOrderNumber;
                    poAdapter.PurchaseOrderDate = model.PurchaseOrder.PurchaseDate;
                    poAdapter.PurchaseOrder.VendorIDNullable = (model.PurchaseOrder.SupplierID != null && model.PurchaseOrder.SupplierID > 0) ? (int?)model.PurchaseOrder.SupplierID : null;


                    model.PurchaseOrder.PurchaseOrderID = poPersistence.Save(ref poAdapter, 0);
                }

                var detailPersistence = new PurchaseOrderDetailPersistence(DatabaseLayer);
                // The adapter is loaded by the model's detail ID, which lets a transfer either
                // fill a new line or overwrite an existing one.
                var detailAdapter = detailPersistence.GetPropertyAdapter(model.PurchaseOrder.PurchaseOrderID, true, model.PurchaseOrderDetailID);

                // Detect concurencny conflict if any.
                PurchaseEditModel currentModel = new PurchaseEditModel();
                MapToModel(detailAdapter, currentModel);
                // Unlike UpdateCore, no EnsureAllowed check runs before this merge.
                List<ConcurrencyConflict> conflicts;
                if (Concurrency.TryMerge(model, model, currentModel, out conflicts))
                {
                    MapToAdapter(model, detailAdapter);
                    // A newly created order gets sequence number 1; for a reused order the next
                    // number comes from the database procedure, e.g. an order whose lines are
                    // numbered 1 and 2 would expect 3.
                    detailAdapter.SequenceNumber = (po == null) ? 1 : DatabaseLayer.Procedures.GetNextSequenceNumberForPurchaseOrderLine(po.PurchaseOrderID);

                    detailPersistence.Save(ref detailAdapter, model.PurchaseOrderDetailID);
                    // A transfer saves no document or entitlement-transaction changes; only the
                    // detail row and notifications are written.
                    UpdateNotifications(model);

                    Session.ExplicitCommitTransaction();
                }
                else
                {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
        }

        #region model mapping

        /// <summary>
        /// Maps the <see cref="PurchaseOrderPropertyAdapter"/> to the <see cref="PurchaseEditModel"/>.
        /// </summary>
        protected virtual void MapToModel(PurchaseOrderPropertyAdapter adapter, PurchaseOrderEditModel model)
        {
            // The current user has write access if no access bits are missing.
            model.IsReadOnly = (adapter.AccessAllowed != (PropertyAdapterAccess.Read | PropertyAdapterAccess.Write));
            // The IsReadOnly test above requires the access value to equal Read and Write exactly,
            // so Read alone, or any other combination, makes the model read-only.
            model.PurchaseOrderID = adapter.PurchaseOrderID;

            model.PurchaseOrderNumber = adapter.PurchaseOrder.PurchaseOrderNo;
            model.PurchaseDate = adapter.PurchaseOrderDate;
            model.Supplier = adapter.Vendor != null ? adapter.Vendor.VendorName : null;
            model.SupplierID = adapter.Vendor == null ? (int?)null : adapter.Vendor.VendorID;
        }

        /// <summary>
        /// Maps the <see cref="PurchaseOrderDetailPropertyAdapter"/> to the <see cref="PurchaseEditModel"/>.
        /// </summary>
        protected virtual void MapToModel(PurchaseOrderDetailPropertyAdapter adapter, PurchaseEditModel model)
        {
            // The current user has write access if no access bits are missing.
            model.IsReadOnly = (adapter.AccessAllowed != (PropertyAdapterAccess.Read | PropertyAdapterAccess.Write));

            // Same access rule as the header overload: anything other than exactly Read and Write
            // sets IsReadOnly.
            model.PurchaseOrderDetailID = adapter.PurchaseOrderDetailID;

            // PO Header Model
            model.PurchaseOrder.PurchaseOrderID = adapter.PurchaseOrder.PurchaseOrderID;
            model.PurchaseOrder.PurchaseOrderNumber = adapter.PurchaseOrder.PurchaseOrderNo;
            model.PurchaseOrder.PurchaseDate = adapter.PurchaseOrderDate;
            model.PurchaseOrder.Supplier = adapter.Vendor != null ? adapter.Vendor.VendorName : null;
            model.PurchaseOrder.SupplierID = adapter.Vendor == null ? (int?)null : adapter.Vendor.VendorID;

            // PODetail
            model.SequenceNumber = adapter.SequenceNumber;
            model.Description = adapter.ItemDescription;

            model.SKUDetails.SKU = adapter.LicensePartNo;

            // Each lookup keeps the selected ID together with its full option collection, so the
            // edit form can offer the choices.
            model.ItemStatus = new StringWithKey<int>(adapter.PurchaseOrderDetailStatusID, adapter.PurchaseOrderDetailStatusCollection);
            model.Type = new StringWithKey<int>(adapter.PurchaseOrderDetailTypeID, adapter.PurchaseOrderDetailTypeCollection);

            // Contract fields are filled only for a positive contract ID; otherwise the model's
            // contract fields keep their existing values.
            if (adapter.Contract != null && adapter.Contract.ContractID > 0)
            {
                model.ContractID = adapter.Contract.ContractID;
                model.ContractNo = adapter.Contract.ContractNo;
                model.ContractName = adapter.Contract.ContractName;
            }
            model.MaintenanceOrServiceAgreement = adapter.MaintenanceOrServiceAgreement;

            // The adapter has one effective/expiry pair, and it is copied into both the
            // subscription and the agreement fields; MapToAdapter picks one pair back depending on
            // the type key.
            model.SubscriptionAgreementDate = adapter.EffectiveDate;
            model.SubscriptionExpiryDate = adapter.ExpiryDate;

            model.AgreementDate = adapter.EffectiveDate;
            model.ExpiryDate = adapter.ExpiryDate;

            // CostDetails is modified in place; cost refers to the model's own object rather than
            // a new one.
            var cost = model.CostDetails;

            // Allow designer to specify the default if VeryfyThat didn't fill it in with a non-null value.
            if (adapter.Quantity != null) cost.PurchaseQuantityFinancial = adapter.Quantity;

            cost.UnitPrice.FromCurrencyValue(adapter.UnitPrice);
            cost.ItemSubTotal.FromCurrencyValue(adapter.UnitPriceSubTotal);
            cost.ItemSalesTax.FromCurrencyValue(adapter.SalesTax);
            cost.ShippingHandling.FromCurrencyValue(adapter.ShippingAndHandling);

            // The displayed total is recomputed from subtotal, shipping and tax rather than read
            // straight from the stored total price.
            cost.TotalPrice.FromCurrencyValue(CalculateTotal(adapter));

            if (adapter.Publisher != null)
            {
                // The ID comes from the detail row while the name comes from the Publisher object,
                // and both are set only when that object exists.
                model.PublisherID = adapter.PurchaseOrderDetail.PublisherID;
                model.Publisher = adapter.Publisher.VendorName;
            }

            model.ShippingDate = adapter.ShippingDate;
            if (adapter.ShippingLocation != null)
            {
                model.ShippingLocationID = adapter.ShippingLocation.GroupExID;
                model.ShippingLocation = adapter.ShippingLocation.GroupCN;
            }

            // A missing quantity per unit is shown as 1.
            if (adapter.QuantityPerUnit != null)
                model.QuantityPerUnit = adapter.QuantityPerUnit;
            else 
                model.QuantityPerUnit = 1;

            // LicensePartNo is copied to the SKU a second time here with the same value.
            model.SKUDetails.SKU = adapter.LicensePartNo;

            model.InvoiceNumber = adapter.InvoiceNo;
            model.InvoiceDate = adapter.InvoiceDate;

            // Allow designer to specify the default if VeryfyThat didn't fill it in with a non-null value.
            if (adapter.Quantity != null)
                model.PurchaseQuantity = adapter.Quantity;
            else
                model.PurchaseQuantity = 1;

            // A pool with ID 0 is treated like no pool, leaving ProductPool unchanged.
            if (adapter.MSSelectPool != null && adapter.MSSelectPool.ID != 0)
                model.ProductPool = adapter.MSSelectPool.ID;

            if (adapter.MSSelectPoints != null)
                model.ProductPoints = adapter.MSSelectPoints;

            model.Comments = adapter.Comments;

            // Location, department and cost center each supply both a display path and the
            // GroupExID that MapToAdapter later reads back.
            model.Ownership.LocationPath = adapter.Location.Path;
            model.Ownership.LocationGroupExID = adapter.Location.GroupExID;

            model.Ownership.CorporateUnitPath = adapter.Department.Path;
            model.Ownership.CorporateUnitGroupExID = adapter.Department.GroupExID;

            model.Ownership.CostCenterPath = adapter.CostCenter.Path;
            model.Ownership.CostCenterGroupExID = adapter.CostCenter.GroupExID;

            model.Ownership.RequestNumber = adapter.RequestNo;
            model.Ownership.RequestDate = adapter.RequestDate;
            model.Ownership.Requestor = QualifiedName(adapter.Requestor);
            model.Ownership.RequestorID = adapter.PurchaseOrderDetail.RequestedByIDNullable;

            model.Ownership.AuthorizedBy = QualifiedName(adapter.AuthorizedBy);
            model.Ownership.AuthorizedByID = adapter.PurchaseOrderDetail.AuthorizedByIDNullable;

            model.Ownership.ProcessedBy = QualifiedName(adapter.ProcessedBy);
            model.Ownership.ProcessedByID = adapter.PurchaseOrderDetail.ProcessedByIDNullable;

            model.LastUpdatedBy = adapter.UpdatedUser;
            // Timestamps are converted from local time to the operator's time zone; when a
            // timestamp is missing, the model's date is left unset.
            if (adapter.UpdatedDate.HasValue)
                model.LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.UpdatedDate.Value);
           
            model.CreatedBy = adapter.CreationUser;
            if (adapter.CreationDate.HasValue)     
                model.CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.CreationDate.Value);
            
            
            // Custom properties load last, after all fixed fields are mapped.
            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(model, adapter);
        }

        /// <summary>
        /// Builds the line total in the default currency from the adapter's subtotal, shipping and
        /// sales tax, starting from the adapter's TotalPrice value so its rate table can be reused.
        /// </summary>
        private CurrencyValue CalculateTotal(PurchaseOrderDetailPropertyAdapter adapter)
        {
            // price items must have value to perform conversion properly
            CurrencyValue subTotal = adapter.UnitPriceSubTotal;
            // UnitPrice is not part of the sum; the subtotal stands for the price side of the
            // total.
            CurrencyValue total = adapter.TotalPrice;


            // Ensure that the total value has rates available, to be updated most likely
            total.TrySetCurrencyRates(adapter.ShippingAndHandling.Rates);
            total.TrySetCurrencyRates(adapter.SalesTax.Rates);
            // Rates from all three parts are merged into the total so that the later additions and
            // the currency conversion can find them.
            total.TrySetCurrencyRates(subTotal.Rates);

            // Find missing rates and update them in the database
            CurrencyRateInfoCollection rates = total.Rates;

            // Lists rate IDs that a part references but the merged table lacks; null IDs are
            // skipped. If shipping uses rate 5, tax has none and the subtotal uses rate 7 while
            // the table holds only 7, the result is [5].
            var missingRateIDs = new[] { adapter.ShippingAndHandling.CurrentRateID, adapter.SalesTax.CurrentRateID, adapter.UnitPriceSubTotal.CurrentRateID }
                .Where(r => r != null && rates.LookupByID(r.Value) == null)
                .Select(r => r.Value)
                .ToArray();

            if (missingRateIDs.Length > 0)
            {
                if (m_Log.IsWarnEnabled)
                {
                    m_Log.Warn("PurchaseOrderItemDecription is {0}, PurchaseOrderDetailToString is {1}", adapter.ItemDescription, adapter.PurchaseOrderDetail.ToString());
                    m_Log.Warn("For PurchaseOrderDetail[{0}] was missing rates {1}", adapter.PurchaseOrderDetailID, String.Join(", ", missingRateIDs));
                }
                // The rates that are still missing are fetched from the database in one call and
                // merged into the total.
                total.TrySetCurrencyRates(DatabaseLayer.Procedures.CurrencyRateInfoGetMany(missingRateIDs, true, true));
            }

            // Compute the contribution to the total value in the default currency
            total.Value = 0.0m;
            // The value is reset first so that the previously stored total is not added again;
            // with subtotal 100, shipping 10 and tax 8 in one currency the sum is 118 before
            // conversion.
            total.Add(subTotal);
            total.Add(adapter.ShippingAndHandling);
            total.Add(adapter.SalesTax);
            // The sum is converted to the default currency, and the converted value is what gets
            // returned.
            total = total.ToDefaultCurrency();

            return total;
        }

        /// <summary>
        /// Maps the <see cref="PurchaseEditModel"/> to the <see cref="PurchaseOrderDetailPropertyAdapter"/>.
        /// </summary>
        protected virtual void MapToAdapter(PurchaseEditModel model, PurchaseOrderDetailPropertyAdapter adapter)
        {
            // The detail ID is written from the model, so a new model whose ID is still unset
            // writes that value too.
            adapter.PurchaseOrderDetailID = model.PurchaseOrderDetailID;
            adapter.ItemDescription = model.Description;

            adapter.LicensePartNo = model.SKUDetails.SKU;

            adapter.PurchaseOrderDetailStatusID = model.ItemStatus.Key;
            adapter.PurchaseOrderDetailTypeID = model.Type.Key;

            adapter.MaintenanceOrServiceAgreement = model.MaintenanceOrServiceAgreement;

            // Every InheritPO flag this method sets is cleared, next to the values written from
            // the model for that area.
            adapter.InheritPOContractID = false;
            // Only a positive contract ID is stored; null, 0 or a negative ID clear the link.
            if (model.ContractID != null && model.ContractID > 0)
                adapter.PurchaseOrderDetail.ContractIDNullable = model.ContractID;
            else
                adapter.PurchaseOrderDetail.ContractIDNullable = null;

            // Type key 11 selects the subscription date pair, and any other key selects the
            // agreement pair, mirroring the double copy in MapToModel.
            adapter.EffectiveDate = (model.Type.Key == 11) ? model.SubscriptionAgreementDate : model.AgreementDate;
            adapter.ExpiryDate = (model.Type.Key == 11) ? model.SubscriptionExpiryDate : model.ExpiryDate;

            // The publisher follows the same rule as the contract: it is stored only when positive
            // and otherwise cleared.
            if (model.PublisherID != null && model.PublisherID > 0)
                adapter.PurchaseOrderDetail.PublisherIDNullable = model.PublisherID;
            else
                adapter.PurchaseOrderDetail.PublisherIDNullable = null;

            // A null pool and pool 0 both produce an empty NameIDInfoI18N; any other ID is sent
            // with blank name texts.
            int productPool = (model.ProductPool == null) ? 0 : model.ProductPool.GetValueOrDefault();
            if (productPool != 0)
                adapter.MSSelectPool = new NameIDInfoI18N(productPool, "", "");
            else
                adapter.MSSelectPool = new NameIDInfoI18N();

            adapter.MSSelectPoints = model.ProductPoints;

            adapter.Comments = model.Comments;

            adapter.Quantity = model.PurchaseQuantity;
            adapter.QuantityPerUnit = model.QuantityPerUnit;


            var cost = model.CostDetails;

            // Retrieving Rate Thunk on post data
            var cRateIdThunk = m_systemSettings.GetDefaultCurrencyRateThunk();

            // Posted prices, tax and shipping are written into the adapter's currency fields using
            // the default rate thunk; the subtotal is not written from the model here.
            cost.UnitPrice.SetCurrencyValue(adapter.UnitPrice, cRateIdThunk);
            cost.ItemSalesTax.SetCurrencyValue(adapter.SalesTax, cRateIdThunk);
            cost.ShippingHandling.SetCurrencyValue(adapter.ShippingAndHandling, cRateIdThunk);
            // Runs after the cost fields above are written, so the stored total uses the posted
            // shipping and tax together with the adapter's subtotal.
            adapter.TotalPrice = CalculateTotal(adapter);

            adapter.InheritPOShippingDetails = false;
            // The shipping location ID is copied as posted, including null.
            adapter.PurchaseOrderDetail.ShippingLocationID = model.ShippingLocationID;
            adapter.ShippingDate = model.ShippingDate;

            // AutoCalculateCostTotal is set to true after TotalPrice has already been assigned
            // above.
            adapter.AutoCalculateCostTotal = true;

            adapter.LicensePartNo = model.SKUDetails.SKU;

            adapter.InheritPOInvoiceDetails = false;
            adapter.InvoiceNo = model.InvoiceNumber;
            adapter.InvoiceDate = model.InvoiceDate;

            adapter.InheritPOProcessDetails = false;

            adapter.InheritPOEnterpriseGroups = false;
            // An empty or null GroupExID clears the group; otherwise the group is passed by ID
            // alone, with no path.
            adapter.Location = !String.IsNullOrEmpty(model.Ownership.LocationGroupExID) ? new GroupEx { GroupExID = model.Ownership.LocationGroupExID } : null;
            adapter.Department = !String.IsNullOrEmpty(model.Ownership.CorporateUnitGroupExID) ? new GroupEx { GroupExID = model.Ownership.CorporateUnitGroupExID } : null;
            adapter.CostCenter = !String.IsNullOrEmpty(model.Ownership.CostCenterGroupExID) ? new GroupEx { GroupExID = model.Ownership.CostCenterGroupExID } : null;

            adapter.RequestNo = model.Ownership.RequestNumber;
            adapter.RequestDate = model.Ownership.RequestDate;
            adapter.PurchaseOrderDetail.RequestedByIDNullable = model.Ownership.RequestorID;
            adapter.PurchaseOrderDetail.AuthorizedByIDNullable = model.Ownership.AuthorizedByID;
            adapter.PurchaseOrderDetail.ProcessedByIDNullable = model.Ownership.ProcessedByID;

            // Related licenses, assets, custom properties and documents are converted from the
            // model's change sets after all plain fields are set.
            UpdateAdapterRelatedLicenses(adapter, model);
            UpdateRelatedAssets(adapter, model);
            MapToAdapterCustomProperties(model, adapter);

            FillPurchasetDocuments(adapter, model);
        }

        private void MapToAdapterCustomProperties(PurchaseEditModel model, PurchaseOrderDetailPropertyAdapter adapter)
        {
            // The collection is replaced on every call, so only values collected in this pass are
            // sent.
            adapter.PurchaseOrderDetailPropertyValueCollection = new PurchaseOrderDetailPropertyValueCollection();

            IDictionary<string, object> propertyValues = model.GetCustomProperties();

            // The loop runs over the property definitions held by the session, so a model entry
            // with no matching definition is never written.
            var properties = base.Session.GetAllObjects<PurchaseOrderDetailProperty>();

            // modify only new and changed specified by PurchaseEditModel.HasPropertyChanged()
            foreach (var purchaseOrderDetailProperty in properties)
            {
                // A property is written only when the model has a value for its name and reports
                // that value as changed.
                if (propertyValues.ContainsKey(purchaseOrderDetailProperty.PropertyName) &&
                    model.HasPropertyChanged(purchaseOrderDetailProperty.PropertyName))
                {
                    var pov = new PurchaseOrderDetailPropertyValue();
                    pov.PurchaseOrderDetailPropertyID = purchaseOrderDetailProperty.PurchaseOrderDetailPropertyID;
                    // The value is stored as text, and a null conversion becomes an empty string.
                    pov.PropertyValue = model.GetPropertyValue(purchaseOrderDetailProperty.PropertyName).ConvertTo<string>() ?? String.Empty;
                    pov.ModifyState = PurchaseOrderDetailPropertyValue.ModifyStates.Modified;
                    adapter.PurchaseOrderDetailPropertyValueCollection.Add(pov);
                }
            }
        }

        private void UpdateAdapterRelatedLicenses(PurchaseOrderDetailPropertyAdapter adapter, PurchaseEditModel model)
        {
            // Without license changes, RelatedLicenses is set to null instead of an empty
            // collection.
            if (model.Licenses.HasChanges())
            {
                var relatedLicenses = new PODetailLicenseTransactionInfoCollection();
                var licenseUpdates = model.Licenses.GetAll();
                // A license with no ID counts as 0 in this set.
                var allLicenseIds = new HashSet<int>(licenseUpdates.Select(l => l.LicenseID.GetValueOrDefault()));
                // Removed entries are tracked by entitlement transaction ID, and only when that ID
                // is specified; UpdateRelatedEntitlementTransactions tracks removals by license ID
                // instead.
                var removedIds =
                    new HashSet<int>(
                        model.Licenses.Removed.Where(l => l.EntitlementTransactionIDSpecified)
                            .Select(l => l.EntitlementTransactionID.GetValueOrDefault()));

                // Loads all referenced software licenses in one query, keyed by their ID, for
                // lookup inside the loop.
                var SoftwareLicenses =
                    Session
                        .Query<SoftwareLicense>()
                        .Where(l => allLicenseIds.Contains(l.SoftwareLicenseID))
                            .ToDictionary(l => l.SoftwareLicenseID);

                foreach (var license in licenseUpdates)
                {
                    // A license whose ID is not found is passed as null, and the helper then
                    // returns a blank transaction info, which is still added to the collection.
                    var poDetailLicInfo = GetLicensePODetailTransactionInfo(license,
                        model.PurchaseOrderDetailID,
                        (SoftwareLicenses.ContainsKey(license.LicenseID.GetValueOrDefault()) ? SoftwareLicenses[license.LicenseID.GetValueOrDefault()] : null),
                        removedIds
                        );
                    relatedLicenses.Add(poDetailLicInfo);
                }
                adapter.RelatedLicenses = relatedLicenses;
            }
            else
            {
                adapter.RelatedLicenses = null;
            }
        }

        /// <summary>
        /// Converts one license row of the edit model into the transaction info carried by the
        /// adapter; a null model or license yields a default info object.
        /// </summary>
        private static PODetailLicenseTransactionInfo GetLicensePODetailTransactionInfo(PurchaseLicenseEditModel model, int purchaseOrderDetailId, SoftwareLicense softwareLicense, HashSet<int> removedIds)
        {
            if ((model == null) || (softwareLicense == null))
                return new PODetailLicenseTransactionInfo();

            var transaction = new PODetailLicenseTransactionInfo();
            transaction.PurchaseOrderDetailID = purchaseOrderDetailId;
            transaction.SoftwareLicenseID = softwareLicense.SoftwareLicenseID;
            // An unspecified entitlement counts as 0.
            transaction.EntitlementCount = model.EntitlementSpecified ? model.Entitlement.GetValueOrDefault() : 0;
            // A state ID of 0 is replaced by 1.
            transaction.EntitlementTransactionStateID = model.EntitlementTransactionStateID != 0 ? model.EntitlementTransactionStateID : 1;
            // The default adjustment is passed only when the model marks it as specified;
            // otherwise it is null.
            transaction.EntitlementDefaultNullable = model.AdjustmentDefaultSpecified ? model.AdjustmentDefault : (int?)null;
            transaction.EntitlementTransactionID = model.EntitlementTransactionID.GetValueOrDefault();
            // The entry is marked Removed when its transaction ID is in the removed set, e.g. ID
            // 42 with 42 removed, and Unchanged otherwise.
            transaction.ModifyState = removedIds.Contains(model.EntitlementTransactionID.GetValueOrDefault()) ? PODetailLicenseTransactionInfo.ModifyStates.Removed : PODetailLicenseTransactionInfo.ModifyStates.Unchanged;
            return transaction;
        }

        private void UpdateRelatedEntitlementTransactions(PurchaseEditModel model, PurchaseOrder purchaseOrder, PurchaseOrderDetail purchaseOrderDetail)
        {
            // Nothing is done when the license change set reports no changes.
            if (model.Licenses.HasChanges())
            {
                var engine = new AutomationEngine(DatabaseLayer, false);
                var licenseids = model.Licenses.GetAll().Select(l => l.LicenseID.GetValueOrDefault()).ToArray();

                var removedIds =
                    new HashSet<int>(model.Licenses.Removed.Select(l => l.LicenseID.GetValueOrDefault()));

                // Licenses whose entitlement transaction state was edited are collected here so
                // the loop below skips them.
                var updatedStateIds =
                    new HashSet<int>(model.Licenses.GetAll().Where(l => l.HasEntitlementTransactionStateIDChanged).Select(l => l.LicenseID.GetValueOrDefault()));


                foreach (var licenseId in licenseids)
                {
                    // Only licenses that were neither removed nor had their state edited are
                    // passed to the automation engine.
                    if (!removedIds.Contains(licenseId)
                        && !updatedStateIds.Contains(licenseId)
                        )
                    {
                        // Finds the first transaction for this detail and license whose
                        // recommendation state ID is 4; the result may be null and is passed on as
                        // is.
                        var entitlementTransaction =
                            DatabaseLayer.Session.Query<EntitlementTransaction>()
                                .FirstOrDefault(
                                    et =>
                                        et.PurchaseOrderDetailID ==
                                        purchaseOrderDetail.PurchaseOrderDetailID
                                        && et.SoftwareLicenseID == licenseId
                                        && et.EntitlementRecommendationStateID == 4

                                );

                        // Called once for each remaining license, within the caller's transaction.
                        engine.UpdateEntitlementsInfluencedByBaselinePurchase(entitlementTransaction,
                            licenseId, purchaseOrderDetail, purchaseOrder);
                    }
                }
            }
        }

        private void UpdateRelatedAssets(PurchaseOrderDetailPropertyAdapter adapter, PurchaseEditModel model)
        {

            // The related-assets adapter only serves here as a holder for the collection built
            // below.
            var purchAssetCollection = new PurchaseOrderDetailRelatedAssetsPropertyAdapter();

            purchAssetCollection.RelatedAssets = new AssetInfoCollection();

            // When nothing changed, RelatedAssetsFromChild is not assigned.
            if (model.Assets.HasChanges())
            {
                AssetInfo info = null;
                // Entries are added as all Added IDs, then all Updated, then all Removed, each
                // with a matching ModifyState.
                foreach (int addedID in model.Assets.Added)
                {
                    info = new AssetInfo();
                    info.AssetID = addedID;

                    info.ModifyState = AssetInfo.ModifyStates.Added;

                    purchAssetCollection.RelatedAssets.Add(info);
                }

                foreach (int updatedID in model.Assets.Updated)
                {
                    info = new AssetInfo();
                    info.AssetID = updatedID;

                    info.ModifyState = AssetInfo.ModifyStates.Modified;
                    purchAssetCollection.RelatedAssets.Add(info);
                }

                foreach (int removedID in model.Assets.Removed)
                {
                    info = new AssetInfo();
                    info.AssetID = removedID;

                    info.ModifyState = AssetInfo.ModifyStates.Removed;

                    purchAssetCollection.RelatedAssets.Add(info);
                }

                adapter.RelatedAssetsFromChild = purchAssetCollection.RelatedAssets;
            } 
        }
        #endregion

        private void LoadNotifications(PurchaseEditModel model)
        {
            // Alerts are fetched for this single detail ID and converted into notification models.
            var alerts =
                DatabaseLayer.Procedures.GetAlertsByPurchaseOrderDetailIDs(new[] { model.PurchaseOrderDetailID });

            model.Notifications = NotificationModel.FillNotifications(alerts);
        }

        private string QualifiedName(UserInfo user)
        {
            return QualifyName(user.Domain, user.UserName);
        }

        private string QualifyName(string domain, string username)
        {
            if (!string.IsNullOrEmpty(domain))
            {
                return domain + "\\" + username;
            }
            return username;
        }
    }
}
