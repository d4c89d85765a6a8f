namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// WMI evidence that inventory found on a computer.
    /// </summary>
    public class ComputerEvidenceWMIListModel
    {
        public int WMIEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }
    }
}
