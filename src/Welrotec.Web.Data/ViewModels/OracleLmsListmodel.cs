using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer with Oracle software, as the Oracle LMS audit evidence lists it.
    /// </summary>
    public class OracleLmsListmodel
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string Domain { get; set; }

        /// <summary>
        /// The Oracle applications installed on the computer.
        /// </summary>
        public string Applications { get; set; }

        public int NumberOfProcessors { get; set; }

        public int NumberOfCores { get; set; }
    }
}
