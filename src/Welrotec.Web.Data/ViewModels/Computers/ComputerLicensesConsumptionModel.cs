namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A licence allocation of a computer that the computer edit adds or updates.
    /// </summary>
    public class ComputerLicensesConsumptionModel
    {
        public string Key { get; set; }

        public int SoftwareLicenseAllocationID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int? ComplianceComputerID { get; set; }

        public int Allocated { get; set; }
    }
}
