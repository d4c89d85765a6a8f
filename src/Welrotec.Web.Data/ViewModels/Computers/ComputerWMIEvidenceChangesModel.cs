namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// WMI evidence that a computer edit adds to the computer's list or removes from it.
    /// </summary>
    public class ComputerWMIEvidenceChangesModel
    {
        public int WMIEvidenceID { get; set; }
    }
}
