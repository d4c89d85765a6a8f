/*
 * Supplies a value list of beacon targets for a settings field. Only targets marked visible are
 * kept, they are sorted by name, and each becomes an ID-to-name pair. Both lookup overloads return
 * the same list, so callers can ask for it without model metadata.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.IMSettings
{
    public class IMSettingsHardwareScanTargetsLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IComplianceDatabaseLayer _databaseLayer;
        public IMSettingsHardwareScanTargetsLookupStrategy(IComplianceDatabaseLayer databaseLayer)
        {
            _databaseLayer = databaseLayer;
        }

        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup()
        {
            var beaconTargets =   _databaseLayer.BeaconTarget.GetAll().Where(t => t.Visible);
            return beaconTargets.OrderBy(t => t.Name).Select(t => new KeyValuePair<object, string>(t.BeaconTargetID, t.Name)).ToList();
        }

        /// <summary>
        /// The metadata is ignored, and the result is the same as the parameterless call.
        /// </summary>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }

        public bool SupportsContextFreeLookup
        {
            get
            {
                return true;
            }
        }
    }
}
