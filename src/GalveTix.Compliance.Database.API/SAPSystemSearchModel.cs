namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A SAP system found by a search: its ID, name and type.
    /// </summary>
    public class SAPSystemSearchModel
    {
        public int SAPSystemID { get; set; }

        public string Name { get; set; }

        public int SAPSystemTypeID { get; set; }
    }
}
