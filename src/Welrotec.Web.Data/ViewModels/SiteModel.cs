/*
 * A site as edited through IEditObject: its key ID, its name, and whether it is enabled and
 * auto-populated.
 */
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Data.ViewModels
{
    public class SiteModel : IEditObject
    {
        [Key]
        public int SiteID { get; set; }

        public string SiteName { get; set; }

        public bool IsEnabled { get; set; }

        public bool AutoPopulated { get; set; }
    }
}
