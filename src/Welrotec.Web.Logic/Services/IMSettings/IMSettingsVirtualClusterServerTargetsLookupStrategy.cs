/*
 * Lists beacon targets as pairs of target ID and name, sorted by name, as a value range that needs
 * no context; the metadata overload returns the same list.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Logic.Core.Impl.IBMPVUScan;

namespace Welrotec.Web.Logic.Services.IMSettings
{
    public class IMSettingsVirtualClusterServerTargetsLookupStrategy : Welrotec.Web.Core.Models.ICustomValueRangeLookupStrategy
    {
        private IComplianceDatabaseLayer _databaseLayer;

        public IMSettingsVirtualClusterServerTargetsLookupStrategy(IComplianceDatabaseLayer databaseLayer)
        {
            _databaseLayer = databaseLayer;
        }

        public IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup()
        {
            // && binds tighter than ||, so a target is kept when it is non-internal and visible,
            // or when its name equals the virtual cluster server PVU scan target name, even if
            // that target is internal or hidden.
            var beaconTargets =
                from bt in _databaseLayer.BeaconTarget.GetAll()
                where bt.Internal.Equals(false) && bt.Visible.Equals(true) || bt.Name.Equals(IBMPVUScanConstants.c_VirtualClusterServerIBMPVUScanTargetName)
                select bt;

            return beaconTargets
                .OrderBy(t => t.Name)
                .Select(t => new KeyValuePair<object, string>(t.BeaconTargetID, t.Name)).ToList();
        }

        public IList<System.Collections.Generic.KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            return Lookup();
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }
    }
}
