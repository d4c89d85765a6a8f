namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A cloud service provider as the system options list it; a new one has no ID yet.
    /// </summary>
    public class CloudServiceProviderOption
    {
        public int CloudServiceProviderID { get; set; }

        public string Name { get; set; }
    }
}
