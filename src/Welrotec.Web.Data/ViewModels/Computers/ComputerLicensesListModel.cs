/*
 * Row listing a licence allocated to a computer, with the licence's name and type.
 */
namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A licence allocated to a computer.
    /// </summary>
    public class ComputerLicensesListModel
    {
        /// <summary>
        /// ComputerLicensesConsumptionModel has the same Key and both IDs, for an edit's changes to
        /// an allocation.
        /// </summary>
        public string Key { get; set; }

        public int SoftwareLicenseAllocationID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string Name { get; set; }

        public string LicenseType { get; set; }

        public int Allocated { get; set; }
    }
}
