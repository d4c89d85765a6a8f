/*
 * Exercises custom property definitions end to end inside an "admin" web request. Each test
 * defines properties through the custom properties service, mostly through SaveProperty, which
 * starts from an empty edit model for a target type. It then loads, saves and lists the owning
 * records to check placement, sub type filtering, drop-down items, type validation and stored
 * values. Assertions pick properties out by resource name or prefix, not by counting them.
 * SetNumberRefusingText and NewUser wrap the repeated set-and-save steps for numeric values and
 * for new users.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using GalveTix.EnumerationEntities;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Users;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.CustomProperties;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class CustomPropertyTests
    {
        [Fact]
        public void ALicenceCustomPropertyIsCreatedAndListedForLicences()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var service = WebHost.Resolve<ICustomPropertiesService>();
                // The licence listing is checked here and again after the new property is saved,
                // so adding a SoftwareLicense property is shown not to break GetAllLicenses.
                Assert.NotNull(WebHost.Resolve<ILogic>().Licenses.GetAllLicenses().ToList());
                // A different target type, Contract, is expected to have no custom properties at
                // this point, read with the false flag.
                Assert.Empty(service.GetCustomPropertiesMetadataByTargetTypeID((int)DatabaseTargetType.Contract, false));

                // Built by hand instead of from GetEmptyCustomPropertyForEdit, so the tab and the
                // anchor property are given directly as keyed values.
                var property = new CustomPropertyEditModel
                {
                    TargetTypeID = (int)DatabaseTargetType.SoftwareLicense,
                    ResourceName = "CostCentre",
                    DisplayName = "Cost centre",
                    UIFieldTypeID = (int)UIFieldType.String,
                    TabID = new StringWithKey<string>("General"),
                    TabPropertyID = new StringWithKey<string>("Name")
                };
                // Saved through the persistence strategy rather than the service; the metadata
                // read below shows that the strategy's save is visible to the service.
                WebHost.Resolve<CustomPropertyPersistenceStrategy>().Save(property);

                // The ResourceName comes back as PropertyName, and Single also fails if the name
                // was stored more than once.
                var stored = service.GetCustomPropertiesMetadataByTargetTypeID((int)DatabaseTargetType.SoftwareLicense, false).Single(p => p.PropertyName == "CostCentre");
                Assert.Equal("Cost centre", stored.DisplayName);
                // Per the stored metadata, values of a SoftwareLicense property go to the table
                // named here.
                Assert.Equal("SoftwareLicensePropertyValue", stored.PropertyValueTable);
                Assert.NotNull(WebHost.Resolve<ILogic>().Licenses.GetAllLicenses().ToList());
            }
        }

        [Fact]
        public void LicenceCustomPropertiesArePlacedEditedAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ICustomPropertiesService service = WebHost.Resolve<ILogic>().CustomProperties;
                // An Asset property placed after Name is set up first. The next two asserts then
                // show that placement choices are kept per target type: neither ComputerProperties
                // nor SoftwareLicense offers it.
                SaveProperty(WebHost.Resolve<ILogic>(), DatabaseTargetType.Asset, "BesideAssetName", "Beside asset name", UIInsertType.After, "Name");
                Assert.DoesNotContain(service.GetEmptyCustomPropertyForEdit((int)DatabaseTargetType.ComputerProperties).TabPropertyID.PossibleValues, p => (string)p.Key == "BesideAssetName");
                CustomPropertyEditModel seats = service.GetEmptyCustomPropertyForEdit((int)DatabaseTargetType.SoftwareLicense);
                Assert.DoesNotContain(seats.TabPropertyID.PossibleValues, p => (string)p.Key == "BesideAssetName");
                // A fresh edit model defaults to the General tab, so its TabPropertyID choices are
                // General's properties.
                Assert.Equal("General", seats.TabID.Key);
                seats.ResourceName = "PlacedSeats";
                seats.DisplayName = "Placed seats";
                seats.UIInsertTypeID = (int)UIInsertType.After;
                // Anchoring after Name puts PlacedSeats directly behind Name, which the choice
                // list checked further down reflects.
                seats.TabPropertyID.Key = "Name";
                service.SaveCustomProperty(seats);

                CustomPropertyEditModel region = service.GetEmptyCustomPropertyForEdit((int)DatabaseTargetType.SoftwareLicense);
                region.ResourceName = "PlacedRegion";
                region.DisplayName = "Placed region";
                // After the tab changes, PopulatePlacementControls reloads TabPropertyID's choices
                // for ComplianceTab before MeasurementDate is picked from them; otherwise the
                // choices would still be those filled for General.
                region.TabID.Key = "ComplianceTab";
                service.PopulatePlacementControls(region);
                region.TabPropertyID.Key = "MeasurementDate";
                service.SaveCustomProperty(region);

                // The saved property is found again through GetUIItems by its resource name. Its
                // UIItemID is the ID that GetCustomPropertyForEdit and DeleteCustomProperty take.
                int regionID = service.GetUIItems((int)DatabaseTargetType.SoftwareLicense, 1).Single(i => i.ItemResourceName == "PlacedRegion").UIItemID;
                CustomPropertyEditModel loaded = service.GetCustomPropertyForEdit(regionID);
                // The reloaded model keeps the tab and the anchor chosen before the save.
                Assert.Equal(new[] { "ComplianceTab", "MeasurementDate" }, new[] { loaded.TabID.Key, loaded.TabPropertyID.Key });
                loaded.TabID.Key = "General";
                service.PopulatePlacementControls(loaded);
                // Moving the property back to General and repopulating lists General's anchors in
                // order: Name, then PlacedSeats (inserted after Name above), then Publisher.
                Assert.Equal(new object[] { "Name", "PlacedSeats", "Publisher" }, loaded.TabPropertyID.PossibleValues.Select(p => p.Key).Take(3));

                loaded.DisplayName = "Placed regions";
                // SubTypeList.Key holds the selected sub type IDs; two are selected before the
                // renamed property is saved.
                loaded.SubTypeList.Key = new[] { 1, 2 };
                service.SaveCustomProperty(loaded);
                service.DeleteCustomProperty(service.GetUIItems((int)DatabaseTargetType.SoftwareLicense, 1).Single(i => i.ItemResourceName == "PlacedSeats").UIItemID);

                // Read with the true flag this time, the renamed region property appears twice and
                // the deleted PlacedSeats does not appear at all.
                var stored = service.GetCustomPropertiesMetadataByTargetTypeID((int)DatabaseTargetType.SoftwareLicense, true).Where(p => p.PropertyName.StartsWith("Placed")).ToList();
                Assert.Equal(new[] { "Placed regions", "Placed regions" }, stored.Select(p => p.DisplayName));
                Assert.Equal("Placed regions", service.GetCustomPropertyForEdit(regionID).DisplayName);
                Assert.DoesNotContain(service.GetUIItems((int)DatabaseTargetType.SoftwareLicense, 1), i => i.ItemResourceName == "PlacedSeats");
            }
        }

        [Fact]
        public void ADropDownCustomPropertyOffersItsItemsOnUsers()
        {
            // Besides admin, the create and modify rights named here cover the contracts,
            // applications, licences and purchase orders that are saved or loaded below.
            using (WebHost.BeginRequest("admin", "CMContracts_create", "CMContracts_modify", "CMApplications_create", "CMLicenses_create", "CMPurchaseOrders_create"))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                // A drop-down User property with two items, inserted after LastName.
                SaveProperty(logic, DatabaseTargetType.User, "UserTier", "User tier", UIInsertType.After, "LastName", UIFieldTypeEnumeration.CtrDropDown, "Gold", "Silver");

                // NewUser returns each saved user's ID, which is used below to read the user back.
                int gold = NewUser(logic, "Goldie", "UserTier", "Gold");
                int silver = NewUser(logic, "Silvia", "UserTier", "Silver");

                // A drop-down value comes back as a StringWithKey. Its Key is the chosen item, its
                // ValueRange lists the items in the order they were defined, and its ToString
                // gives the item text.
                var goldTier = (StringWithKey<string>)logic.Users.GetUserForEdit(gold).GetPropertyValue("UserTier");
                Assert.Equal("Gold", goldTier.Key);
                Assert.Equal(new[] { "Gold", "Silver" }, goldTier.ValueRange.Select(i => i.Value));
                Assert.Equal("Silver", logic.Users.GetUserForEdit(silver).GetPropertyValue("UserTier").ToString());
                // CustomPropertyHelper exposes the same items as the property's DataSource for the
                // User object type.
                Assert.Equal(new[] { "Gold", "Silver" }, CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(ComplianceObjectType.User).Single(p => p.PropertyName == "UserTier").DataSource.Select(i => i.Key));
                var listed = logic.Users.GetUsers().Where(u => u.ComplianceUserID == gold || u.ComplianceUserID == silver).OrderBy(u => u.ComplianceUserID).ToList();
                // Listed users carry custom values as generated properties named from the object
                // type and the resource name, read here by reflection.
                Assert.Equal(new object[] { "Gold", "Silver" }, listed.Select(u => u.GetType().GetProperty("CustomProperty_ComplianceUserTypeProperty_UserTier").GetValue(u)));

                // A Contract property saved with no placement or field type set still appears on a
                // new contract, so the empty model's defaults are enough to save it.
                CustomPropertyEditModel placedByDefault = logic.CustomProperties.GetEmptyCustomPropertyForEdit((int)DatabaseTargetType.Contract);
                placedByDefault.ResourceName = placedByDefault.DisplayName = "PlacedByDefault";
                logic.CustomProperties.SaveCustomProperty(placedByDefault);
                SaveProperty(logic, DatabaseTargetType.Contract, "ContractRisk", "Contract risk", UIInsertType.After, "ContractNo", UIFieldTypeEnumeration.CtrDropDown, "Low", "Medium", "High");
                var contracts = WebHost.Resolve<ContractEditPersistenceStrategy>();
                ContractEditModel contract = contracts.LoadEmpty(ContractType.General);
                Assert.Contains("PlacedByDefault", contract.GetCustomProperties().Keys);
                contract.ContractNo = "RISK-1";
                // A value outside Low, Medium and High is refused with a ValidationException whose
                // message names both the value and the display name.
                Assert.Equal("The value 'Extreme' is not valid for Contract risk.", Assert.Throws<ValidationException>(() => contract.SetCustomPropertyValue("ContractRisk", "Extreme")).Message);
                contract.SetCustomPropertyValue("ContractRisk", "High");
                contracts.Save(contract);

                // A newly defined Contract property carries sub types 1, 2 and 3 in its
                // SubTypeList.
                CustomPropertyEditModel risk = logic.CustomProperties.GetCustomPropertyForEdit(logic.CustomProperties.GetUIItems((int)DatabaseTargetType.Contract, 3).Single(i => i.ItemResourceName == "ContractRisk").UIItemID);
                Assert.Equal(new[] { 1, 2, 3 }, risk.SubTypeList.Key);
                risk.SubTypeList.Key = new[] { 1, 2 };
                // Narrowing the sub types to 1 and 2 keeps the name and the items on reload. The
                // property then drops out of the items GetUIItems returns for 3, while the
                // contract saved earlier still reads High.
                logic.CustomProperties.SaveCustomProperty(risk);
                risk = logic.CustomProperties.GetCustomPropertyForEdit(risk.CustomPropertyID);
                Assert.Equal(new[] { "ContractRisk", "Low", "Medium", "High" }, new[] { risk.ResourceName }.Concat(risk.DropDownList.Select(i => i.Name)));
                Assert.Equal(new[] { 1, 2 }, risk.SubTypeList.Key);
                Assert.DoesNotContain(logic.CustomProperties.GetUIItems((int)DatabaseTargetType.Contract, 3), i => i.ItemResourceName == "ContractRisk");
                Assert.Equal("High", ((StringWithKey<string>)contracts.Load(contract.ContractId).GetPropertyValue("ContractRisk")).Key);

                // The same refusal of unknown items is checked on four more target types. The
                // application is saved first so that Load has an ID to load.
                SaveProperty(logic, DatabaseTargetType.Vendor, "VendorTier", "Vendor tier", UIInsertType.After, "Name", UIFieldTypeEnumeration.CtrDropDown, "Gold", "Silver");
                SaveProperty(logic, DatabaseTargetType.SoftwareLicense, "Spend", "Spend", UIInsertType.After, "Notes", UIFieldTypeEnumeration.CtrDropDown, "Capex", "Opex");
                SaveProperty(logic, DatabaseTargetType.PurchaseOrderDetail, "Priority", "Priority", UIInsertType.After, "Description", UIFieldTypeEnumeration.CtrDropDown, "P1", "P2");
                SaveProperty(logic, DatabaseTargetType.SoftwareTitle, "AppRisk", "App risk", UIInsertType.After, "Name", UIFieldTypeEnumeration.CtrDropDown, "Low", "High");
                var applications = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                ApplicationEditModel application = applications.LoadEmpty();
                application.Publisher = application.Product = application.Name = "Risky App";
                applications.Save(application);
                Assert.Throws<ValidationException>(() => logic.Vendors.GetEmptyVendorForEdit().SetCustomPropertyValue("VendorTier", "Bronze"));
                Assert.Throws<ValidationException>(() => logic.Licenses.GetEmptyLicenseForEdit(1).SetCustomPropertyValue("Spend", "Barter"));
                Assert.Throws<ValidationException>(() => logic.Purchases.GetEmptyPurchaseForEdit().SetCustomPropertyValue("Priority", "P9"));
                Assert.Throws<ValidationException>(() => applications.Load(application.SoftwareTitleID).SetCustomPropertyValue("AppRisk", "Medium"));
            }
        }

        [Fact]
        public void LicenceCustomPropertyValuesAreSavedAndReadBack()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                // A property with the empty model's field type, inserted before Notes.
                SaveProperty(logic, DatabaseTargetType.SoftwareLicense, "BudgetCode", "Budget code", UIInsertType.Before, "Notes");
                var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();

                var ids = new List<int>();
                // Two licences with different codes show that values are kept per record, not per
                // property.
                foreach (string code in new[] { "BC-100", "BC-200" })
                {
                    // LoadEmpty(1) gives a new licence model; Save fills its SoftwareLicenseID,
                    // which is collected for reading the value back.
                    LicenseEditModel license = strategy.LoadEmpty(1);
                    license.Name = "Budget licence " + code;
                    license.SetCustomPropertyValue("BudgetCode", code);
                    strategy.Save(license);
                    ids.Add(license.SoftwareLicenseID);
                }

                Assert.Equal(new object[] { "BC-100", "BC-200" }, ids.Select(id => logic.Licenses.GetLicenseForEdit(id).GetPropertyValue("BudgetCode")));
                LicenseEditModel changed = logic.Licenses.GetLicenseForEdit(ids[1]);
                // Setting a new value on the second licence and saving again replaces the stored
                // value; the read below returns only the new one.
                changed.SetCustomPropertyValue("BudgetCode", "BC-300");
                strategy.Save(changed);
                Assert.Equal("BC-300", logic.Licenses.GetLicenseForEdit(ids[1]).GetPropertyValue("BudgetCode"));
            }
        }

        [Fact]
        public void ACustomPropertyValueOfTheWrongTypeIsRefused()
        {
            using (WebHost.BeginRequest("admin", "CMAssets_create", "CMAssets_modify"))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                // A decimal field: text is refused with a ValidationException, and a numeric
                // string is stored as a number.
                SaveProperty(logic, DatabaseTargetType.User, "BadgeNumber", "Badge number", UIInsertType.After, "FirstName", UIFieldTypeEnumeration.CtrDecimal);

                UserEditModel user = logic.Users.GetEmptyUserForEdit();
                var refused = Assert.Throws<ValidationException>(() => user.SetCustomPropertyValue("BadgeNumber", "twelve"));
                Assert.Equal("The value 'twelve' is not valid for Badge number.", refused.Message);
                user.SetCustomPropertyValue("BadgeNumber", "12");
                // The string "12" reads back as the number 12, not as text.
                Assert.Equal(12, user.GetPropertyValue("BadgeNumber"));

                SaveProperty(logic, DatabaseTargetType.Asset, "RackUnits", "Rack units", UIInsertType.After, "Asset_tag", UIFieldTypeEnumeration.CtrDecimal);
                var assets = WebHost.Resolve<AssetEditPersistenceStrategy>();
                // The argument given to LoadEmpty decides which sub-type-restricted properties the
                // model carries, as the checks at the end of this test show.
                AssetsEditModel asset = assets.LoadEmpty(2);
                asset.Name = "RACK-SRV1";
                SetNumberRefusingText(asset, "RackUnits");
                assets.Save(asset);
                Assert.Equal(42, assets.Load(asset.AssetId).GetPropertyValue("RackUnits"));

                SaveProperty(logic, DatabaseTargetType.ComputerProperties, "RackSlot", "Rack slot", UIInsertType.After, "Name", UIFieldTypeEnumeration.CtrDecimal);
                var computers = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                ComputerPropertiesModel computer = computers.LoadEmpty(1);
                computer.Name = "RACK-PC1";
                // The same refusal of text and storing of 42 applies to a computer property; the
                // value is then read back from the computer list rather than from the edit model.
                SetNumberRefusingText(computer, "RackSlot");
                computers.Save(computer);
                var listed = logic.Computers.GetAllComputers().Single(c => c.ComplianceComputerID == computer.ComplianceComputerID);
                // The computer list exposes RackSlot through a generated property, the same way
                // the user list exposes UserTier.
                Assert.Equal(42, listed.GetType().GetProperty("CustomProperty_ComplianceComputerTypeProperty_RackSlot").GetValue(listed));

                // One Asset property per sub type, each limited to its own sub type through
                // SubTypeList.
                foreach (int type in new[] { 1, 2 })
                {
                    CustomPropertyEditModel only = logic.CustomProperties.GetEmptyCustomPropertyForEdit((int)DatabaseTargetType.Asset);
                    only.ResourceName = only.DisplayName = "OnlyType" + type;
                    only.SubTypeList.Key = new[] { type };
                    only.TabPropertyID.Key = "Asset_tag";
                    logic.CustomProperties.SaveCustomProperty(only);
                }
                // An asset loaded with 2 carries only OnlyType2, and one loaded with 4 carries
                // neither property.
                Assert.Equal(new[] { "OnlyType2" }, assets.LoadEmpty(2).GetCustomProperties().Keys.Where(k => k.StartsWith("OnlyType")));
                Assert.DoesNotContain(assets.LoadEmpty(4).GetCustomProperties().Keys, k => k.StartsWith("OnlyType"));
            }
        }

        /// <summary>
        /// A new custom property of the target type, placed before or after the property named, saved through the
        /// custom properties service; of the field type given (the edit's own where none) with the drop-down items named.
        /// </summary>
        private static void SaveProperty(ILogic logic, DatabaseTargetType target, string name, string displayName, UIInsertType insert, string tabProperty, UIFieldTypeEnumeration? fieldType = null, params string[] items)
        {
            CustomPropertyEditModel property = logic.CustomProperties.GetEmptyCustomPropertyForEdit((int)target);
            property.ResourceName = name;
            property.DisplayName = displayName;
            // A null field type keeps the one the empty edit model starts with, which the plain
            // text properties above rely on.
            if (fieldType != null)
            {
                property.UIFieldTypeID = (int)fieldType.Value;
            }
            property.UIInsertTypeID = (int)insert;
            // The anchor is set without calling PopulatePlacementControls, so it is one of the
            // choices the empty model was filled with for its default tab.
            property.TabPropertyID.Key = tabProperty;
            foreach (string item in items)
            {
                // Each item gets only a Name. With no items, the drop-down list stays as the empty
                // model gave it.
                property.DropDownList.Add(new CustomPropertyDropDownListItem { Name = item });
            }
            logic.CustomProperties.SaveCustomProperty(property);
        }

        /// <summary>
        /// Sets the integer custom property of the model to 42, after its refusal of the text "forty-two".
        /// </summary>
        private static void SetNumberRefusingText(EditModelBase model, string property)
        {
            // The text is tried first so that each caller checks the refusal before the valid
            // value is stored.
            Assert.Throws<ValidationException>(() => model.SetCustomPropertyValue(property, "forty-two"));
            model.SetCustomPropertyValue(property, "42");
        }

        private static int NewUser(ILogic logic, string firstName, string lastName, string tier)
        {
            UserEditModel user = logic.Users.GetEmptyUserForEdit();
            user.FirstName = firstName;
            user.LastName = lastName;
            user.FullName = firstName + " " + lastName;
            user.SetCustomPropertyValue("UserTier", tier);
            logic.Users.SaveUser(user);
            // The ID is read after SaveUser, which is where the new user's ID is assigned.
            return user.ComplianceUserId;
        }
    }
}
