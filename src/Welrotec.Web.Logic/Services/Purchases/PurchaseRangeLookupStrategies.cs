/*
 * Three value-range lookup strategies build dropdown options for purchase view models. The license
 * select-options strategy reads the parent EntitlementTransactionBuilderModel from the metadata
 * and checks the user's access rights. It removes the create-license option when creating is not
 * allowed. The maintenance-type strategy builds a fixed list of maintenance types and leaves out
 * None for maintenance-only purchases. The purchase-type strategy narrows the static
 * PurchaseOrderDetailType list to five types and works with or without metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Purchases
{
    /// <summary>
    /// Provides implementations of custom lookup strategies for Purchase property view models.
    /// </summary>

    /// <summary>
    /// Lookup strategy for list of select options.
    /// </summary>
    public class LicenseSelectOptionsRangeLookupStrategy 
        : ICustomValueRangeLookupStrategy
    {
         private const int m_CreateLicenseDropdownID = 3;

        private IResourceValueRangeLookupStrategy m_ResourceLookup;
            
        public LicenseSelectOptionsRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup)
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            m_ResourceLookup = resourceLookup;
        }

        /// <summary>
        /// False because the options depend on the parent model, which only the metadata overload
        /// can reach. The parameterless Lookup throws.
        /// </summary>
        public bool SupportsContextFreeLookup 
        {
            get { return false; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            throw new NotSupportedException();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            var model =
                Web.Core.Models.ModelMetadataExtensions.GetParentModel(metadata)
                    as EntitlementTransactionBuilderModel;
            // Ensure.NotNull rejects metadata whose parent model is either missing or not an
            // EntitlementTransactionBuilderModel, because the as cast yields null in both cases.
            Ensure.NotNull("model", model);

            IList<KeyValuePair<object, string>> keyValuePairs = m_ResourceLookup.Lookup(metadata);
            bool noCreatePermission = !AccessRightHelper.HasAccess("CMLicenses", "create");
            // With a SKU, creation is blocked only for Tier SKUs. Without a SKU, it is blocked
            // only for SAM invoice purchases. If either case applies, or the user lacks create
            // access on CMLicenses, the create option is removed.
            bool createNotSupported = model.HasSku ? model.SoftwareSkuType == SoftwareSkuType.Tier : model.PurchaseTypeID == PurchaseOrderDetailType.SAMInvoicePurchase;
            if (noCreatePermission || createNotSupported)
            {
                // Keys pass through Convert.ToInt32 before being compared with
                // m_CreateLicenseDropdownID, so boxed numeric keys of other integer types still
                // match. The remaining options keep their original order.
                keyValuePairs = keyValuePairs.Where(p => !(Equals(Convert.ToInt32(p.Key), m_CreateLicenseDropdownID))).ToList();
            }
            return keyValuePairs;
        }
        
    }

    /// <summary>
    /// Lookup strategy for the maintenance type dropdown.
    /// </summary>
    public class MaintenanceTypeListValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        public MaintenanceTypeListValueRangeLookupStrategy()
        {
        }

        public bool SupportsContextFreeLookup
        {
            get { return false; }
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            EntitlementTransactionBuilderModel model = Web.Core.Models.ModelMetadataExtensions.GetParentModel<EntitlementTransactionBuilderModel>(metadata);

            var keyValuePairs = new List<KeyValuePair<object, string>>();

            // A null parent model is treated like an ordinary purchase, so None is offered first.
            // For maintenance-only purchases the list starts at Contract.
            if(model == null || !model.IsPurchaseMaintenanceOnly())
            {
                keyValuePairs.Add(new KeyValuePair<object, string>(LicenseMaintenanceType.None, LicenseMaintenanceModel.MaintenanceTypeListNone));
            }
            keyValuePairs.Add(new KeyValuePair<object, string>(LicenseMaintenanceType.Contract, LicenseMaintenanceModel.MaintenanceTypeListContract));
            keyValuePairs.Add(new KeyValuePair<object, string>(LicenseMaintenanceType.FixedQuantity, LicenseMaintenanceModel.MaintenanceTypeListFixed));
            keyValuePairs.Add(new KeyValuePair<object, string>(LicenseMaintenanceType.UnlimitedContract, LicenseMaintenanceModel.MaintenanceTypeListUnlimited));

            return keyValuePairs;
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Lookup strategy for the payment type.
    /// </summary>
    public class PurchaseTypeRangeLookupStrategy 
        : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticLookup;
        public PurchaseTypeRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);

            m_StaticLookup = staticLookup;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            IList<KeyValuePair<object, string>> allTypes = m_StaticLookup.Lookup(typeof(GalveTix.Compliance.Database.API.PurchaseOrderDetailType));
            // Equals(object, object) compares the boxed key with the boxed constant, so a key
            // passes only if both type and value match. Entries keep the order of the static
            // lookup, not the order of the checks.
            return allTypes.Where(
                 purchaseType => Equals(purchaseType.Key, PurchaseOrderDetailType.Software)
                     || Equals(purchaseType.Key, PurchaseOrderDetailType.Maintenance)
                     || Equals(purchaseType.Key, PurchaseOrderDetailType.CloudService)
                     || Equals(purchaseType.Key, PurchaseOrderDetailType.SAMServicePurchase)
                     || Equals(purchaseType.Key,PurchaseOrderDetailType.SAMInvoicePurchase))
                .ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
