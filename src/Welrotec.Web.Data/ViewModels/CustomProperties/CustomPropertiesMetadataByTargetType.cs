namespace Welrotec.Web.Data.ViewModels.CustomProperties
{
    /// <summary>
    /// A custom property of an object type, and where its values are stored.
    /// </summary>
    public class CustomPropertiesMetadataByTargetType
    {
        public int PropertyID { get; set; }

        public string PropertyName { get; set; }

        public string DisplayName { get; set; }

        public int propertyTypeID { get; set; }

        public string PropertyTable { get; set; }

        public string PropertyValueTable { get; set; }

        public string ObjectIDName { get; set; }

        public string PropertyIDName { get; set; }

        public string DataSource { get; set; }
    }
}
