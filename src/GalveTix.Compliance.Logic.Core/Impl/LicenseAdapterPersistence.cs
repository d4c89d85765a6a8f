/*
 * Maps software licences to LicensePropertyAdapter objects and back, over one XPO session, for
 * single licences, several licences edited at once, and new ones. Loading copies the columns in
 * s_Columns by reflection, then resolves related rows and builds the price, inherited-right and
 * limit wrappers, use rights, products and consumption figures. Saving writes the same values back
 * and collects each changed column. Only after the licence row is saved and has its ID does it
 * store use rights, key, custom property values and related objects, then write history. The
 * SaveUnsafe methods open no transaction of their own.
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
    /// Loads and saves licences through their property adapters, and records their history.
    /// </summary>
    public class LicenseAdapterPersistence
    {
        /// <summary>
        /// The adapter's plain values and the licence columns that hold them.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] s_Columns = new[]
        {
            Column("LicenseName", "Name"), Column("LicenseTypeID"), Column("LicenseVersion", "Version"),
            Column("LicenseEdition", "Edition"), Column("CopyEditionAndVersion"), Column("DurationID", "SoftwareLicenseDurationID"),
            Column("LicensePurchaseTypeID", "SoftwareLicensePurchaseTypeID"), Column("ExpiryDate"), Column("LicenseStatusID"),
            Column("Comments"), Column("TrueUp"), Column("UnlimitedConsumption"), Column("ManuallySetComplianceStatus"),
            Column("SerialNumber"), Column("LicenseKeyTypeID", "SoftwareLicenseKeyTypeID"), Column("LicenseKey"),
            Column("AutoSynchronized"), Column("ResourceUnitsConsumed"), Column("SAPTypeID"), Column("MeasurementDate"),
            Column("TierCode"), Column("Processors"), Column("Cores"), Column("RetirementDate"), Column("EndOfLifeReasonID"),
            Column("EndOfLifeRecipient"), Column("ChargeBackPeriodTypeID"), Column("LicensesPurchased", "NumberPurchased"),
            Column("SoftwareLicenseComplianceStatusID"), Column("BreachReason"), Column("PeakConsumed"), Column("LastConsumedDate"),
            Column("AllowMaintenanceToExpire"), Column("UseRightsAutoUpdated"), Column("SecondUsageWorkLaptop"),
            Column("SecondUsageAtHome"), Column("ExemptCALs"), Column("AllowIBMPVUSubCapacityFromNonILMT"),
            Column("MinimumNumberOfLicensesPerVM"), Column("VirtualApplicationAccessMaximumUsagePeriod"),
            Column("AllowExternalRoamingUse"), Column("AlwaysInstalled"), Column("UserMultiplierInfrequent"),
            Column("UserMultiplierExternal"), Column("AdditionalBulkUsersInfrequent"), Column("AdditionalBulkUsersExternal"),
            Column("AdditionalBulkUsersRegular"), Column("AlternateNonInventoriedUsers"), Column("TargetOperatingSystemTypeID"),
            Column("GroupAllocationTypeID"), Column("GroupAllocationReportingTypeID"), Column("GroupAllocationPurchaseRollupTypeID")
        };

        /// <summary>
        /// Each name is a boolean licence column. The column of the same name with "ID" appended
        /// holds the contract, and the adapter property of that name holds an InheritFromContract
        /// built from both.
        /// </summary>
        private static readonly string[] s_InheritedRights =
        {
            "InheritRightsOfSecondUseFromContract", "InheritRightsOfMultipleUseFromContract", "InheritLicensingOnVMHostsFromContract",
            "InheritLicenseConsumptionFromContract", "InheritLicenseMobilityFromContract", "InheritProcessorLimitsFromContract"
        };

        /// <summary>
        /// Each name is both an amount column and an adapter property. The column with "RateID"
        /// appended holds the amount's currency rate.
        /// </summary>
        private static readonly string[] s_Prices = { "PurchasePrice", "ResalePrice", "ChargeBackPrice" };

        /// <summary>
        /// Kept so that SaveChildren can pass it to the persistence classes for related documents
        /// and group allocations.
        /// </summary>
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public LicenseAdapterPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
            // History entries are written under the "SoftwareLicense" kind, keyed by licence ID.
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareLicense");
        }

        /// <summary>
        /// The properties of the licence, or those of the first of several licences edited at once, or those of a new
        /// licence of the type where no key is given.
        /// </summary>
        /// <param name="type">The licence type to show the licence as; 0 for the stored licence's own type.</param>
        public LicensePropertyAdapter GetPropertyAdapter(int type, params int[] keys)
        {
            // With no key, a new unsaved licence of the given type is built, with both user
            // multipliers set to 1. Its ID is 0, so Load reads no related rows for it.
            if (keys == null || keys.Length == 0)
            {
                var license = new SoftwareLicense
                {
                    LicenseTypeID = type,
                    UserMultiplierInfrequent = 1,
                    UserMultiplierExternal = 1
                };
                return Load(license, type);
            }
            // Only the first licence's values are shown. IsMultiEdit marks that those values stand
            // for more than one licence.
            LicensePropertyAdapter adapter = Load(GetLicense(keys[0]), type);
            adapter.IsMultiEdit = keys.Length > 1;
            return adapter;
        }

        /// <summary>
        /// Loads each of the licences and hands its properties to the action.
        /// </summary>
        public void GetPropertyAdapter(Action<LicensePropertyAdapter> action, int type, params int[] keys)
        {
            Ensure.ArgumentNotNull("action", action);
            // The same type applies to every licence, and each adapter reaches the action before
            // the next licence is loaded.
            foreach (int key in keys)
            {
                LicensePropertyAdapter adapter = Load(GetLicense(key), type);
                adapter.IsMultiEdit = keys.Length > 1;
                action(adapter);
            }
        }

        /// <summary>
        /// Creates the licence where no key is given, else writes the adapter's values to each licence, with its use rights,
        /// key, custom property values and the changed related objects; runs in the caller's transaction.
        /// </summary>
        /// <returns>The ID of the (first) licence saved.</returns>
        public int SaveUnsafe(ref LicensePropertyAdapter adapter, params int[] keys)
        {
            Ensure.ArgumentNotNull("adapter", adapter);
            // With no key, the adapter's values create one new licence, and Save updates the
            // adapter's ID and row in place.
            if (keys == null || keys.Length == 0)
            {
                return Save(adapter, 0);
            }
            // The same adapter is written to each licence in turn. Save leaves adapter.License
            // pointing at the row it just saved, so from the second key on, CopyEditedColumns
            // first copies that previous row's columns into the next licence before the adapter's
            // values are compared.
            foreach (int key in keys)
            {
                Save(adapter, key);
            }
            // LicenseID is set back to the first key, while adapter.License stays the last row
            // saved.
            adapter.LicenseID = keys[0];
            return keys[0];
        }

        /// <summary>
        /// Loads each of the licences, lets the action change its properties and saves it.
        /// </summary>
        /// <param name="adapter">Takes the properties of the last licence saved.</param>
        /// <returns>The ID of the first licence saved.</returns>
        public int SaveUnsafe(Action<LicensePropertyAdapter> action, ref LicensePropertyAdapter adapter, params int[] keys)
        {
            Ensure.ArgumentNotNull("action", action);
            if (keys == null || keys.Length == 0)
            {
                // With no key, the action edits the caller's adapter, and that adapter is then
                // saved as a new licence.
                action(adapter);
                return Save(adapter, 0);
            }
            foreach (int key in keys)
            {
                // Each licence is loaded as its own type on its own adapter. It therefore keeps
                // its own values apart from those the action sets, and because its License is the
                // loaded row itself, Save copies no other row over it.
                LicensePropertyAdapter licenseAdapter = Load(GetLicense(key), 0);
                action(licenseAdapter);
                Save(licenseAdapter, key);
                adapter = licenseAdapter;
            }
            return keys[0];
        }

        private LicensePropertyAdapter Load(SoftwareLicense license, int type)
        {
            int licenseID = license.SoftwareLicenseID;
            // Type 0 keeps the stored type. A nonzero type shows the licence as that type: type 5
            // on a licence of type 3 loads type 5's property definitions and sets LicenseTypeID to
            // 5, which a save then writes.
            int licenseTypeID = type != 0 ? type : license.LicenseTypeID;
            // The licenseID != 0 test makes a new licence get the type's property definitions but
            // no stored values.
            var adapter = new LicensePropertyAdapter(
                m_Session.Query<SoftwareLicenseTypeProperty>().Where(p => p.SoftwareLicenseTypeID == licenseTypeID).ToList(),
                m_Session.Query<SoftwareLicensePropertyValue>().Where(v => licenseID != 0 && v.SoftwareLicenseID == licenseID).ToList());
            adapter.License = license;
            adapter.LicenseID = licenseID;
            adapter.IsNew = licenseID == 0;
            // Read-write access needs the CMLicenses "create" right for a new licence, or the
            // "modify" right for a stored one.
            adapter.AccessAllowed = ComplianceRights.HasAccess("CMLicenses", new[] { adapter.IsNew ? "create" : "modify" })
                ? PropertyAdapterAccess.ReadWrite
                : PropertyAdapterAccess.ReadOnly;

            foreach (KeyValuePair<string, string> column in s_Columns)
            {
                // This loop also copies the stored LicenseTypeID, which the next line replaces
                // with the chosen type.
                typeof(LicensePropertyAdapter).GetProperty(column.Key).SetValue(adapter, license[column.Value]);
            }
            adapter.LicenseTypeID = licenseTypeID;
            adapter.SubTypeID = licenseTypeID;
            // A type with no row gets a new SoftwareLicenseType that carries only the ID, so the
            // adapter's type is never null.
            adapter.SoftwareLicenseType = m_Session.Query<SoftwareLicenseType>().FirstOrDefault(t => t.SoftwareLicenseTypeID == licenseTypeID)
                ?? new SoftwareLicenseType { SoftwareLicenseTypeID = licenseTypeID };
            adapter.TierTypeID = license.SoftwareLicenseTierTypeIDNullable.GetValueOrDefault();
            adapter.Publisher = license.PublisherIDNullable.HasValue ? m_Session.GetObjectByKey<Vendor>(license.PublisherIDNullable.Value) : null;
            // A missing or unset metric gives an empty SoftwareLicenseMetricInfo, never null.
            adapter.SoftwareLicenseMetric = (license.SoftwareLicenseMetricIDNullable.HasValue
                ? m_Session.Query<SoftwareLicenseMetricInfo>().FirstOrDefault(m => m.SoftwareLicenseMetricID == license.SoftwareLicenseMetricIDNullable.Value)
                : null) ?? new SoftwareLicenseMetricInfo();
            adapter.SoftwareLicensePointsRuleSetID = license.SoftwareLicensePointsRuleSetID;
            adapter.SoftwareLicensePointsRuleSet = license.IsSoftwareLicensePointsRuleSetIDNull ? null
                : m_Session.Query<SoftwareLicensePointsRuleSet>().FirstOrDefault(r => r.SoftwareLicensePointsRuleSetID == license.SoftwareLicensePointsRuleSetID);
            // GetGroup gives a GroupEx(-1) for an empty or unknown ID; on save, GroupExID turns
            // group -1 back into no group.
            adapter.Location = GetGroup(license.LocationID);
            adapter.Department = GetGroup(license.BusinessUnitID);
            adapter.CostCenter = GetGroup(license.CostCenterID);
            adapter.Category = GetGroup(license.CategoryID);
            adapter.Manager = GetManager(license.ManagerID);
            // Every provider is listed in name order, with Selected marking those linked to this
            // licence.
            var cloudProviderIDs = new HashSet<int>(m_Session.Query<SoftwareLicenseCloudServiceProvider>()
                .Where(p => p.SoftwareLicenseID == license.SoftwareLicenseID).Select(p => p.CloudServiceProviderID));
            adapter.CloudProviders = new CloudServiceProviderCollection();
            foreach (CloudServiceProvider provider in m_Session.Query<CloudServiceProvider>().OrderBy(p => p.Name))
            {
                provider.Selected = cloudProviderIDs.Contains(provider.CloudServiceProviderID);
                adapter.CloudProviders.Add(provider);
            }
            adapter.ScopeGroups = GetScopeGroups(license.ScopeGroupExIDs);
            foreach (string price in s_Prices)
            {
                typeof(LicensePropertyAdapter).GetProperty(price).SetValue(adapter, new CurrencyValue((decimal?)license[price], (int?)license[price + "RateID"]));
            }
            foreach (string right in s_InheritedRights)
            {
                // The cast to bool expects each inherited-right column to hold a value.
                typeof(LicensePropertyAdapter).GetProperty(right).SetValue(adapter, new InheritFromContract((bool)license[right], (int?)license[right + "ID"]));
            }
            adapter.LimitUserInstallation = new CheckboxNumeric { CheckedValue = license.LimitUserInstallation, NumericValue = license.NumberOfComputersAllowedPerUserLicensePoint };
            adapter.LimitDeviceInstallation = new CheckboxNumeric { CheckedValue = license.LimitDeviceInstallation, NumericValue = license.NumberOfApplicationInstallsAllowedPerLicensePoint };
            adapter.LimitVirtualizationInstallation = new CheckboxNumeric { CheckedValue = license.LimitNumberOfVirtualInstalls, NumericValue = license.NumberOfAllowedVirtualInstalls };

            // A licence with no stored use right gets the defaults of its metric. Save then stores
            // that object as a new row, because it is not the stored row.
            adapter.UseRight = m_Session.Query<SoftwareLicenseUseRight>().FirstOrDefault(r => licenseID != 0 && r.SoftwareLicenseID == licenseID)
                ?? NewUseRight(license.SoftwareLicenseMetricIDNullable);
            adapter.UseRightIBM = m_Session.Query<SoftwareLicenseUseRightIBM>().FirstOrDefault(r => licenseID != 0 && r.SoftwareLicenseID == licenseID)
                ?? new SoftwareLicenseUseRightIBM();
            adapter.LicensedProductsList.AddRange(m_Session.Query<SoftwareLicenseProduct>().Where(p => licenseID != 0 && p.SoftwareLicenseID == licenseID));

            // This runs last because it reads LicensesPurchased, which the column loop set from
            // NumberPurchased.
            LoadConsumption(adapter, license);
            return adapter;
        }

        /// <summary>
        /// The consumption figures, calculated from the licence's allocations, purchases and group assignments.
        /// </summary>
        private void LoadConsumption(LicensePropertyAdapter adapter, SoftwareLicense license)
        {
            int licenseID = license.SoftwareLicenseID;
            List<SoftwareLicenseAllocation> allocations = m_Session.Query<SoftwareLicenseAllocation>().Where(a => licenseID != 0 && a.SoftwareLicenseID == licenseID).ToList();
            // For example, allocations of (2 allocated, 1 used) and (3 allocated, 0 used) give 5
            // assigned, 1 used and 1 installed.
            adapter.LicensesAssigned = allocations.Sum(a => a.NumberAllocated);
            adapter.LicensesUsed = allocations.Sum(a => a.NumberUsed);
            adapter.LicensesInstalled = allocations.Count(a => a.NumberUsed > 0);
            adapter.RawUserCount = allocations.Count(a => a.ComplianceUserIDNullable.HasValue && a.NumberUsed > 0);
            adapter.LicensesFromRelatedPurchaseOrderDetails = m_Session.Query<EntitlementTransaction>().Where(t => licenseID != 0 && t.SoftwareLicenseID == licenseID).Sum(t => t.Quantity);
            adapter.LicensesGroupAssigned = m_Session.Query<SoftwareLicenseGroupAllocationExInfo>().Where(g => licenseID != 0 && g.SoftwareLicenseID == licenseID).Sum(g => g.Allocated);
            // For example, 10 purchased plus 2 from purchase orders with 4 used and no stored
            // adjustment gives a total of 12, adjusted consumption of 4 and availability of 8.
            adapter.TotalLicenses = adapter.LicensesPurchased.GetValueOrDefault() + adapter.LicensesFromRelatedPurchaseOrderDetails.GetValueOrDefault();
            adapter.CalculatedConsumption = adapter.LicensesUsed.GetValueOrDefault();
            adapter.OverridedConsumption = license.AdjustedConsumption.HasValue;
            adapter.AdjustedConsumption = license.AdjustedConsumption ?? adapter.CalculatedConsumption;
            adapter.Availablity = adapter.TotalLicenses.GetValueOrDefault() - adapter.AdjustedConsumption;
        }

        private int Save(LicensePropertyAdapter adapter, int licenseID)
        {
            bool isNew = licenseID == 0;
            // A new licence takes the adapter's own row where it has one, such as the row
            // GetPropertyAdapter built with no keys.
            SoftwareLicense license = isNew ? adapter.License ?? new SoftwareLicense() : GetLicense(licenseID);
            if (isNew)
            {
                // Creation is stamped only on new licences; CopyEditedColumns never copies these
                // fields over a stored licence.
                license.CreationUser = ComplianceHistoryWriter.OperatorLogin;
                license.CreationDate = DateTime.Now;
            }
            else if (adapter.License != null && !ReferenceEquals(adapter.License, license))
            {
                // The adapter holds a different row, either a working copy or the licence saved
                // before. Its columns are copied first, so only s_Columns values that still differ
                // after this copy are recorded in history.
                CopyEditedColumns(adapter.License, license);
            }

            var changes = new List<KeyValuePair<string, object[]>>();
            foreach (KeyValuePair<string, string> column in s_Columns)
            {
                object oldValue = license[column.Value];
                object newValue = typeof(LicensePropertyAdapter).GetProperty(column.Key).GetValue(adapter);
                // Null and the empty string count as equal, so changing a value from null to ""
                // neither writes nor records anything.
                if (!Equals(oldValue ?? String.Empty, newValue ?? String.Empty))
                {
                    // Changes are collected here but written to history only after all saves
                    // below, and only for licences that already existed.
                    changes.Add(new KeyValuePair<string, object[]>(column.Value, new[] { oldValue, newValue }));
                    license[column.Value] = newValue;
                }
            }
            // An adjustment is stored only when it differs from the calculated consumption. For
            // example, with 4 calculated, an adjustment of 4 stores null and one of 6 stores 6.
            license.AdjustedConsumption = adapter.AdjustedConsumption != adapter.CalculatedConsumption ? adapter.AdjustedConsumption : (int?)null;
            // The publisher and the metric change only when given with a nonzero ID; otherwise the
            // stored ones stay. The points rule set, by contrast, is cleared when the adapter has
            // none.
            license.PublisherIDNullable = adapter.Publisher != null && adapter.Publisher.VendorID != 0 ? adapter.Publisher.VendorID : license.PublisherIDNullable;
            if (adapter.SoftwareLicenseMetric != null && adapter.SoftwareLicenseMetric.SoftwareLicenseMetricID != 0)
            {
                license.SoftwareLicenseMetricIDNullable = adapter.SoftwareLicenseMetric.SoftwareLicenseMetricID;
            }
            license.SoftwareLicensePointsRuleSetIDNullable = adapter.SoftwareLicensePointsRuleSet == null ? (int?)null : adapter.SoftwareLicensePointsRuleSet.SoftwareLicensePointsRuleSetID;
            // Each group column is resolved through GroupExID, which keeps, replaces or clears the
            // stored value.
            license.LocationID = GroupExID(adapter.Location, license.LocationID);
            license.BusinessUnitID = GroupExID(adapter.Department, license.BusinessUnitID);
            license.CostCenterID = GroupExID(adapter.CostCenter, license.CostCenterID);
            license.CategoryID = GroupExID(adapter.Category, license.CategoryID);
            if (adapter.Manager != null)
            {
                // A manager object with no UserID stores 0.
                license.ManagerID = adapter.Manager.UserID.GetValueOrDefault();
            }
            foreach (string price in s_Prices)
            {
                var value = (CurrencyValue)typeof(LicensePropertyAdapter).GetProperty(price).GetValue(adapter) ?? new CurrencyValue();
                license[price] = value.Value;
                // The rate is kept only with an amount, so a null amount clears both columns.
                license[price + "RateID"] = value.Value.HasValue ? value.CurrencyRateID : null;
            }
            foreach (string right in s_InheritedRights)
            {
                var inherit = (InheritFromContract)typeof(LicensePropertyAdapter).GetProperty(right).GetValue(adapter) ?? new InheritFromContract();
                license[right] = inherit.GetIsInheritFromContract();
                license[right + "ID"] = inherit.GetContractID();
            }
            // A null limit wrapper leaves its columns as stored.
            if (adapter.LimitUserInstallation != null)
            {
                license.LimitUserInstallation = adapter.LimitUserInstallation.CheckedValue;
                license.NumberOfComputersAllowedPerUserLicensePoint = adapter.LimitUserInstallation.NumericValue;
            }
            if (adapter.LimitDeviceInstallation != null)
            {
                license.LimitDeviceInstallation = adapter.LimitDeviceInstallation.CheckedValue;
                license.NumberOfApplicationInstallsAllowedPerLicensePoint = adapter.LimitDeviceInstallation.NumericValue;
            }
            if (adapter.LimitVirtualizationInstallation != null)
            {
                license.LimitNumberOfVirtualInstalls = adapter.LimitVirtualizationInstallation.CheckedValue;
                // Only the virtual install count needs a value here, so a null count becomes 0.
                license.NumberOfAllowedVirtualInstalls = adapter.LimitVirtualizationInstallation.NumericValue.GetValueOrDefault();
            }
            license.ScopeGroupExIDs = SaveScopeGroups(license.ScopeGroupExIDs, adapter.ScopeGroups);
            license.UpdatedUser = ComplianceHistoryWriter.OperatorLogin;
            license.UpdatedDate = DateTime.Now;
            m_Session.Save(license);
            // The ID is known only after the save; a new row gets it from the session.
            licenseID = license.SoftwareLicenseID;

            if (isNew)
            {
                // a licence always has its primary product, whose use rights the licence edits
                m_Session.Save(new SoftwareLicenseProduct { SoftwareLicenseID = licenseID, IsSoftwareTitleProductIDNull = true, ProductRatio = 1, ParentProductRatio = 1 });
            }
            // These rows are keyed by the licence ID, so they are written only after the licence
            // is saved.
            SaveUseRights(licenseID, adapter);
            SaveLicenseKey(licenseID, adapter.LicenseKey);
            SaveCustomPropertyValues(licenseID, adapter.SoftwareLicensePropertyValueCollection);
            SaveChildren(licenseID, adapter.ModifiedChildPropertyAdapters);

            if (isNew)
            {
                // A new licence gets a single Created entry and no per-column entries.
                m_History.Write(licenseID, "Created");
            }
            else
            {
                foreach (var change in changes)
                {
                    m_History.Write(licenseID, "Updated", change.Key, change.Value[0], change.Value[1]);
                }
            }
            adapter.License = license;
            adapter.LicenseID = licenseID;
            // The adapter now points at the saved row, and IsNew false makes a repeated save
            // update it rather than create another.
            adapter.IsNew = false;
            return licenseID;
        }

        private void SaveUseRights(int licenseID, LicensePropertyAdapter adapter)
        {
            SoftwareLicenseUseRight useRight = m_Session.Query<SoftwareLicenseUseRight>().FirstOrDefault(r => r.SoftwareLicenseID == licenseID);
            // The adapter's object, unless it is the stored row itself, is copied onto the stored
            // row or onto a new one. Its ID, licence, metric and MinimumCoresPerHost are not
            // copied.
            if (adapter.UseRight != null && !ReferenceEquals(adapter.UseRight, useRight))
            {
                useRight = useRight ?? new SoftwareLicenseUseRight { SoftwareLicenseID = licenseID };
                CopyValues(adapter.UseRight, useRight, "SoftwareLicenseUseRightID", "SoftwareLicenseID", "SoftwareLicenseMetricID", "MinimumCoresPerHost");
            }
            if (useRight != null)
            {
                useRight.SoftwareLicenseID = licenseID;
                // A licence's use right never keeps a metric ID. The rows that carry one with
                // licence ID 0 are the defaults that NewUseRight reads.
                useRight.SoftwareLicenseMetricID = null;
                m_Session.Save(useRight);
            }

            SoftwareLicenseUseRightIBM useRightIBM = m_Session.Query<SoftwareLicenseUseRightIBM>().FirstOrDefault(r => r.SoftwareLicenseID == licenseID);
            // For IBM use rights only PVULimit and PVULimitApplies are copied.
            if (adapter.UseRightIBM != null && !ReferenceEquals(adapter.UseRightIBM, useRightIBM))
            {
                useRightIBM = useRightIBM ?? new SoftwareLicenseUseRightIBM { SoftwareLicenseID = licenseID };
                useRightIBM.PVULimit = adapter.UseRightIBM.PVULimit;
                useRightIBM.PVULimitApplies = adapter.UseRightIBM.PVULimitApplies;
            }
            if (useRightIBM != null)
            {
                useRightIBM.SoftwareLicenseID = licenseID;
                m_Session.Save(useRightIBM);
            }
        }

        /// <summary>
        /// Keeps the licence's single key among its keys.
        /// </summary>
        private void SaveLicenseKey(int licenseID, string licenseKey)
        {
            // Other keys already stored for the licence are neither removed nor replaced.
            if (String.IsNullOrEmpty(licenseKey)
                || m_Session.Query<SoftwareLicenseKey>().Any(k => k.SoftwareLicenseID == licenseID && k.KeyValue == licenseKey))
            {
                return;
            }
            m_Session.Save(new SoftwareLicenseKey { SoftwareLicenseID = licenseID, KeyValue = licenseKey });
        }

        private void SaveCustomPropertyValues(int licenseID, IEnumerable<SoftwareLicensePropertyValue> values)
        {
            if (values == null)
            {
                return;
            }
            // Only changed values and values never stored are handled. Each is matched to the
            // stored row by its type property, not by its own ID.
            foreach (SoftwareLicensePropertyValue value in values.Where(v => v.ModifyState != DatabaseObject.ModifyStates.Unchanged || v.SoftwareLicensePropertyValueID == 0))
            {
                SoftwareLicensePropertyValue stored = m_Session.Query<SoftwareLicensePropertyValue>()
                    .FirstOrDefault(v => v.SoftwareLicenseID == licenseID && v.SoftwareLicenseTypePropertyID == value.SoftwareLicenseTypePropertyID);
                if (value.ModifyState == DatabaseObject.ModifyStates.Deleted)
                {
                    if (stored != null)
                    {
                        m_Session.Delete(stored);
                    }
                    continue;
                }
                // A value with no stored row gets a new one for this licence and property.
                stored = stored ?? new SoftwareLicensePropertyValue { SoftwareLicenseID = licenseID, SoftwareLicenseTypePropertyID = value.SoftwareLicenseTypePropertyID };
                stored.PropertyValue = value.PropertyValue;
                m_Session.Save(stored);
            }
        }

        private void SaveChildren(int licenseID, IEnumerable<PropertyAdapter> children)
        {
            if (children == null)
            {
                return;
            }
            foreach (PropertyAdapter child in children)
            {
                // Each related object is saved by its own kind. Objects earlier in the list are
                // already saved if a later one of an unknown kind throws.
                var documents = child as LicenseRelatedDocumentsPropertyAdapter;
                var applications = child as LicenseRelatedApplicationsPropertyAdapter;
                var groupAllocations = child as LicenseRelatedGroupAllocationsPropertyAdapter;
                if (documents != null)
                {
                    new LicenseRelatedDocumentsPersistence(m_DatabaseLayer).SaveRelatedDocuments(documents, licenseID);
                }
                else if (applications != null)
                {
                    SaveRelatedApplications(licenseID, applications.RelatedApplications);
                }
                else if (groupAllocations != null)
                {
                    new LicenseRelatedGroupAllocationsPersistence(m_DatabaseLayer).SaveGroupAllocations(groupAllocations, licenseID);
                }
                else
                {
                    throw new NotSupportedException("A licence does not save related objects of the kind " + child.GetPropertyAdapterEnum + ".");
                }
            }
        }

        /// <summary>
        /// Links the listed applications to the licence and unlinks those marked Remove.
        /// </summary>
        private void SaveRelatedApplications(int licenseID, IEnumerable<SoftwareTitleLicenseInfo> applications)
        {
            foreach (SoftwareTitleLicenseInfo application in applications ?? Enumerable.Empty<SoftwareTitleLicenseInfo>())
            {
                List<SoftwareTitleLicense> stored = m_Session.Query<SoftwareTitleLicense>()
                    .Where(t => t.SoftwareLicenseID == licenseID && t.SoftwareTitleID == application.SoftwareTitleID).ToList();
                if (application.Remove)
                {
                    // Remove deletes every link between the licence and the application.
                    stored.ForEach(m_Session.Delete);
                    continue;
                }
                // The first existing link is kept and takes the new key value; any further links
                // stay as they are.
                SoftwareTitleLicense link = stored.FirstOrDefault() ?? new SoftwareTitleLicense { SoftwareLicenseID = licenseID, SoftwareTitleID = application.SoftwareTitleID };
                link.LicenseKeyValueNullable = application.LicenseKeyValueNullable;
                m_Session.Save(link);
                SaveApplicationProduct(licenseID, application.SoftwareTitleID);
            }
        }

        /// <summary>
        /// Gives the licence a product for the application's product where it has none: its primary product takes it
        /// while that names no product, else a supplementary product is added.
        /// </summary>
        private void SaveApplicationProduct(int licenseID, int softwareTitleID)
        {
            SoftwareTitle title = m_Session.GetObjectByKey<SoftwareTitle>(softwareTitleID);
            List<SoftwareLicenseProduct> products = m_Session.Query<SoftwareLicenseProduct>().Where(p => p.SoftwareLicenseID == licenseID).ToList();
            // Nothing is added where the title is missing, has no product, or its product is
            // already on the licence.
            if (title == null || title.SoftwareTitleProductID == 0
                || products.Any(p => !p.IsSoftwareTitleProductIDNull && p.SoftwareTitleProductID == title.SoftwareTitleProductID))
            {
                return;
            }
            // A new licence's primary product, saved with no product ID, takes the first
            // application's product. A later application with another product adds a supplementary
            // product with both ratios set to 1.
            SoftwareLicenseProduct product = products.FirstOrDefault(p => p.IsSoftwareTitleProductIDNull)
                ?? new SoftwareLicenseProduct { SoftwareLicenseID = licenseID, Supplementary = true, ProductRatio = 1, ParentProductRatio = 1 };
            product.SoftwareTitleProductID = title.SoftwareTitleProductID;
            product.IsSoftwareTitleProductIDNull = false;
            m_Session.Save(product);
        }

        /// <summary>
        /// The scope groups after the change: those listed are added, those marked Remove are taken away.
        /// </summary>
        private static string SaveScopeGroups(string stored, GroupExtendedCollection changes)
        {
            if (changes == null)
            {
                return stored;
            }
            var groups = new List<string>(SplitGroups(stored));
            // Removals come before additions. For example, stored "1.2.,1.5." with 1.5. marked
            // Remove and 1.7. listed gives "1.2.,1.7.", and an empty result gives null.
            groups.RemoveAll(g => changes.Any(c => c.Remove && c.GroupExID == g));
            groups.AddRange(changes.Where(c => !c.Remove && !groups.Contains(c.GroupExID)).Select(c => c.GroupExID));
            return groups.Any() ? String.Join(",", groups) : null;
        }

        private GroupExtendedCollection GetScopeGroups(string groupExIDs)
        {
            var groups = new GroupExtendedCollection();
            foreach (string groupExID in SplitGroups(groupExIDs))
            {
                // An ID with no group row is still listed, with GroupID 0 and no name or path.
                GroupEx group = m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupExID == groupExID);
                groups.Add(new GroupExtended
                {
                    GroupExID = groupExID,
                    GroupID = group == null ? 0 : group.GroupID,
                    GroupCN = group == null ? null : group.GroupCN,
                    Path = group == null ? null : group.Path,
                    IsBusinessView = group != null && group.BusinessView
                });
            }
            return groups;
        }

        private static IEnumerable<string> SplitGroups(string groupExIDs)
        {
            // Null gives no groups, and empty entries such as the middle one in "a,,b" are
            // skipped.
            return (groupExIDs ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private GroupEx GetGroup(string groupExID)
        {
            return (String.IsNullOrEmpty(groupExID) ? null : m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupExID == groupExID)) ?? new GroupEx(-1);
        }

        /// <summary>
        /// The group's GroupExID; the stored one where the group is not given by its GroupExID, none where it is group -1.
        /// </summary>
        private string GroupExID(GroupEx group, string stored)
        {
            // A null group keeps the stored ID, and a GroupExID given on the object wins. Group
            // -1, the one GetGroup builds, clears the column. Otherwise the GroupID is looked up,
            // and an unknown one keeps the stored ID.
            if (group == null)
            {
                return stored;
            }
            if (!String.IsNullOrEmpty(group.GroupExID))
            {
                return group.GroupExID;
            }
            if (group.GroupID == -1)
            {
                return null;
            }
            GroupEx storedGroup = m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupID == group.GroupID);
            return storedGroup == null ? stored : storedGroup.GroupExID;
        }

        private UserInfo GetManager(int managerID)
        {
            ComplianceUser user = managerID == 0 ? null : m_Session.GetObjectByKey<ComplianceUser>(managerID);
            // Manager ID 0, or an ID with no user, gives an empty UserInfo.
            return user == null ? new UserInfo() : new UserInfo(managerID) { Domain = user.Domain, UserName = user.UserName };
        }

        /// <summary>
        /// The use rights of a new licence: the default use rights of its licence metric, where it has them.
        /// </summary>
        internal SoftwareLicenseUseRight NewUseRight(int? softwareLicenseMetricID)
        {
            // CoverOnPremise starts true; a template that declares that column overwrites it with
            // its own value.
            var useRight = new SoftwareLicenseUseRight { CoverOnPremise = true };
            // Templates are the use-right rows with licence ID 0 for the metric.
            SoftwareLicenseUseRight template = softwareLicenseMetricID.HasValue
                ? m_Session.Query<SoftwareLicenseUseRight>().FirstOrDefault(r => r.SoftwareLicenseID == 0 && r.SoftwareLicenseMetricID == softwareLicenseMetricID)
                : null;
            if (template != null)
            {
                CopyValues(template, useRight, "SoftwareLicenseUseRightID", "SoftwareLicenseID", "SoftwareLicenseMetricID", "MinimumCoresPerHost");
            }
            return useRight;
        }

        /// <summary>
        /// Copies the values edited on one licence row to another, less its identity and creation.
        /// </summary>
        private static void CopyEditedColumns(SoftwareLicense source, SoftwareLicense target)
        {
            CopyValues(source, target, "SoftwareLicenseID", "CreationUser", "CreationDate");
        }

        private static void CopyValues<T>(T source, T target, params string[] except)
        {
            // Only properties declared on T itself are copied, so inherited properties and the
            // names listed in except are left unchanged.
            RowCopy.Into(source, target, p => p.DeclaringType == typeof(T) && !except.Contains(p.Name));
        }

        private SoftwareLicense GetLicense(int licenseID)
        {
            SoftwareLicense license = m_Session.GetObjectByKey<SoftwareLicense>(licenseID);
            if (license == null)
            {
                throw new ArgumentException("There is no licence with ID " + licenseID + ".", "licenseID");
            }
            return license;
        }

        private static KeyValuePair<string, string> Column(string property, string column = null)
        {
            // With one name, the same name serves as both the adapter property and the licence
            // column.
            return new KeyValuePair<string, string>(property, column ?? property);
        }
    }
}
