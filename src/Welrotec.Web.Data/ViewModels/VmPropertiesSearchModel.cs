namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer as the virtual machine host search finds it.
    /// </summary>
    public class VmPropertiesSearchModel
    {
        public int ComplianceComputerID { get; set; }

        public string Name { get; set; }

        public int ComplianceComputerTypeID { get; set; }
    }
}
