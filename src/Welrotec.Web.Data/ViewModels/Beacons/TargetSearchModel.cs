namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon target found by a search.
    /// </summary>
    public class TargetSearchModel
    {
        public int TargetID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Internal { get; set; }
    }
}
