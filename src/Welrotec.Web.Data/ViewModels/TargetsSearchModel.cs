namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A device found for a beacon target: its name, site and address.
    /// </summary>
    public class TargetsSearchModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Site { get; set; }

        public string Address { get; set; }
    }
}
