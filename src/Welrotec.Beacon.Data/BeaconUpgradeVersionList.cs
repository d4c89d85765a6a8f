/*
 * Keeps only the packages of the beacon type, wraps each one, and sorts them newest first by the
 * full version parsed as a Version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Beacon.Data
{
    /// <summary>
    /// The beacon versions of the available packages, the latest first.
    /// </summary>
    public class BeaconUpgradeVersionList : List<BeaconUpgradeVersion>
    {
        public BeaconUpgradeVersionList(IEnumerable<AvailablePackage> packages)
        {
            // OrderByDescending is stable, so versions that compare equal keep the order of the
            // input.
            AddRange(packages.Where(p => p.AvailablePackageTypeID == (int)AvailablePackageType.Beacon)
                .Select(p => new BeaconUpgradeVersion(p))
                .OrderByDescending(v => ParseVersion(v.FullVersionString)));
        }

        private static Version ParseVersion(string version)
        {
            Version parsed;
            // Text that does not parse counts as 0.0 and so sorts last. "21.0" parses with no
            // build part and sorts below "21.0.1234".
            return Version.TryParse(version, out parsed) ? parsed : new Version();
        }
    }
}
