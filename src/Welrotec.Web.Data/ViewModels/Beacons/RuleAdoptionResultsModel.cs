namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The adoption results of a beacon rule's run.
    /// </summary>
    public class RuleAdoptionResultsModel
    {
        public int RowID { get; set; }

        public int AdoptionDevicesAdopted { get; set; }

        public int AdoptionDevicesAlreadyAdopted { get; set; }

        public int AdoptionDevicesSkipped { get; set; }

        public int AdoptionDevicesTargeted { get; set; }

        public int AdoptionDevicesFailed { get; set; }
    }
}
