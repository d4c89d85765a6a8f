/*
 * Loads, creates, updates and deletes custom property definitions that are stored as UIItem rows,
 * and translates between those rows and CustomPropertyEditModel for the edit screens. Each write
 * runs inside one session transaction. A generic CustomPropertyDBOperation, chosen by target type,
 * first changes the per-type property definition. Then the UIItem and its subtype links are saved,
 * the global "CustomProperties" cache entry is cleared and the transaction is committed. Reads
 * fill the model's subtype picker, tab list and relative-position list from the subtype tables and
 * from a ModelPropertyList built over a blank edit model of the target type.
 */
using DevExpress.Xpo;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Users;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Serialization;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Supplies the Core overrides of DynamicPersistenceStrategy for CustomPropertyEditModel.
    /// Session and DatabaseLayer come from that base class and are shared by every method here.
    /// </summary>
    public class CustomPropertyPersistenceStrategy : DynamicPersistenceStrategy<CustomPropertyEditModel>
    {
        public CustomPropertyPersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// Builds a blank model for a new custom property. When a type is given, the target type
        /// name and a subtype picker are filled in; a null selection passed to GetObjectSubtypes
        /// preselects every subtype. The field type, insert mode, alignment and width then get
        /// fixed defaults.
        /// </summary>
        protected override CustomPropertyEditModel LoadEmptyCore(int? type)
        {
            CustomPropertyEditModel result = new CustomPropertyEditModel();

            if (type.HasValue && type != null)
            {
                result.TargetTypeID = type.Value;
                result.TargetTypeName = GetTargetTypeName(type.Value);
                result.SubTypeList = GetObjectSubtypes(type.Value, null);
            }

            result.UIFieldTypeID = (int)UIFieldType.String;
            result.UIInsertTypeID = (int)UIInsertType.Before;
            result.UIAlignmentTypeID = (int)UIAlignmentType.Right;

            result.UIWidth = (int)UIWidth.TextBoxSize;

            // With no type, or a type without subtypes, an empty subtype array is passed.
            // GetObjectModelPropertyList returns null for a target type that matches none of its
            // cases, and a null result skips the tab setup below.
            ModelPropertyList propertyList = GetObjectModelPropertyList(result.TargetTypeID, result.SubTypeList != null ? result.SubTypeList.Key.ToArray() : new int[] { }, null);

            // Update the TabID and TabPropertyID to the first entry in the list
            if (propertyList != null)
            {
                // An empty tab name yields the tab choices, and the first offered value becomes
                // the selected tab. The property choices for that tab are then loaded and their
                // first value is selected. First() throws if either list offers no values.
                result.TabID = propertyList.TabList(string.Empty);
                result.TabID.Key = (string)result.TabID.PossibleValues.First().Key;

                result.TabPropertyID = propertyList.PropertyList(result.TabID.Key, null);
                result.TabPropertyID.Key = (string)result.TabPropertyID.PossibleValues.First().Key;
            }

            return result;
        }

        /// <summary>
        /// Fetches the UIItem by key and maps it into a new model. MapToModel also rebuilds the
        /// subtype, tab and position pickers, so loading reads several tables, not only the UIItem
        /// row.
        /// </summary>
        protected override CustomPropertyEditModel LoadCore(int key)
        {
            CustomPropertyEditModel result = new CustomPropertyEditModel();
            UIItem item = this.Session.GetObjectByKey<UIItem>(key);

            MapToModel(item, result);
            return result;
        }

        /// <summary>
        /// Creates the per-type property definition, then a new UIItem describing how it is shown,
        /// all in one session transaction. The commit is the last step, so it is reached only when
        /// every earlier step returned normally.
        /// </summary>
        protected override void CreateCore(CustomPropertyEditModel model)
        {
            IDbTransaction transaction = this.Session.DoTransaction(IsolationLevel.Unspecified, false);

            try
            {
                // The target type picks the property entity that the generic operation works on. A
                // target type with no case creates no per-type definition, but it still gets a
                // UIItem below.
                switch (model.TargetTypeID)
                {
                    case (int)DatabaseTargetType.Asset:
                        CustomPropertyDBOperation<AssetTypeProperty> assetOperation = new CustomPropertyDBOperation<AssetTypeProperty>(this.DatabaseLayer);
                        assetOperation.CreateCustomProperty(model);
                        break;

                    case (int)DatabaseTargetType.Contract:
                        CustomPropertyDBOperation<ContractProperty> propertyOperation = new CustomPropertyDBOperation<ContractProperty>(this.DatabaseLayer);
                        propertyOperation.CreateCustomProperty(model);
                        break;

                    case (int)DatabaseTargetType.SoftwareLicense:
                        CustomPropertyDBOperation<SoftwareLicenseTypeProperty> licenseOperation = new CustomPropertyDBOperation<SoftwareLicenseTypeProperty>(this.DatabaseLayer);
                        licenseOperation.CreateCustomProperty(model);
                        break;

                    case (int)DatabaseTargetType.SoftwareTitle:
                        CustomPropertyDBOperation<SoftwareTitleProperty> softwareTitleOperation = new CustomPropertyDBOperation<SoftwareTitleProperty>(this.DatabaseLayer);
                        softwareTitleOperation.CreateCustomProperty(model);
                        break;
                    case (int)DatabaseTargetType.Vendor:
                        CustomPropertyDBOperation<VendorProperty> vendorOperation = new CustomPropertyDBOperation<VendorProperty>(this.DatabaseLayer);
                        vendorOperation.CreateCustomProperty(model);
                        break;

                    case (int)DatabaseTargetType.PurchaseOrderDetail:
                        CustomPropertyDBOperation<PurchaseOrderDetailProperty> purchaseOrderDetailOperation = new CustomPropertyDBOperation<PurchaseOrderDetailProperty>(this.DatabaseLayer);
                        purchaseOrderDetailOperation.CreateCustomProperty(model);
                        break;

                    case (int)DatabaseTargetType.ComputerProperties:
                        CustomPropertyDBOperation<ComplianceComputerTypeProperty> complianceComputerOperation = new CustomPropertyDBOperation<ComplianceComputerTypeProperty>(this.DatabaseLayer);
                        complianceComputerOperation.CreateCustomProperty(model);
                        break;

                    case (int)DatabaseTargetType.User:
                        CustomPropertyDBOperation<ComplianceUserTypeProperty> userOperation = new CustomPropertyDBOperation<ComplianceUserTypeProperty>(this.DatabaseLayer);
                        userOperation.CreateCustomProperty(model);
                        break;

                    default:
                        break;
                }

                // MapFromModel reads TabID.Key and TabPropertyID.Key, so the model must carry both
                // selections before this call. It also fetches a sequence number and builds the
                // SQL fragments before the item is saved.
                UIItem item = new UIItem();
                MapFromModel(item, model);
                SaveItemAndRelatedObjects(item, model.SubTypeList);

                // The global cache entry is cleared before the commit call, and both happen only
                // after the item and its subtype links have been written.
                this.InvalidateCache();
                this.Session.ExplicitCommitTransaction();
            }
            finally
            {
                // Runs whether the steps succeeded or threw. When an exception skipped the commit,
                // the transaction is disposed without being committed.
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes a custom property by UIItem key. The per-type definition is removed first, using
        /// an operation chosen from the stored item's TargetTypeID, because no model is available
        /// here. The item itself is deleted afterwards in the same transaction.
        /// </summary>
        protected override void DeleteCore(int key)
        {
            IDbTransaction transaction = this.Session.DoTransaction(IsolationLevel.Unspecified, false);

            try
            {
                var customTab = this.Session.GetObjectByKey<UIItem>(key);
                switch (customTab.TargetTypeID)
                {
                    case (int)DatabaseTargetType.Asset:
                        CustomPropertyDBOperation<AssetTypeProperty> assetOperation = new CustomPropertyDBOperation<AssetTypeProperty>(this.DatabaseLayer);
                        assetOperation.DeleteCustomProperty(customTab);
                        break;

                    case (int)DatabaseTargetType.Contract:
                        CustomPropertyDBOperation<ContractProperty> propertyOperation = new CustomPropertyDBOperation<ContractProperty>(this.DatabaseLayer);
                        propertyOperation.DeleteCustomProperty(customTab);
                        break;

                    case (int)DatabaseTargetType.SoftwareLicense:
                        CustomPropertyDBOperation<SoftwareLicenseTypeProperty> licenseOperation = new CustomPropertyDBOperation<SoftwareLicenseTypeProperty>(this.DatabaseLayer);
                        licenseOperation.DeleteCustomProperty(customTab);
                        break;

                    case (int)DatabaseTargetType.SoftwareTitle:
                        CustomPropertyDBOperation<SoftwareTitleProperty> softwareTitleOperation = new CustomPropertyDBOperation<SoftwareTitleProperty>(this.DatabaseLayer);
                        softwareTitleOperation.DeleteCustomProperty(customTab);
                        break;

                    case (int)DatabaseTargetType.Vendor:
                        CustomPropertyDBOperation<VendorProperty> vendorOperation = new CustomPropertyDBOperation<VendorProperty>(this.DatabaseLayer);
                        vendorOperation.DeleteCustomProperty(customTab);
                        break;

                    case (int)DatabaseTargetType.PurchaseOrderDetail:
                        CustomPropertyDBOperation<PurchaseOrderDetailProperty> purchaseOrderDetailOperation = new CustomPropertyDBOperation<PurchaseOrderDetailProperty>(this.DatabaseLayer);
                        purchaseOrderDetailOperation.DeleteCustomProperty(customTab);
                        break;

                    case (int)DatabaseTargetType.ComputerProperties:
                        CustomPropertyDBOperation<ComplianceComputerTypeProperty> complianceComputerOperation = new CustomPropertyDBOperation<ComplianceComputerTypeProperty>(this.DatabaseLayer);
                        complianceComputerOperation.DeleteCustomProperty(customTab);
                        break;

                    case (int)DatabaseTargetType.User:
                        CustomPropertyDBOperation<ComplianceUserTypeProperty> userOperation = new CustomPropertyDBOperation<ComplianceUserTypeProperty>(this.DatabaseLayer);
                        userOperation.DeleteCustomProperty(customTab);
                        break;

                    default:
                        break;
                }
                // The item is deleted only after its per-type definition, then saved in the open
                // transaction before the cache is cleared and the transaction committed.
                customTab.Delete();

                this.Session.Save(customTab);

                this.InvalidateCache();
                this.Session.ExplicitCommitTransaction();
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Updates the per-type definition, then remaps the existing UIItem from the model. The
        /// operation is chosen by the model's TargetTypeID, while the item is loaded by key, so
        /// both are passed to UpdateCustomProperty.
        /// </summary>
        protected override void UpdateCore(int key, CustomPropertyEditModel model)
        {
            IDbTransaction transaction = this.Session.DoTransaction(IsolationLevel.Unspecified, false);

            try
            {
                var customTab = this.Session.GetObjectByKey<UIItem>(key);
                switch (model.TargetTypeID)
                {
                    case (int)DatabaseTargetType.Asset:
                        CustomPropertyDBOperation<AssetTypeProperty> assetOperation = new CustomPropertyDBOperation<AssetTypeProperty>(this.DatabaseLayer);
                        assetOperation.UpdateCustomProperty(customTab, model);
                        break;

                    case (int)DatabaseTargetType.Contract:
                        CustomPropertyDBOperation<ContractProperty> propertyOperation = new CustomPropertyDBOperation<ContractProperty>(this.DatabaseLayer);
                        propertyOperation.UpdateCustomProperty(customTab, model);
                        break;

                    case (int)DatabaseTargetType.SoftwareLicense:
                        CustomPropertyDBOperation<SoftwareLicenseTypeProperty> licenseOperation = new CustomPropertyDBOperation<SoftwareLicenseTypeProperty>(this.DatabaseLayer);
                        licenseOperation.UpdateCustomProperty(customTab, model);
                        break;

                    case (int)DatabaseTargetType.SoftwareTitle:
                        CustomPropertyDBOperation<SoftwareTitleProperty> softwareTitleOperation = new CustomPropertyDBOperation<SoftwareTitleProperty>(this.DatabaseLayer);
                        softwareTitleOperation.UpdateCustomProperty(customTab, model);
                        break;

                    case (int)DatabaseTargetType.Vendor:
                        CustomPropertyDBOperation<VendorProperty> vendorOperation = new CustomPropertyDBOperation<VendorProperty>(this.DatabaseLayer);
                        vendorOperation.UpdateCustomProperty(customTab, model);
                        break;

                    case (int)DatabaseTargetType.PurchaseOrderDetail:
                        CustomPropertyDBOperation<PurchaseOrderDetailProperty> purchaseOrderDetailOperation = new CustomPropertyDBOperation<PurchaseOrderDetailProperty>(this.DatabaseLayer);
                        purchaseOrderDetailOperation.UpdateCustomProperty(customTab, model);
                        break;

                    case (int)DatabaseTargetType.ComputerProperties:
                        CustomPropertyDBOperation<ComplianceComputerTypeProperty> complianceComputerOperation = new CustomPropertyDBOperation<ComplianceComputerTypeProperty>(this.DatabaseLayer);
                        complianceComputerOperation.UpdateCustomProperty(customTab, model);
                        break;

                    case (int)DatabaseTargetType.User:
                        CustomPropertyDBOperation<ComplianceUserTypeProperty> userOperation = new CustomPropertyDBOperation<ComplianceUserTypeProperty>(this.DatabaseLayer);
                        userOperation.UpdateCustomProperty(customTab, model);
                        break;

                    default:
                        break;
                }
                // MapFromModel fetches a new SequenceNumber from the stored procedure on every
                // update, not only on create, and rewrites the SQL fragments. The subtype links
                // are then replaced from the model's current selection.
                MapFromModel(customTab, model);
                SaveItemAndRelatedObjects(customTab, model.SubTypeList);

                this.InvalidateCache();
                this.Session.ExplicitCommitTransaction();
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the subtype picker for a target type: every subtype as an (ID, display name)
        /// option, selecting the given IDs, or every ID when the selection is null or empty. For
        /// example, with subtypes 1, 2 and 3, passing {2} selects only 2, and passing {} selects
        /// all three. Returns null when GetSubTypeI18N has no subtype table for the type.
        /// </summary>
        public StringWithMultiKey<int> GetObjectSubtypes(int objectTypeID, int[] objectSubtypeID)
        {
            StringWithMultiKey<int> result = null;
            NameIDInfoI18NCollection val = this.GetSubTypeI18N(objectTypeID);

            if (val != null)
            {
                result = new StringWithMultiKey<int>(
                    objectSubtypeID != null && objectSubtypeID.Length > 0 ? objectSubtypeID : (from i in val select i.ID),
                    from i in val
                    select new KeyValuePair<int, string>(i.ID, i.DisplayName)
                    );
            }
            return result;
        }

        /// <summary>
        /// Reads the name of a TargetType row by ID. The lookup result is passed to Ensure.NotNull
        /// before its name is read.
        /// </summary>
        protected string GetTargetTypeName(int objectTypeID)
        {
            TargetType selectedTargetType = this.Session.GetObjectByKey<TargetType>(objectTypeID);
            Welrotec.Web.Core.Ensure.NotNull("TargetType", selectedTargetType);

            return selectedTargetType.TargetTypeName;
        }

        /// <summary>
        /// Only asset, contract, software license and computer targets have subtype tables here.
        /// Every other ID, including vendor, purchase order detail, software title and user,
        /// returns null, which GetObjectSubtypes passes on as a null picker.
        /// </summary>
        protected NameIDInfoI18NCollection GetSubTypeI18N(int objectTypeID)
        {
            NameIDInfoI18NCollection subTypeList = null;

            switch (objectTypeID)
            {

                case (int)DatabaseTargetType.Asset:
                    subTypeList = new NameIDInfoI18NCollection(this.Session.Query<AssetType>());
                    break;

                case (int)DatabaseTargetType.Contract:
                    subTypeList = new NameIDInfoI18NCollection(this.Session.Query<ContractType>());
                    break;

                case (int)DatabaseTargetType.SoftwareLicense:
                    subTypeList = new NameIDInfoI18NCollection(this.Session.Query<SoftwareLicenseType>());
                    break;

                case (int)DatabaseTargetType.ComputerProperties:
                    subTypeList = new NameIDInfoI18NCollection(this.Session.Query<ComplianceComputerType>());
                    break;

                default:
                    break;

            }

            return subTypeList;
        }

        /// <summary>
        /// Copies the editable fields into the UIItem. The tab and the property it is placed
        /// relative to come from the Key of TabID and TabPropertyID, so both must be non-null when
        /// this runs.
        /// </summary>
        protected virtual void MapFromModel(UIItem item, CustomPropertyEditModel model)
        {
            item.TargetTypeID = model.TargetTypeID;
            item.ItemResourceName = model.ResourceName;
            item.ItemName = model.DisplayName;
            item.UIFieldTypeID = model.UIFieldTypeID;
            item.UIInsertTypeID = model.UIInsertTypeID;
            item.UIAlignmentTypeID = model.UIAlignmentTypeID;
            item.TabName = model.TabID.Key;
            item.RelativePositionTo = model.TabPropertyID.Key;
            item.Width = model.UIWidth;

            // The next number within this target type is read through an output parameter of
            // UIItemGetNextSequenceNumberByTargetTypeID. The value is cast straight to int, so the
            // procedure must return a non-null value.
            DatabaseParameter targetTypeIDParam = this.DatabaseLayer.CreateParameter("@TargetTypeID", model.TargetTypeID, DbType.Int32, ParameterDirection.Input);
            DatabaseParameter sequenceNumberParam = this.DatabaseLayer.CreateParameter("@NextSequenceNumber", DbType.Int32, ParameterDirection.Output);
            this.DatabaseLayer.Execute("UIItemGetNextSequenceNumberByTargetTypeID", targetTypeIDParam, sequenceNumberParam);
            item.SequenceNumber = (int)sequenceNumberParam.Value;

            // Populate SQL column entries in UIItem
            PopulateSQLColumns(item, model.PropertyIDList);

            // Serialize Drop-Down list
            var val = (from x in model.DropDownList where x != null select new CustomPropertyDropDownItem { Key = x.Name, Value = x.Name }).ToList();
            // Null entries are dropped, and each remaining name is used as both key and value. The
            // empty prefix and namespace pair stops XmlSerializer from writing its default
            // namespace declarations. The XML string goes into DataSource, and MapToModel later
            // rebuilds the list from the keys of ModelProperty(item).DataSource.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlSerializer xmlSerializer = new XmlSerializer(val.GetType());
            StringWriter textWriter = new StringWriter();
            xmlSerializer.Serialize(textWriter, val, ns);
            item.DataSource = textWriter.ToString();
        }

        /// <summary>
        /// Fills the model from a stored item. Drop-down options become entries named after each
        /// key, and a null DataSource yields an empty list instead of null.
        /// </summary>
        protected virtual void MapToModel(UIItem item, CustomPropertyEditModel model)
        {
            model.CustomPropertyID = item.UIItemID;
            model.ResourceName = item.ItemResourceName;
            model.DropDownList = (new ModelProperty(item).DataSource ?? new List<KeyValuePair<string, string>>()).Select(i => new CustomPropertyDropDownListItem { Name = i.Key }).ToList();
            model.DisplayName = item.ItemName;
            model.TargetTypeID = item.TargetTypeID;
            model.TargetTypeName = GetTargetTypeName(model.TargetTypeID);

            // Get target subtype
            IEnumerable<UIItemTargetSubType> itemTargetSubTypeList = this.Session.GetObjectsByField<UIItemTargetSubType>("UIItemID", item.UIItemID);
            // The stored UIItemTargetSubType rows give the selected subtype IDs. When the item has
            // none, the empty array makes GetObjectSubtypes select every subtype.
            model.SubTypeList = GetObjectSubtypes(model.TargetTypeID, (from i in itemTargetSubTypeList select i.TargetSubTypeID).ToArray());

            model.UIFieldTypeID = item.UIFieldTypeID;
            model.UIInsertTypeID = item.UIInsertTypeID;
            model.UIAlignmentTypeID = item.UIAlignmentTypeID;
            model.UIWidth = item.Width;
            model.TabName = item.TabName;
            model.RelativePositionTo = item.RelativePositionTo;

            // The item's own ID goes to the property list lookup, and the tab and position choices
            // are preselected from the stored TabName and RelativePositionTo. propertyList is used
            // without a null check, so the item's target type must be one of the cases handled by
            // GetObjectModelPropertyList.
            ModelPropertyList propertyList = GetObjectModelPropertyList(model.TargetTypeID, model.SubTypeList != null ? model.SubTypeList.Key.ToArray() : new int[] { }, item.UIItemID);
            model.TabID = propertyList.TabList(item.TabName);
            model.TabPropertyID = propertyList.PropertyList(item.TabName, item.RelativePositionTo);
        }

        /// <summary>
        /// Builds the tab and property choices for a target type. OverrideTableName points the
        /// UIItem query at dbo.UIItemGetBySameTargetSubTypeIDs, given the item ID (0 when there is
        /// none) and the subtype IDs joined by spaces; for example, {4, 7} becomes "4 7". Results
        /// are filtered to the target type and ordered by SequenceNumber.
        /// </summary>
        public ModelPropertyList GetObjectModelPropertyList(int objectTypeID, int[] subTypes, int? uiItemID)
        {
            this.Session.OverrideTableName<UIItem>("dbo.UIItemGetBySameTargetSubTypeIDs({0}, {1})", new object[] {
                    uiItemID.HasValue ? uiItemID.Value : 0,
                    string.Join(" ", subTypes)});
                
            var uiItems = this.Session.Query<UIItem>().Where(i => i.TargetTypeID == objectTypeID).OrderBy(i => i.SequenceNumber).ToList();

            object modelObject = null;

            // A blank edit model of the matching screen lets ModelPropertyList.FromModel work out
            // the available tabs and properties together with the existing items. Subtyped targets
            // carry the subtype selection on that model. A target type with no case leaves
            // modelObject null, and the method then returns null.
            switch (objectTypeID)
            {
                case (int)DatabaseTargetType.Asset:
                    modelObject = new AssetsEditModel { SelectedAssetTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.Contract:
                    modelObject = new ContractEditModel { SelectedContractTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.SoftwareLicense:
                    modelObject = new LicenseEditModel { SelectedLicenseTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.ComputerProperties:
                    modelObject = new ComputerPropertiesModel { SelectedComplianceComputerTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.Vendor:
                    modelObject = new VendorEditModel();
                    break;

                case (int)DatabaseTargetType.PurchaseOrderDetail:
                    modelObject = new PurchaseEditModel();
                    break;


                case (int)DatabaseTargetType.SoftwareTitle:
                    modelObject = new ApplicationEditModel();
                    break;

                case (int)DatabaseTargetType.User:
                    modelObject = new UserEditModel();
                    break;

                default:
                    break;
            }

            ModelPropertyList propertyList = null;

            if (modelObject != null)
            {
                propertyList = ModelPropertyList.FromModel(modelObject, modelObject.GetType(), uiItems);
            }

            return propertyList;
        }

        /// <summary>
        /// Rebuilds the tab and property choices on a model being edited. With subtypes, the UIItem
        /// source is the same function used in GetObjectModelPropertyList, given the model's
        /// CustomPropertyID. Without subtypes, the plain table is queried and the model's own item
        /// is excluded by ID. Unlike GetObjectModelPropertyList, this query does not order items by
        /// SequenceNumber.
        /// </summary>
        public void PopulateTabAndPropertyList(CustomPropertyEditModel model)
        {
            int[] subTypes = model.SubTypeList != null ? model.SubTypeList.Key.ToArray() : new int[] { };

            IList<UIItem> uiItems = null;

            if (model.HasSubTypes)
            {
                this.Session.OverrideTableName<UIItem>("dbo.UIItemGetBySameTargetSubTypeIDs({0}, {1})", new object[] {
                                        model.CustomPropertyID,
                                        string.Join(" ", subTypes)});
                uiItems = this.Session.Query<UIItem>().Where(i => i.TargetTypeID == model.TargetTypeID).ToList();
            }
            else
            {
                uiItems = this.Session.Query<UIItem>().Where(i => i.TargetTypeID == model.TargetTypeID && i.UIItemID != model.CustomPropertyID).ToList();
            }

            // The same target-type-to-model mapping as in GetObjectModelPropertyList. For a target
            // type with no case, the model's TabID and TabPropertyID are left untouched.
            object modelObject = null;
            switch (model.TargetTypeID)
            {
                case (int)DatabaseTargetType.Asset:
                    modelObject = new AssetsEditModel { SelectedAssetTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.Contract:
                    modelObject = new ContractEditModel { SelectedContractTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.SoftwareLicense:
                    modelObject = new LicenseEditModel { SelectedLicenseTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.ComputerProperties:
                    modelObject = new ComputerPropertiesModel { SelectedComplianceComputerTypeIDsForCPW = subTypes };
                    break;

                case (int)DatabaseTargetType.Vendor:
                    modelObject = new VendorEditModel();
                    break;

                case (int)DatabaseTargetType.PurchaseOrderDetail:
                    modelObject = new PurchaseEditModel();
                    break;


                case (int)DatabaseTargetType.SoftwareTitle:
                    modelObject = new ApplicationEditModel();
                    break;

                case (int)DatabaseTargetType.User:
                    modelObject = new UserEditModel();
                    break;

                default:
                    break;
            }

            ModelPropertyList propertyList = null;

            if (modelObject != null)
            {
                propertyList = ModelPropertyList.FromModel(modelObject, modelObject.GetType(), uiItems);

                // For tabs that already have mapped properties, the tab in the UIItem should be used, otherwise a default tab is chosen
                model.TabID = propertyList.TabList(model.TabID != null && !String.IsNullOrWhiteSpace(model.TabID.Key) ? model.TabID.Key : model.TabName);
                // The property selection follows the same rule as the tab: a non-blank posted
                // TabPropertyID key wins, otherwise the stored RelativePositionTo is used. The
                // lookup always runs within the tab just chosen.
                model.TabPropertyID = propertyList.PropertyList(model.TabID.Key, model.TabPropertyID != null && !String.IsNullOrWhiteSpace(model.TabPropertyID.Key) ? model.TabPropertyID.Key : model.RelativePositionTo);
            }
        }

        /// <summary>
        /// Rebuilds the subtype picker for the model's target type, keeping the posted selection.
        /// An empty selection ends with every subtype selected. When HasSubTypes is false,
        /// SubTypeList is left as it is.
        /// </summary>
        public void PopulateSubtypes(CustomPropertyEditModel model)
        {
            // Change in subtypes results in a new search
            if (model.HasSubTypes)
            {
                model.SubTypeList = GetObjectSubtypes(model.TargetTypeID, model.SubTypeList.Key.ToArray());
            }
        }

        /// <summary>
        /// Derives the SQL fragments stored on the item, so the custom property can be selected,
        /// joined and filtered like a column. The alias is the item name with spaces removed and
        /// each ']' doubled to fit inside square brackets; for example, "Serial No]" becomes the
        /// alias [SerialNo]]].
        /// </summary>
        protected virtual void PopulateSQLColumns(UIItem item, int[] ids)
        {
            // Remove all empty spaces for the custom property column
            string itemName = item.ItemName.Replace(" ", string.Empty).Replace("]", "]]");

            // Populate both the Select and From SQL
            string fromTable = string.Empty;
            // Each target type left-joins its own property value table to its owning table by ID,
            // so owner rows without a value still appear. For example, an asset item named "Serial
            // No" with ids {3, 5} gives a join ending in [SerialNo].AssetTypePropertyID IN (3, 5).
            // An unmatched type leaves FromTable empty, while SelectName and WhereClause are still
            // set.
            switch (item.TargetTypeID)
            {
                case (int)DatabaseTargetType.Asset:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.AssetPropertyValue AS [{0}] ON Asset.AssetID = [{0}].AssetID AND [{0}].AssetTypePropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                case (int)DatabaseTargetType.Contract:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.ContractPropertyValue AS [{0}] ON Contract.ContractID = [{0}].ContractID AND [{0}].ContractPropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                case (int)DatabaseTargetType.SoftwareLicense:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.SoftwareLicensePropertyValue AS [{0}] ON SoftwareLicense.SoftwareLicenseID = [{0}].SoftwareLicenseID AND [{0}].SoftwareLicenseTypePropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                case (int)DatabaseTargetType.ComputerProperties:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.ComplianceComputerPropertyValue AS [{0}] ON ComplianceComputer.ComplianceComputerID = [{0}].ComplianceComputerID AND [{0}].ComplianceComputerTypePropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                case (int)DatabaseTargetType.Vendor:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.VendorPropertyValue AS [{0}] ON Vendor.VendorID = [{0}].VendorID AND [{0}].VendorPropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                case (int)DatabaseTargetType.PurchaseOrderDetail:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.PurchaseOrderDetailPropertyValue AS [{0}] ON PurchaseOrderDetail.PurchaseOrderDetailID = [{0}].PurchaseOrderDetailID AND [{0}].PurchaseOrderDetailPropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                case (int)DatabaseTargetType.SoftwareTitle:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.SoftwareTitlePropertyValue AS [{0}] ON SoftwareTitle.SoftwareTitleID = [{0}].SoftwareTitleID AND [{0}].SoftwareTitlePropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                case (int)DatabaseTargetType.User:
                    fromTable = string.Format("LEFT OUTER JOIN dbo.ComplianceUserPropertyValue AS [{0}] ON ComplianceUser.ComplianceUserID = [{0}].ComplianceUserID AND [{0}].ComplianceUserTypePropertyID IN ({1})", itemName, string.Join(", ", ids));
                    break;

                default:
                    break;
            }

            // The SELECT fragment exposes the value under the alias. The WHERE fragment is only
            // the bare value column, with no condition attached.
            item.SelectName = string.Format("[{0}].PropertyValue AS [{0}]", itemName);
            item.WhereClause = string.Format("[{0}].PropertyValue", itemName);
            item.FromTable = fromTable;
        }

        /// <summary>
        /// Saves <see cref="UIItem"/> and <see cref="UIItemTargetSubType"/> (when applicable).
        /// </summary>
        /// <param name="item">Item to save</param>
        /// <param name="targetSubTypeList">Subtype list to replace</param>
        private void SaveItemAndRelatedObjects(UIItem item, StringWithMultiKey<int> targetSubTypeList)
        {
            // The item is saved first because the subtype rows are built from item.UIItemID.
            this.Session.Save(item);

            // A null list, as for target types without subtypes, leaves the stored subtype rows
            // unchanged. Otherwise one row per selected subtype ID is built and handed to
            // ReplaceSubsetByUIItemID for this item.
            if (targetSubTypeList != null)
            {
                UIItemTargetSubTypeCollection newTargetSubType = new UIItemTargetSubTypeCollection();
                foreach (var objectSubType in targetSubTypeList.Key)
                {
                    newTargetSubType.Add(new UIItemTargetSubType(item.UIItemID, objectSubType));
                }

                // Do a DB operation as there are no changes methods in place when creating objects via UOW (no changes to DB until commit).
                this.DatabaseLayer.UIItemTargetSubType.ReplaceSubsetByUIItemID(item.UIItemID, newTargetSubType);
            }
        }

        /// <summary>
        /// Returns the items of one target type and subtype, ordered by SequenceNumber. The
        /// override must be set before the query, so that Query&lt;UIItem&gt; reads from the
        /// UIItemGetAllByTargetTypeAndTargetSubType function with these two arguments.
        /// </summary>
        public IEnumerable<UIItem> GetUIItems(int targetTypeID, int subTypeID)
        {
            // Get the tabs used in the table which used the specified SubType(s)
            this.Session.OverrideTableName<UIItem>("UIItemGetAllByTargetTypeAndTargetSubType({0}, {1})", new object[] {
                targetTypeID, subTypeID
            });
            return this.Session.Query<UIItem>().OrderBy(i => i.SequenceNumber).ToList();
        }

        /// <summary>
        /// Clears the global CustomProperties entry through HttpContext.Current, so it must run
        /// during an HTTP request. Create, update and delete each call it just before committing.
        /// </summary>
        public void InvalidateCache()
        {
            HttpContext.Current.Cache.Invalidate(CacheScope.Global, "CustomProperties");
        }
    }
}
