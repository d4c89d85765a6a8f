namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An active server, as the product activation page lists the servers that count against its limit
    /// (view dbo.FNMPActiveServersListModel).
    /// </summary>
    public class FNMPActiveServersListModel
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string OperatingSystem { get; set; }
    }
}
