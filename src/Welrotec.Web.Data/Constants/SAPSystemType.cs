namespace Welrotec.Web.Data.Constants
{
    /// <summary>
    /// The IDs of the kinds of SAP systems (SAPSystemTypeID).
    /// </summary>
    public static class SAPSystemType
    {
        public const int SAPSystem = 1;

        public const int SAPApplication = 2;
    }
}
