/*
 * Turns contracts into property adapters and writes adapters back into contract rows, dependent
 * rows and history entries. Load fills an adapter from a contract row in three ways: it copies the
 * columns named in s_Columns by reflection, maps three checkbox-and-number pairs by hand, and
 * resolves lookups and groups. When editing an existing contract, the adapter is built from a copy
 * of the stored row. Save compares each column with the stored row and records a history entry for
 * each change, or one "Created" entry. It then saves custom property values and every modified
 * child adapter. DeleteAll removes dependent rows before the contract. All work goes through one
 * session taken at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads, saves and deletes contracts through their property adapters, with their use rights, custom property
    /// values and related objects, and records their history.
    /// </summary>
    public class ContractPersistence
    {
        /// <summary>
        /// The adapter's plain values, each held in the contract column of the same name.
        /// </summary>
        private static readonly string[] s_Columns =
        {
            "ContractNo", "ContractName", "Comments", "InitialPlatformQuantity", "MasterContractID", "PreviousContractID",
            "NeverExpires", "StartDate", "RenewalDate", "EndDate", "PreExpiryDate",
            "LicenseUpgradeEnabled", "LicenseUpgradeToVersion", "LicenseUpgradeUntilContractExpiry",
            "LicenseDowngradeEnabled", "LicenseDowngradeToEdition", "LicenseDowngradeToVersion",
            "GrantSecondUseToLicense", "SecondUsageWorkLaptop", "GrantLimitPointsToLicense", "GrantVirtualInstallsToLicense",
            "UseHostProcessorInformation", "CoverInstallsOnVirtualMachines", "LimitVirtualInstallsIncludesHost",
            "LicenseMobilityEnabled", "LicenseConsumptionEnabled", "ProcessorLimitsEnabled"
        };

        /// <summary>
        /// The contract columns that the strategy sets on the adapter's row.
        /// </summary>
        private static readonly string[] s_RowColumns =
        {
            "ContractTypeID", "LocationID", "BusinessUnitID", "CostCenterID", "CategoryID",
            "MSSelectSystemLevelIDNullable", "MSSelectServerLevelIDNullable", "MSSelectApplicationLevelIDNullable",
            "PurchaseProgramIDNullable", "LastRenewedDateNullable",
            "TotalValueNullable", "TotalValueRateIDNullable", "MonthlyValueNullable", "MonthlyValueRateIDNullable"
        };

        /// <summary>
        /// Kept so SaveChild can build the terms-and-conditions and document persistence classes on
        /// the same database layer.
        /// </summary>
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        /// <summary>
        /// Every query, save, delete and history row of this instance goes through this one
        /// session, so they share its unit of work.
        /// </summary>
        private readonly XpoSession m_Session;
        /// <summary>
        /// Writes history rows with the object type "Contract" into the same session.
        /// </summary>
        private readonly ComplianceHistoryWriter m_History;

        public ContractPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            // A null layer throws here, before any session is fetched.
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "Contract");
        }

        /// <summary>
        /// The properties of a new contract of the type, handed to the action too.
        /// </summary>
        /// <param name="checkAccess">Whether the operator's rights decide if the contract may be created; else it may.</param>
        public ContractPropertyAdapter CreateNewContractByContractTypeID(int contractTypeID, bool checkAccess, Action<ContractPropertyAdapter> action = null)
        {
            // An unsaved contract has ContractID 0, so Load marks the adapter new, finds no stored
            // property values and checks the "create" right.
            var contract = new Contract { ContractTypeID = contractTypeID };
            ContractPropertyAdapter adapter = Load(contract, checkAccess);
            if (action != null)
            {
                // Runs on the adapter before it is returned, so the caller gets the adapter as the
                // action left it.
                action(adapter);
            }
            return adapter;
        }

        /// <summary>
        /// The properties of the (first of the) contracts.
        /// </summary>
        public ContractPropertyAdapter GetPropertyAdapter(params int[] contractIDs)
        {
            // With no IDs this returns null.
            return GetPropertyAdapter(null, contractIDs);
        }

        /// <summary>
        /// Loads each of the contracts and hands its properties to the action; returns those of the first.
        /// </summary>
        public ContractPropertyAdapter GetPropertyAdapter(Action<ContractPropertyAdapter> action, params int[] contractIDs)
        {
            // An empty array loops zero times and returns null.
            Ensure.ArgumentNotNull("contractIDs", contractIDs);
            ContractPropertyAdapter first = null;
            foreach (int contractID in contractIDs)
            {
                // Access is always checked here. GetContract throws ArgumentException for an
                // unknown ID, which stops the remaining IDs from being loaded. The adapter holds a
                // copy of the row, so edits made through the action stay off the stored row.
                ContractPropertyAdapter adapter = Load(Copy(GetContract(contractID)), true);
                if (action != null)
                {
                    action(adapter);
                }
                // Later adapters reach only the action; only the first is kept for return.
                first = first ?? adapter;
            }
            return first;
        }

        /// <summary>
        /// Creates the contract where the key is 0, else writes the adapter's values to each contract, with the changes
        /// of its related objects; runs in the caller's transaction.
        /// </summary>
        /// <returns>The ID of the (first) contract saved.</returns>
        public int Save(ref ContractPropertyAdapter adapter, params int[] keys)
        {
            // A null adapter throws before any save.
            Ensure.ArgumentNotNull("adapter", adapter);
            // Null keys, an empty array or a first key of 0 all create exactly one new contract
            // and ignore the other keys. For example, keys {0, 5} create one contract and return
            // its new ID.
            if (keys == null || keys.Length == 0 || keys[0] == 0)
            {
                // Returns the ID assigned to the new contract.
                return Save(adapter, 0);
            }
            // The same adapter values go to every key. Each call compares them with that
            // contract's own stored row, so the history entries can differ between contracts.
            foreach (int key in keys)
            {
                Save(adapter, key);
            }
            // For keys {5, 7} this returns 5, while adapter.ContractID ends at 7, because each
            // private Save sets it.
            return keys[0];
        }

        /// <summary>
        /// Loads each of the contracts, lets the action change its properties and saves it.
        /// </summary>
        /// <param name="adapter">Takes the properties of the last contract saved.</param>
        /// <returns>The ID of the first contract saved.</returns>
        public int Save(Action<ContractPropertyAdapter> action, ref ContractPropertyAdapter adapter, params int[] keys)
        {
            // A null action throws before any contract is loaded.
            Ensure.ArgumentNotNull("action", action);
            foreach (int key in keys)
            {
                // Each contract is loaded fresh from a copy, so the action sees that contract's
                // values and not the previous one's edits.
                ContractPropertyAdapter contractAdapter = Load(Copy(GetContract(key)), true);
                action(contractAdapter);
                Save(contractAdapter, key);
                // After the loop the caller's adapter is the one for the last key.
                adapter = contractAdapter;
            }
            return keys[0];
        }

        /// <summary>
        /// Deletes the contracts with their related rows.
        /// </summary>
        public void DeleteAll(int[] contractIDs)
        {
            // Deletes run one contract at a time.
            foreach (int contractID in contractIDs)
            {
                // An ID with no contract is skipped without error.
                Contract contract = m_Session.GetObjectByKey<Contract>(contractID);
                if (contract == null)
                {
                    continue;
                }
                // Dependent rows are removed before the contract itself.
                DeleteAll(m_Session.Query<ContractVendor>().Where(r => r.ContractID == contractID));
                DeleteAll(m_Session.Query<ContractPropertyValue>().Where(r => r.ContractID == contractID));
                DeleteAll(m_Session.Query<ContractUseRight>().Where(r => r.ContractID == contractID));
                DeleteAll(m_Session.Query<ContractUseRightIBM>().Where(r => r.ContractID == contractID));
                // Payment schedules are found through the link IDs. The IDs are therefore
                // collected before the link rows are deleted, because this query could not find
                // the schedules once their links were gone.
                var licenseLinkIDs = new HashSet<int>(m_Session.Query<SoftwareLicenseContract>().Where(r => r.ContractID == contractID).Select(r => r.SoftwareLicenseContractID));
                DeleteAll(m_Session.Query<SoftwareLicenseContractPaymentSchedule>().Where(r => licenseLinkIDs.Contains(r.SoftwareLicenseContractID)));
                DeleteAll(m_Session.Query<SoftwareLicenseContract>().Where(r => r.ContractID == contractID));
                // The same order applies to asset links: collect the IDs, delete the schedules,
                // then delete the links.
                var assetLinkIDs = new HashSet<int>(m_Session.Query<AssetContract>().Where(r => r.ContractID == contractID).Select(r => r.AssetContractID));
                DeleteAll(m_Session.Query<AssetContractPaymentSchedule>().Where(r => assetLinkIDs.Contains(r.AssetContractID)));
                DeleteAll(m_Session.Query<AssetContract>().Where(r => r.ContractID == contractID));
                DeleteAll(m_Session.Query<ComplianceResponsibility>().Where(r => r.ContractID == contractID));
                DeleteAll(m_Session.Query<TermAndCondition>().Where(r => r.ContractID == contractID));
                DeleteAll(m_Session.Query<Document>().Where(r => r.ContractID == contractID));
                // Purchase order details are kept and only lose their contract reference. The list
                // is materialized before the loop saves any of them.
                foreach (PurchaseOrderDetail detail in m_Session.Query<PurchaseOrderDetail>().Where(d => d.ContractID == contractID).ToList())
                {
                    detail.ContractIDNullable = null;
                    m_Session.Save(detail);
                }
                // One "Deleted" history entry is written per contract, using the ID captured
                // before the delete.
                m_Session.Delete(contract);
                m_History.Write(contractID, "Deleted");
            }
        }

        /// <summary>
        /// The assets covered by the contracts.
        /// </summary>
        public ContractRelatedAssetsPropertyAdapter GetRelatedAssets(int[] contractIDs)
        {
            var adapter = new ContractRelatedAssetsPropertyAdapter(contractIDs);
            // The link rows of all given contracts are returned in asset ID order. An asset linked
            // to two of the contracts appears twice.
            foreach (AssetContract assetContract in m_Session.Query<AssetContract>().Where(r => contractIDs.Contains(r.ContractID)).OrderBy(r => r.AssetID))
            {
                // Marked Unchanged, so SaveChild leaves these entries alone unless an edit marks
                // them Added or Deleted.
                adapter.RelatedAssets.Add(new AssetInfo { AssetID = assetContract.AssetID, ModifyState = DatabaseObject.ModifyStates.Unchanged });
            }
            return adapter;
        }

        /// <summary>
        /// Serves both new contracts (ID 0) and copies of stored contracts.
        /// </summary>
        private ContractPropertyAdapter Load(Contract contract, bool checkAccess)
        {
            int contractID = contract.ContractID;
            int typeID = contract.ContractTypeID;
            // Property definitions come from the contract type. For a new contract the condition
            // contractID != 0 is false, so the value list is empty.
            var adapter = new ContractPropertyAdapter(
                m_Session.Query<ContractProperty>().Where(p => p.ContractTypeID == typeID).ToList(),
                m_Session.Query<ContractPropertyValue>().Where(v => contractID != 0 && v.ContractID == contractID).ToList());
            adapter.SubTypeID = typeID;
            adapter.Contract = contract;
            adapter.ContractID = contractID;
            adapter.IsNew = contractID == 0;
            adapter.ContractTypeID = typeID;
            // Without checkAccess the adapter can manage the contract. Otherwise it gets Manage
            // only if the "CMContracts" right allows "create" (new contract) or "modify" (stored
            // contract), and ReadOnly if not.
            adapter.AccessAllowed = !checkAccess || ComplianceRights.HasAccess("CMContracts", new[] { adapter.IsNew ? "create" : "modify" })
                ? PropertyAdapterAccess.Manage
                : PropertyAdapterAccess.ReadOnly;
            // Each name must be a property of ContractPropertyAdapter. GetProperty would return
            // null for any other name, and SetValue would then fail.
            foreach (string column in s_Columns)
            {
                typeof(ContractPropertyAdapter).GetProperty(column).SetValue(adapter, contract[column]);
            }
            adapter.SecondUsageAtHome = contract.SecondUsageAtHome;
            // Each checkbox-and-number pair joins a flag column with its count column. Save splits
            // them back into the same columns.
            adapter.LimitUserDevices = new CheckboxNumeric { CheckedValue = contract.LimitUserDevices, NumericValue = contract.NumberOfDevicesAllowedPerUser };
            adapter.LimitDeviceInstallation = new CheckboxNumeric { CheckedValue = contract.LimitDeviceInstallation, NumericValue = contract.NumberOfApplicationInstallsAllowedPerLicensePoint };
            adapter.LimitVirtualizationInstallation = new CheckboxNumeric { CheckedValue = contract.LimitNumberOfVirtualInstalls, NumericValue = contract.NumberOfAllowedVirtualInstalls };
            // The virtualization pair is also copied into two plain properties that Save never
            // reads.
            adapter.LimitNumberOfVirtualInstalls = contract.LimitNumberOfVirtualInstalls;
            adapter.NumberOfAllowedVirtualInstalls = contract.NumberOfAllowedVirtualInstalls;

            adapter.ContractStatusList = new NameIDInfoI18NCollection();
            // The status list is ordered by status ID.
            foreach (ContractStatus status in m_Session.Query<ContractStatus>().OrderBy(s => s.ContractStatusID))
            {
                adapter.ContractStatusList.Add(new NameIDInfoI18N(status.ContractStatusID, status.ResourceName, status.DefaultValue));
            }
            // Stays null when the contract's status ID is not among the listed statuses.
            adapter.ContractStatus = adapter.ContractStatusList.FirstOrDefault(s => s.ID == contract.ContractStatusID);
            adapter.PurchaseProgramNameIDList = new NameIDInfoI18NCollection();
            foreach (PurchaseProgram program in m_Session.Query<PurchaseProgram>())
            {
                adapter.PurchaseProgramNameIDList.Add(new NameIDInfoI18N(program.PurchaseProgramID, program.Name, program.Name));
            }
            // Null when the contract has no purchase program ID.
            adapter.PurchaseProgram = contract.PurchaseProgramIDNullable.HasValue ? m_Session.GetObjectByKey<PurchaseProgram>(contract.PurchaseProgramIDNullable.Value) : null;
            // Level keeps only the ID and leaves the names empty. A missing level gives a default
            // entry, not null.
            adapter.MSSelectSystemLevel = Level(contract.MSSelectSystemLevelIDNullable);
            adapter.MSSelectServerLevel = Level(contract.MSSelectServerLevelIDNullable);
            adapter.MSSelectApplicationLevel = Level(contract.MSSelectApplicationLevelIDNullable);
            adapter.Vendor = contract.VendorID.HasValue ? m_Session.GetObjectByKey<Vendor>(contract.VendorID.Value) : null;
            adapter.MasterContract = contract.MasterContractID.HasValue ? m_Session.GetObjectByKey<Contract>(contract.MasterContractID.Value) : null;
            adapter.PreviousContract = contract.PreviousContractID.HasValue ? m_Session.GetObjectByKey<Contract>(contract.PreviousContractID.Value) : null;
            // The name of a contract whose PreviousContractID points at this one. For a new
            // contract the condition is false and the result is null.
            adapter.ReplacementContractName = m_Session.Query<Contract>()
                .Where(c => contractID != 0 && c.PreviousContractID == contractID).Select(c => c.ContractName).FirstOrDefault();
            // GetGroup never returns null, so these four properties always hold a group, possibly
            // the -1 placeholder.
            adapter.Location = GetGroup(contract.LocationID);
            adapter.Department = GetGroup(contract.BusinessUnitID);
            adapter.CostCenter = GetGroup(contract.CostCenterID);
            adapter.Category = GetGroup(contract.CategoryID);
            return adapter;
        }

        /// <summary>
        /// Contract ID 0 creates a row. Any other ID loads the stored row, which must exist.
        /// </summary>
        private int Save(ContractPropertyAdapter adapter, int contractID)
        {
            bool isNew = contractID == 0;
            Contract contract = isNew ? new Contract() : GetContract(contractID);
            // Holds each changed column with its old and new value, for the history entries.
            var changes = new List<KeyValuePair<string, object[]>>();
            // Null and the empty string count as equal, and a column is written only when its
            // value differs. For example, old null and new "" changes nothing, while old "A" and
            // new "B" writes "B" and records the pair ("A", "B").
            Action<string, object> set = (column, value) =>
            {
                object oldValue = contract[column];
                if (!Equals(oldValue ?? String.Empty, value ?? String.Empty))
                {
                    changes.Add(new KeyValuePair<string, object[]>(column, new[] { oldValue, value }));
                    contract[column] = value;
                }
            };
            // The row columns are taken from the adapter's own contract, which for a loaded
            // adapter is a copy of the stored row. Columns the edit left alone therefore compare
            // equal and are not recorded.
            if (adapter.Contract != null)
            {
                foreach (string column in s_RowColumns)
                {
                    set(column, adapter.Contract[column]);
                }
            }
            // Reads back by reflection the same plain values that Load wrote.
            foreach (string column in s_Columns)
            {
                set(column, typeof(ContractPropertyAdapter).GetProperty(column).GetValue(adapter));
            }
            set("SecondUsageAtHome", adapter.SecondUsageAtHome.GetValueOrDefault());
            set("ContractStatusID", adapter.ContractStatus == null || adapter.ContractStatus.ID == 0 ? (int?)null : adapter.ContractStatus.ID);
            set("VendorID", adapter.Vendor == null || adapter.Vendor.VendorID == 0 ? (int?)null : adapter.Vendor.VendorID);
            // A null pair leaves both of its stored columns as they are. The same holds for the
            // two pairs below.
            if (adapter.LimitUserDevices != null)
            {
                set("LimitUserDevices", adapter.LimitUserDevices.CheckedValue);
                set("NumberOfDevicesAllowedPerUser", adapter.LimitUserDevices.NumericValue);
            }
            if (adapter.LimitDeviceInstallation != null)
            {
                set("LimitDeviceInstallation", adapter.LimitDeviceInstallation.CheckedValue);
                set("NumberOfApplicationInstallsAllowedPerLicensePoint", adapter.LimitDeviceInstallation.NumericValue);
            }
            if (adapter.LimitVirtualizationInstallation != null)
            {
                set("LimitNumberOfVirtualInstalls", adapter.LimitVirtualizationInstallation.CheckedValue);
                set("NumberOfAllowedVirtualInstalls", adapter.LimitVirtualizationInstallation.NumericValue);
            }
            // Creation stamps are set only on a new contract. The update stamps below are set on
            // every save, even when no column changed.
            if (isNew)
            {
                contract.CreationUser = ComplianceHistoryWriter.OperatorLogin;
                contract.CreationDate = DateTime.Now;
            }
            contract.UpdatedUser = ComplianceHistoryWriter.OperatorLogin;
            contract.UpdatedDate = DateTime.Now;
            // The ID is read after the save so that a new contract's assigned ID is used for the
            // history and the dependent rows.
            m_Session.Save(contract);
            contractID = contract.ContractID;

            // A new contract gets one "Created" entry and no per-column entries. A stored contract
            // gets one "Updated" entry per changed column, and none if nothing changed.
            if (isNew)
            {
                m_History.Write(contractID, "Created");
            }
            else
            {
                foreach (KeyValuePair<string, object[]> change in changes)
                {
                    m_History.Write(contractID, "Updated", change.Key, change.Value[0], change.Value[1]);
                }
            }

            // Custom values are saved only now, once the contract has its ID to fill the
            // "ContractID" column.
            CustomPropertyValueRows.Save(m_Session, adapter.ContractPropertyValueCollection, "ContractID", contractID, "ContractPropertyID");
            // Only child adapters reported as modified are written.
            foreach (PropertyAdapter child in adapter.ModifiedChildPropertyAdapters)
            {
                SaveChild(contractID, child);
            }
            // The adapter now describes the stored contract and is no longer new.
            adapter.ContractID = contractID;
            adapter.IsNew = false;
            return contractID;
        }

        /// <summary>
        /// Chooses by the adapter's runtime type, and each branch returns. An adapter of any other
        /// type throws NotSupportedException with its type name, after the contract and earlier
        /// children were already saved in the session.
        /// </summary>
        private void SaveChild(int contractID, PropertyAdapter child)
        {
            var licenses = child as ContractRelatedSoftwareLicensePropertyAdapter;
            if (licenses != null)
            {
                foreach (SoftwareLicenseInfo info in licenses.RelatedSoftwareLicenses)
                {
                    // The stored links between this contract and this licence.
                    List<SoftwareLicenseContract> stored = m_Session.Query<SoftwareLicenseContract>()
                        .Where(r => r.ContractID == contractID && r.SoftwareLicenseID == info.SoftwareLicenseID).ToList();
                    // On removal the schedules go first, then the links, in the same order as
                    // DeleteAll.
                    if (info.Remove)
                    {
                        var linkIDs = new HashSet<int>(stored.Select(r => r.SoftwareLicenseContractID));
                        DeleteAll(m_Session.Query<SoftwareLicenseContractPaymentSchedule>().Where(r => linkIDs.Contains(r.SoftwareLicenseContractID)));
                        DeleteAll(stored);
                    }
                    else if (!stored.Any() && m_Session.GetObjectByKey<SoftwareLicense>(info.SoftwareLicenseID) != null)
                    {
                        // A link is added only when none is stored and the licence exists. An
                        // unknown licence ID is skipped without error.
                        m_Session.Save(new SoftwareLicenseContract { ContractID = contractID, SoftwareLicenseID = info.SoftwareLicenseID });
                    }
                }
                return;
            }
            var assets = child as ContractRelatedAssetsPropertyAdapter;
            if (assets != null)
            {
                foreach (AssetInfo info in assets.RelatedAssets)
                {
                    // Asset links are handled by ModifyState. Unchanged and any other state are
                    // left alone.
                    List<AssetContract> stored = m_Session.Query<AssetContract>().Where(r => r.ContractID == contractID && r.AssetID == info.AssetID).ToList();
                    if (info.ModifyState == DatabaseObject.ModifyStates.Deleted)
                    {
                        var linkIDs = new HashSet<int>(stored.Select(r => r.AssetContractID));
                        DeleteAll(m_Session.Query<AssetContractPaymentSchedule>().Where(r => linkIDs.Contains(r.AssetContractID)));
                        DeleteAll(stored);
                    }
                    else if (info.ModifyState == DatabaseObject.ModifyStates.Added && !stored.Any())
                    {
                        // An Added asset that is already linked is not linked again.
                        m_Session.Save(new AssetContract { ContractID = contractID, AssetID = info.AssetID });
                    }
                }
                return;
            }
            var responsibilities = child as ContractRelatedUserResponsibilityPropertyAdapter;
            if (responsibilities != null)
            {
                foreach (UserResponsibilityInfo info in responsibilities.RelatedUserResponsibility)
                {
                    // Looked up only for a positive ID, so entries with ID 0 or less are treated
                    // as new.
                    ComplianceResponsibility stored = info.ComplianceResponsibilityID > 0 ? m_Session.GetObjectByKey<ComplianceResponsibility>(info.ComplianceResponsibilityID) : null;
                    if (info.ModifyState == DatabaseObject.ModifyStates.Deleted)
                    {
                        if (stored != null)
                        {
                            // A Deleted entry with no stored row does nothing.
                            m_Session.Delete(stored);
                        }
                        continue;
                    }
                    // ContractID is set only when the row is created. An existing row keeps its
                    // own contract.
                    stored = stored ?? new ComplianceResponsibility { ContractID = contractID };
                    stored.ComplianceUserID = info.ComplianceUserID;
                    stored.ResponsibilityTypeID = info.ResponsibilityTypeID;
                    stored.Comment = info.Comment;
                    m_Session.Save(stored);
                }
                return;
            }
            var terms = child as ContractRelatedTermsAndConditionsPropertyAdapter;
            if (terms != null)
            {
                // Terms and documents are saved by their own persistence classes, under the saved
                // contract's ID.
                new TermAndConditionPersistence(m_DatabaseLayer).SaveRelatedTermsAndConditions(terms, contractID);
                return;
            }
            var documents = child as ContractRelatedDocumentsPropertyAdapter;
            if (documents != null)
            {
                new ContractRelatedDocumentsPersistence(m_DatabaseLayer).SaveRelatedDocuments(documents, contractID);
                return;
            }
            throw new NotSupportedException(child.GetType().Name);
        }

        private void DeleteAll<T>(IEnumerable<T> rows)
        {
            // The rows are materialized first, so deleting does not change the sequence being
            // enumerated.
            foreach (T row in rows.ToList())
            {
                m_Session.Delete(row);
            }
        }

        private static NameIDInfoI18N Level(int? levelID)
        {
            return levelID.HasValue ? new NameIDInfoI18N(levelID.Value, String.Empty, String.Empty) : new NameIDInfoI18N();
        }

        private GroupEx GetGroup(string groupExID)
        {
            // An empty ID or an unknown group gives a placeholder GroupEx with -1, never null.
            return (String.IsNullOrEmpty(groupExID) ? null : m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupExID == groupExID)) ?? new GroupEx(-1);
        }

        private Contract GetContract(int contractID)
        {
            Contract contract = m_Session.GetObjectByKey<Contract>(contractID);
            if (contract == null)
            {
                // Every load and update of an existing contract goes through here, so an unknown
                // ID fails with ArgumentException.
                throw new ArgumentException("There is no contract with ID " + contractID + ".", "contractID");
            }
            return contract;
        }

        /// <summary>
        /// A copy of the stored row, so that what an edit sets on it reaches the store only through a save.
        /// </summary>
        private static Contract Copy(Contract contract)
        {
            return RowCopy.Of(contract);
        }
    }
}
