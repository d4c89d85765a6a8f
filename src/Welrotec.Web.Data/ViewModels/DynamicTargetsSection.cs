using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A line of a beacon target: an IP address or name filter, or a device, site or subnet taken in or left out.
    /// </summary>
    public class DynamicTargetsSection
    {
        public DynamicTargetsSection()
        {
            SelectionDefinitionType = new StringWithKey<int>(0);
            SelectionType = new StringWithKey<int>(0);
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public string IPAddress { get; set; }

        public string SubnetAddress { get; set; }

        public StringWithKey<int> SelectionDefinitionType { get; set; }

        public StringWithKey<int> SelectionType { get; set; }
    }
}
