/*
 * The system defaults as edited: time zone and currency choices, keyed by int.
 */
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class SystemDefaultsEditModel
    {
        public StringWithKey<int> TimeZone { get; set; }

        public StringWithKey<int> Currencies { get; set; }
    }
}
