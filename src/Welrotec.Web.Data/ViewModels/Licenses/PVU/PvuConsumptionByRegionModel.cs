namespace Welrotec.Web.Data.ViewModels.Licenses.PVU
{
    /// <summary>
    /// PVU consumption of a licence in one region.
    /// </summary>
    public class PvuConsumptionByRegionModel
    {
        public int Consumed { get; set; }

        public bool HasAlert { get; set; }

        public bool IsEligibleInventory { get; set; }

        public int RegionID { get; set; }
    }
}
