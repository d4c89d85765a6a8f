namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A hardware model as the Technopedia catalog describes it.
    /// </summary>
    public class ComputerModel
    {
        public string ComputerModelTPID { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string ModelUrl { get; set; }

        public string Product { get; set; }

        public string Title { get; set; }

        public System.DateTime? IntroducedAt { get; set; }

        public System.DateTime? ObsoleteAt { get; set; }
    }
}
