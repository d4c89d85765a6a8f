/*
 * A subnet as edited through IEditObject: its IP and bit count, the site it belongs to, whether it
 * is enabled and auto-populated, and an optional beacon.
 */
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Data.ViewModels
{
    public class SubnetModel : IEditObject
    {
        [Key]
        public int SubnetID { get; set; }

        public string SubnetIP { get; set; }

        public int SubnetBits { get; set; }

        public int SiteID { get; set; }

        public string SiteName { get; set; }

        /// <summary>
        /// The subnet as address/bits.
        /// </summary>
        public string SubnetAddress { get; set; }

        public bool IsEnabled { get; set; }

        public bool AutoPopulated { get; set; }

        /// <summary>
        /// Null when no beacon is set for the subnet.
        /// </summary>
        public int? BeaconID { get; set; }
    }
}
