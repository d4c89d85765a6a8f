// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the table functions and stored procedures of custom properties and of the
// UI items that place them on the objects' edit pages.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels.CustomProperties;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// Where the custom properties of each kind of object are stored, by the number that the object lists ask
        /// dbo.GetAllCustomPropertiesForObject with: the property table's class, the names of the tables and columns
        /// that a list of the objects reads their values from, and the target type of the UI items that name the
        /// properties. The lists number some kinds otherwise than the UI items do: computers
        /// <see cref="ComplianceObject.Computer"/>, assets 9, purchase order details 20 (the number of users' UI items),
        /// users <see cref="ComplianceObjectType.User"/>.
        /// </summary>
        private static readonly Dictionary<int, CustomPropertyTables> s_CustomPropertyTables = new Dictionary<int, CustomPropertyTables>
        {
            { (int)DatabaseTargetType.SoftwareLicense, new CustomPropertyTables(typeof(SoftwareLicenseTypeProperty), "SoftwareLicense", DatabaseTargetType.SoftwareLicense) },
            { (int)DatabaseTargetType.ComputerProperties, new CustomPropertyTables(typeof(ComplianceComputerTypeProperty), "ComplianceComputer", DatabaseTargetType.ComputerProperties) },
            { (int)ComplianceObject.Computer, new CustomPropertyTables(typeof(ComplianceComputerTypeProperty), "ComplianceComputer", DatabaseTargetType.ComputerProperties) },
            { (int)DatabaseTargetType.SoftwareTitle, new CustomPropertyTables(typeof(SoftwareTitleProperty), "SoftwareTitle", DatabaseTargetType.SoftwareTitle) },
            { (int)DatabaseTargetType.Asset, new CustomPropertyTables(typeof(AssetTypeProperty), "Asset", DatabaseTargetType.Asset) },
            { 9, new CustomPropertyTables(typeof(AssetTypeProperty), "Asset", DatabaseTargetType.Asset) },
            { (int)DatabaseTargetType.Contract, new CustomPropertyTables(typeof(ContractProperty), "Contract", DatabaseTargetType.Contract) },
            { (int)DatabaseTargetType.Vendor, new CustomPropertyTables(typeof(VendorProperty), "Vendor", DatabaseTargetType.Vendor) },
            { (int)DatabaseTargetType.PurchaseOrderDetail, new CustomPropertyTables(typeof(PurchaseOrderDetailProperty), "PurchaseOrderDetail", DatabaseTargetType.PurchaseOrderDetail) },
            { 20, new CustomPropertyTables(typeof(PurchaseOrderDetailProperty), "PurchaseOrderDetail", DatabaseTargetType.PurchaseOrderDetail) },
            { ComplianceObjectType.User, new CustomPropertyTables(typeof(ComplianceUserTypeProperty), "ComplianceUser", DatabaseTargetType.User) }
        };

        private static void RegisterCustomProperties()
        {
            XpoSession.RegisterTableFunction("dbo.GetAllCustomPropertiesForObject", (session, args) =>
                CustomPropertiesOfObject(Convert.ToInt32(args[0]), Convert.ToBoolean(args[1])));
            XpoSession.RegisterTableFunction("dbo.UIItemGetBySameTargetSubTypeIDs", (session, args) =>
                UIItemsBySameSubTypes(Convert.ToInt32(args[0]), (string)args[1]));
            XpoSession.RegisterTableFunction("dbo.UIItemGetAllByTargetTypeAndTargetSubType", (session, args) =>
                UIItemsOfSubType(Convert.ToInt32(args[0]), Convert.ToInt32(args[1])));
            XpoSession.RegisterProcedure("dbo.UIItemGetNextSequenceNumberByTargetTypeID", (session, args) =>
            {
                int targetTypeID = Convert.ToInt32(Parameter(args, "@TargetTypeID").Value);
                Parameter(args, "@NextSequenceNumber").Value = Tables<UIItem>().Where(i => i.TargetTypeID == targetTypeID)
                    .Select(i => i.SequenceNumber).DefaultIfEmpty(0).Max() + 1;
                return null;
            });
        }

        /// <summary>
        /// dbo.GetAllCustomPropertiesForObject: the custom properties of the object type, one row for each row
        /// of its property table (one for each subtype that has the property, where the type has subtypes),
        /// named as their UI item, else their en-US text, else their resource name. The stand-in lists the
        /// properties restricted to subtypes whether or not <paramref name="allowSubTypes"/> asks for them:
        /// a list of the objects reads their values for the objects that have them.
        /// </summary>
        private static IEnumerable<CustomPropertiesMetadataByTargetType> CustomPropertiesOfObject(int targetTypeID, bool allowSubTypes)
        {
            CustomPropertyTables tables;
            if (!s_CustomPropertyTables.TryGetValue(targetTypeID, out tables))
            {
                return Enumerable.Empty<CustomPropertiesMetadataByTargetType>();
            }
            var uiItems = Tables<UIItem>().Where(i => i.TargetTypeID == (int)tables.UITargetType).ToList();
            var texts = Tables<ResourceStringCultureType>().Where(t => t.CultureType == "en-US").ToList();
            return new XpoSession().Query(tables.PropertyClass).Cast<ICustomProperty>().ToList()
                .Select(p => new { Property = p, Item = uiItems.FirstOrDefault(i => String.Equals(i.ItemResourceName, p.Name, StringComparison.OrdinalIgnoreCase)) })
                .Select(p => new CustomPropertiesMetadataByTargetType
                {
                    PropertyID = p.Property.ID,
                    PropertyName = p.Property.Name,
                    DisplayName = p.Item != null ? p.Item.ItemName : texts.Where(t => t.ResourceString == p.Property.Name).Select(t => t.ResourceValue).FirstOrDefault() ?? p.Property.Name,
                    propertyTypeID = p.Item != null ? p.Item.UIFieldTypeID : (int)UIFieldType.String,
                    PropertyTable = tables.PropertyTable,
                    PropertyValueTable = tables.PropertyValueTable,
                    ObjectIDName = tables.ObjectIDName,
                    PropertyIDName = tables.PropertyIDName,
                    DataSource = p.Item != null ? p.Item.DataSource : null
                })
                .OrderBy(p => p.DisplayName)
                .ToList();
        }

        /// <summary>
        /// dbo.UIItemGetBySameTargetSubTypeIDs: the UI items, other than the given one, that are shown for
        /// any of the subtypes whose IDs the text lists, separated by spaces.
        /// </summary>
        private static IEnumerable<UIItem> UIItemsBySameSubTypes(int uiItemID, string subTypeIDs)
        {
            var subTypes = new HashSet<int>((subTypeIDs ?? String.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Int32.Parse));
            var itemIDs = new HashSet<int>(Tables<UIItemTargetSubType>().Where(s => subTypes.Contains(s.TargetSubTypeID)).Select(s => s.UIItemID));
            return Tables<UIItem>().Where(i => i.UIItemID != uiItemID && itemIDs.Contains(i.UIItemID)).ToList();
        }

        /// <summary>
        /// dbo.UIItemGetAllByTargetTypeAndTargetSubType: the UI items of the object type that are shown for the
        /// subtype, and those shown for every object of the type (that name no subtype).
        /// </summary>
        private static IEnumerable<UIItem> UIItemsOfSubType(int targetTypeID, int subTypeID)
        {
            var subTypes = Tables<UIItemTargetSubType>().ToList();
            return Tables<UIItem>().Where(i => i.TargetTypeID == targetTypeID)
                .Where(i => !subTypes.Any(s => s.UIItemID == i.UIItemID) || subTypes.Any(s => s.UIItemID == i.UIItemID && s.TargetSubTypeID == subTypeID))
                .ToList();
        }

        /// <summary>
        /// The stored rows of the table. They are read on a session of their own, which no table function
        /// that the caller's session reads in the class's place (OverrideTableName) stands in for.
        /// </summary>
        private static IEnumerable<T> Tables<T>()
        {
            return new XpoSession().Query<T>().ToList();
        }

        private static DatabaseParameter Parameter(object[] args, string name)
        {
            DatabaseParameter parameter = args.OfType<DatabaseParameter>().FirstOrDefault(p => String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (parameter == null)
            {
                throw new ArgumentException("The procedure takes the parameter " + name + ".", "args");
            }
            return parameter;
        }

        /// <summary>
        /// Where the custom properties of an object type are stored, named as the database names them: the property
        /// table after its class, with the key column <c>&lt;table&gt;ID</c>; the values in
        /// <c>&lt;object&gt;PropertyValue</c>, by the object's key column <c>&lt;object&gt;ID</c>.
        /// </summary>
        private sealed class CustomPropertyTables
        {
            public CustomPropertyTables(Type propertyClass, string objectName, DatabaseTargetType uiTargetType)
            {
                UITargetType = uiTargetType;
                PropertyClass = propertyClass;
                PropertyTable = propertyClass.Name;
                PropertyValueTable = objectName + "PropertyValue";
                ObjectIDName = objectName + "ID";
                PropertyIDName = PropertyTable + "ID";
            }

            public Type PropertyClass { get; private set; }

            public string PropertyTable { get; private set; }

            public string PropertyValueTable { get; private set; }

            public string ObjectIDName { get; private set; }

            public string PropertyIDName { get; private set; }

            public DatabaseTargetType UITargetType { get; private set; }
        }
    }
}
