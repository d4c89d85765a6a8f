namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// File evidence that a computer edit adds to the computer's list or removes from it.
    /// </summary>
    public class ComputerFileEvidenceChangesModel
    {
        public int FileEvidenceID { get; set; }
    }
}
