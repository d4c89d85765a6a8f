namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// A name and value that inventory reported for an Oracle instance.
    /// </summary>
    public class OracleInstanceAttributesListModel
    {
        public string Id { get; set; }

        public string AttributeName { get; set; }

        public string AttributeValue { get; set; }
    }
}
