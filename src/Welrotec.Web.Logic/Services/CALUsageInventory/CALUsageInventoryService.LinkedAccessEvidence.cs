using System.Globalization;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.CALUsageInventory
{
    /// <summary>
    /// The access evidence linked to an application, which the CAL usage inventory service's interface declares.
    /// </summary>
    public partial class CALUsageInventoryService
    {
        /// <summary>
        /// The access evidence linked to the application: each evidence's ID as the key, its name as the value.
        /// </summary>
        public StringKeyValueSetCollection GetAccessEvindecesLinkedToSoftwareTitle(int softwareTitleId)
        {
            // The linked IDs are loaded first so the second query can filter on them with
            // Contains. A title with no links gives an empty collection. Keys use the invariant
            // culture so they do not change with the user's locale.
            var linked = Session.Query<SoftwareTitleAccessEvidence>().Where(l => l.SoftwareTitleID == softwareTitleId).Select(l => l.AccessEvidenceID).ToList();
            var result = new StringKeyValueSetCollection();
            result.AddRange(Session.Query<GalveTix.Compliance.Database.API.AccessEvidence>().Where(e => linked.Contains(e.AccessEvidenceID)).OrderBy(e => e.Name).ToList()
                .Select(e => new StringKeyValueSet(e.AccessEvidenceID.ToString(CultureInfo.InvariantCulture), e.Name)));
            return result;
        }
    }
}
