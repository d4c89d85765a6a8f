/*
 * Builds, for an XPO model, a runtime subclass that adds one property per custom property
 * definition, and fills edit models with custom property values read from a PropertyAdapter.
 * QueryCustom keys a context-scoped cache by model and table; on a miss it calls the supplied
 * metadata delegate and CreateCustomType. CreateCustomType merges the metadata, emits attributed
 * properties, and maps the subclass to a derived-table SQL string with one subquery column per
 * property. GetAllCustomPropertiesInfoForObject produces that metadata from the custom properties
 * service, using GetCustomPropertyType to pick each CLR type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Reflection.Emit;
using DevExpress.Xpo;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using Welrotec.Web.Core;
using System.Web.Mvc;
using GalveTix.Database.Xpo;
using Welrotec.Web.Logic.Services.CustomProperties;
using Welrotec.Web.Logic.Properties;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.CustomProperties;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Caching;
using System.Web.Caching;
using Welrotec.Web.Core.Configuration;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Helper object for dynamically building a custom properties query for a type.
    /// </summary>
    public static class CustomPropertyHelper
    {
        /// <summary>
        /// Derived-table wrapper: {0} receives the comma-joined property subqueries and {1} the
        /// bare table name, so every column of the main table is kept and the custom columns are
        /// appended after it.
        /// </summary>
        private const string s_TableSql = "(SELECT main.*,\r\n\t{0}\t\nFROM dbo.{1} AS main)";

        /// <summary>
        /// Text variant: values are trimmed and blanks become NULL before MAX picks one value per
        /// object across all matching property IDs; an object with no value row yields NULL.
        /// </summary>
        private const string s_PropertySql = "(SELECT MAX(NULLIF(LTRIM(RTRIM(pv.PropertyValue)), '')) AS PropertyValue FROM dbo.{0} AS pv WHERE pv.{1} = main.{1} AND pv.{2} IN ({3}) GROUP BY pv.{1}) AS {4}";

        /// <summary>
        /// Integer variant: casting before MAX makes the comparison numeric, so '10' beats '9'
        /// instead of losing to it as text would.
        /// </summary>
        private const string s_PropertySqlInt = "(SELECT MAX(CAST(NULLIF(LTRIM(RTRIM(pv.PropertyValue)), '') AS int)) AS PropertyValue FROM dbo.{0} AS pv WHERE pv.{1} = main.{1} AND pv.{2} IN ({3}) GROUP BY pv.{1}) AS {4}";

        /// <summary>
        /// Boolean variant: a trimmed value of TRUE or 1 counts as 1 and anything else as 0, and
        /// ISNULL turns a missing row into 0, so the column always holds 0 or 1.
        /// </summary>
        private const string s_PropertySqlBool = "ISNULL((SELECT MAX(CASE WHEN LTRIM(RTRIM(pv.PropertyValue)) IN ('TRUE', '1') THEN 1 ELSE 0 END) AS PropertyValue FROM dbo.{0} AS pv WHERE pv.{1} = main.{1} AND pv.{2} IN ({3}) GROUP BY pv.{1}), 0) AS {4}";

        public static IQueryable<TModel> QueryCustom<TModel>(this XpoSession session, Func<IEnumerable<CustomPropertyMetadata>> propertiesExpression)
        {
            Ensure.ArgumentNotNull("session", session);
            Ensure.ArgumentNotNull("propertiesExpression", propertiesExpression);

            var classInfo = session.GetClassInfo<TModel>();
            // For example, a model Ns.Asset on table Assets gives the key "Ns.Asset_Assets".
            var cacheKey = String.Concat(typeof(TModel).FullName, '_', classInfo.TableName);

            // Caches are different for dynamic prepost filters since we can have the same model for different customers that will end up in a different XpoSession
            // hash the attribute parameters into the cache key, in case there's queries going on that are different for different queries in different times.
            var preSqlAttribute = (XpoQueryPrePostAttribute)classInfo.FindAttributeInfo(typeof(XpoQueryPrePostAttribute));
            if(preSqlAttribute != null && preSqlAttribute.Parameters.Any())
            {
                // The pre/post parameters only alter the key where it contains format placeholders
                // such as {0}; a key without them comes back from String.Format unchanged.
                cacheKey = String.Format(cacheKey, preSqlAttribute.Parameters.ToArray());
            }

            var cache = DependencyResolver.Current.EnsureService<Cache>();
            // The metadata delegate is evaluated inside the factory, so the service is only
            // queried when the cache helper actually builds a type.
            var modelType = cache.Get(cacheKey, () => 
            {
                var properties = propertiesExpression();

                return CreateCustomType<TModel>(session, properties);
            }, CacheScope.Context, noCacheIfTrue: true);

            // The cast holds because the cached type either is TModel itself or derives from it.
            return (IQueryable<TModel>)session.Query(modelType);
        }

        /// <summary>
        /// Attaches custom property values to an edit model: first the properties that the UI
        /// layout knows about, placed on the root model or on nested ICustomProperties members,
        /// then any remaining adapter properties under a single extra tab.
        /// </summary>
        public static void LoadCustomPropertiesFromAdapter(IEditModel model, PropertyAdapter adapter)
        {
            var customProperties = adapter.GetCustomProperties();
            var modelProperties = model as ICustomProperties;

            if (modelProperties != null && customProperties != null)
            {
                var customPropertiesService = DependencyResolver.Current.GetService<ICustomPropertiesService>();
                var uiItems = customPropertiesService.GetUIItems(TargetTypeIDFromPropertyAdapter(adapter), adapter.SubTypeID ?? 0);

                var modelPropertyList = ModelPropertyList.FromModel(model, model.GetType(), uiItems);
                var knownProperties = modelPropertyList.CustomPropertyList();

                ICustomProperties subModelProperty = null;
                foreach (var customPropertyName in knownProperties.Keys)
                {
                    // An empty key addresses the root model; any other key names a member of the
                    // model, which is skipped unless its value implements ICustomProperties.
                    subModelProperty = string.IsNullOrWhiteSpace(customPropertyName) ? modelProperties : model.GetPropertyValue(customPropertyName) as ICustomProperties;
                    if (subModelProperty != null)
                    {
                        foreach (var customProperty in knownProperties[customPropertyName])
                        {
                            subModelProperty.AddCustomProperty(customProperty.DisplayName, customProperty.PropertyName, customProperty.ModelType, GetPropertyValue(adapter, customProperty), customProperty.Atrributes);
                        }
                    }
                }

                var customPropertyTabAdded = false;
                foreach (var key in customProperties.Keys)
                {
                    // Adapter properties that already appear as a UI item were handled by the loop
                    // above, so only properties unknown to the layout fall through here.
                    if (!uiItems.Any(i => i.ItemResourceName.Equals(key, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The tab header is added once, immediately before the first unmatched
                        // property, so no empty tab appears when every property is matched.
                        if (!customPropertyTabAdded)
                        {
                            customPropertyTabAdded = true;
                            modelProperties.AddCustomProperty(Resources.CustomPropertiesTab, Resources.CustomPropertiesTab, typeof(LayoutTab), null);
                        }

                        modelProperties.AddCustomProperty(customProperties[key], key, typeof(string), adapter.GetPropertyValue(key));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the raw adapter value and, for keyed-string properties, wraps it with the
        /// property's data source, turning a null value into an empty string.
        /// </summary>
        private static object GetPropertyValue(PropertyAdapter adapter, ModelProperty customProperty)
        {
            var value = adapter.GetPropertyValue(customProperty.PropertyName);

            if (customProperty.ModelType == typeof(StringWithKey<string>))
            {
                value = new StringWithKey<string>(value != null ? value.ToString() : string.Empty, customProperty.DataSource);
            }

            return value;
        }

        /// <summary>
        /// Maps the adapter kind to the target type ID the custom properties service expects; any
        /// kind not listed returns 0.
        /// </summary>
        private static int TargetTypeIDFromPropertyAdapter(PropertyAdapter adapter)
        {
            var targetTypeID = 0;
            switch (adapter.GetPropertyAdapterEnum)
            {
                case PropertyAdapterEnum.AdapterTypes.MLManager:
                    targetTypeID = 9;
                    break;
                case PropertyAdapterEnum.AdapterTypes.Host:
                    targetTypeID = 14;
                    break;
                case PropertyAdapterEnum.AdapterTypes.Publisher:
                    targetTypeID = 24;
                    break;
                case PropertyAdapterEnum.AdapterTypes.User:
                    targetTypeID = 20;
                    break;
                case PropertyAdapterEnum.AdapterTypes.PolicyBreak:
                    targetTypeID = 13;
                    break;
                case PropertyAdapterEnum.AdapterTypes.PolicyRule:
                    targetTypeID = 12;
                    break;
                case PropertyAdapterEnum.AdapterTypes.UploadType:
                    targetTypeID = 15;
                    break;
                case PropertyAdapterEnum.AdapterTypes.MLOwner:
                    targetTypeID = 10;
                    break;
                case PropertyAdapterEnum.AdapterTypes.Asset:
                    targetTypeID = 4;
                    break;
                case PropertyAdapterEnum.AdapterTypes.Contract:
                    targetTypeID = 5;
                    break;
                case PropertyAdapterEnum.AdapterTypes.License:
                    targetTypeID = 1;
                    break;
                case PropertyAdapterEnum.AdapterTypes.Application:
                    targetTypeID = 3;
                    break;
                case PropertyAdapterEnum.AdapterTypes.PurchaseOrderDetail:
                    targetTypeID = 7;
                    break;
            }

            return targetTypeID;
        }

        /// <summary>
        /// Returns TModel unchanged when there is no metadata; otherwise emits a subclass whose
        /// properties are filled by the per-property SQL subqueries.
        /// </summary>
        private static Type CreateCustomType<TModel>(XpoSession session, IEnumerable<CustomPropertyMetadata> properties)
        {
            Ensure.ArgumentNotNull("properties", properties);

            var modelType = typeof(TModel);
            if(properties.Any())
            {
                var classInfo = session.GetClassInfo<TModel>();
                // The GUID suffix gives each generated type a distinct name, so building it again
                // never clashes with an earlier one.
                var typeBuilder = DynamicTypeBuilder.CreateType(String.Concat(typeof(TModel).Name, '_', Guid.NewGuid().ToString("N")), typeof(TModel));
                
                // because of custom properties in different tables - we might have to merge properties together
                var mergedProperties = properties.GroupBy(prop => new { prop.PropertyName, prop.PropertyTable }).Select(grp => new { PropertyTable = grp.First().PropertyTable, PropertyName = grp.First().PropertyName, DisplayName = grp.First().DisplayName, 
                    PropertyType = grp.First().PropertyType, PropertyValueTable = grp.First().PropertyValueTable, ObjectIDName = grp.First().ObjectIDName, PropertyIdName = grp.First().PropertyIdName,
                    DataSource = grp.First().DataSource, PropertyIds = grp.Select(prop => prop.PropertyId).ToArray() }).OrderBy(merged => merged.DisplayName);

                var persistentPropertiesList = new List<string>();
                foreach (var persistedProperty in mergedProperties)
                {
                    // Characters outside letters, digits, underscore and hyphen are stripped;
                    // table "Asset Props" and name "Cost (EUR)" give
                    // CustomProperty_AssetProps_CostEUR, which also serves as the SQL column
                    // alias.
                    var propertyName = String.Format("CustomProperty_{0}_{1}", Regex.Replace(persistedProperty.PropertyTable, "[^0-9a-zA-Z_-]+", ""), Regex.Replace(persistedProperty.PropertyName, "[^0-9a-zA-Z_-]+", ""));

                    // Metadata without a type falls back to string.
                    var propertyBuilder = typeBuilder.CreateProperty(propertyName, persistedProperty.PropertyType ?? typeof(string));
                    // The generated name is shown when no display name is supplied.
                    propertyBuilder.CreateAttribute(typeof(DisplayAttribute), null, new PropertyInfo[] { typeof(DisplayAttribute).GetProperty("Name") }, new object[] { persistedProperty.DisplayName ?? propertyName });
                    propertyBuilder.CreateAttribute(typeof(OptionalFieldAttribute), new object[] { });

                    // Drop-down entries are flattened into an alternating key, value, key, value
                    // array for the ValueRange attribute.
                    if (persistedProperty.DataSource.EmptyIfNull().Any())
                    {
                        propertyBuilder.CreateAttribute(typeof(ValueRangeAttribute), new object[] { ValueRangeRenderMode.DropDown }, new PropertyInfo[] { typeof(ValueRangeAttribute).GetProperty("DataSource") }, new object[] { persistedProperty.DataSource.SelectMany(item => new object[] { item.Key, item.Value }).ToArray() });
                    }

                    // The subquery template is chosen by the primitive type Conversion reports for
                    // the property; the alias is the generated property name, which ties the SQL
                    // column to the emitted property.
                    persistentPropertiesList.Add(String.Format(Conversion.GetPrimitiveType(persistedProperty.PropertyType) == typeof(bool) ? s_PropertySqlBool : Conversion.GetPrimitiveType(persistedProperty.PropertyType) == typeof(int) ? s_PropertySqlInt : s_PropertySql,
                        persistedProperty.PropertyValueTable, persistedProperty.ObjectIDName, persistedProperty.PropertyIdName, String.Join(", ", persistedProperty.PropertyIds.ToArray()), propertyName));
                }
                // The dbo prefix is removed from the table name because the template already
                // writes dbo. in front of it.
                var persistentPropertiesSql = String.Format(s_TableSql, String.Join(",\r\n\t", persistentPropertiesList), classInfo.TableName.Replace("dbo.", String.Empty).Replace("[dbo].", String.Empty));

                // Mapping the type to the SQL text makes XPO query the derived table instead of
                // the plain table.
                typeBuilder.CreateAttribute(typeof(PersistentAttribute), new object[] { persistentPropertiesSql });

                // The model's pre/post SQL attribute is copied onto the subclass so that queries
                // on the generated type still carry it.
                var preSqlAttribute = (XpoQueryPrePostAttribute)classInfo.FindAttributeInfo(typeof(XpoQueryPrePostAttribute));
                if(preSqlAttribute != null)
                {
                    typeBuilder.CreateAttribute(typeof(XpoQueryPrePostAttribute), new object[] { preSqlAttribute.PreSql, preSqlAttribute.PostSql, preSqlAttribute.Parameters });
                }

                modelType = typeBuilder.CreateType();
            }

            return modelType;
        }

        /// <summary>
        /// Maps a property type ID to the CLR type of the generated property; IDs 3, 6, 7 and 9
        /// give nullable types, and every other ID gives string.
        /// </summary>
        public static Type GetCustomPropertyType(int propertyTypeID)
        {
            switch (propertyTypeID)
            {
                case 3:
                    return typeof(Nullable<int>);
                case 6:
                case 7:
                    return typeof(Nullable<DateTime>);
                case 9:
                    return typeof(Nullable<bool>);
                default:
                    return typeof(string);
            }

        }

        /// <summary>
        /// Converts the service's metadata for one target type into CustomPropertyMetadata, one
        /// entry per service record, in the service's order.
        /// </summary>
        public static IEnumerable<CustomPropertyMetadata> GetAllCustomPropertiesInfoForObject(int targetTypeID)
        {
            var propertiesByType = new List<CustomPropertyMetadata>();
            var customPropertiesService = DependencyResolver.Current.GetService<ICustomPropertiesService>();

            var customPropertiesMetadataByTargetType = customPropertiesService.GetCustomPropertiesMetadataByTargetTypeID(targetTypeID, false);

            foreach (var customProperties in customPropertiesMetadataByTargetType)
            {
                var customProperty = new CustomPropertyMetadata();

                customProperty.ObjectIDName = customProperties.ObjectIDName;
                customProperty.DisplayName = customProperties.DisplayName;
                customProperty.PropertyIdName = customProperties.PropertyIDName;
                customProperty.PropertyName = customProperties.PropertyName;
                customProperty.PropertyId = customProperties.PropertyID;
                customProperty.PropertyTable = customProperties.PropertyTable;
                customProperty.PropertyValueTable = customProperties.PropertyValueTable;
                customProperty.PropertyType = GetCustomPropertyType(customProperties.propertyTypeID);

                // For type ID 8 the DataSource text is read as XML into drop-down items, with DTD
                // processing prohibited and no XML resolver.
                if (customProperties.propertyTypeID.Equals(8))
                {
                    var serializer = new XmlSerializer(typeof(List<CustomPropertyDropDownItem>));
                    var reader = new StringReader(customProperties.DataSource);
                    var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                    // The as cast leaves DataSource null if the deserialized object is not a list
                    // of drop-down items.
                    customProperty.DataSource = serializer.Deserialize(xmlReader) as List<CustomPropertyDropDownItem>;
                }
                propertiesByType.Add(customProperty);
            }
            return propertiesByType;
        }
    }
}
