/*
 * An action that beacon rules can run, with an XPO-generated key, a name, a description, and flags
 * for built-in and internal actions.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An action of the beacons' rules.
    /// </summary>
    public class BeaconRuleAction : DatabaseObject
    {
        [Key(true)]
        public int BeaconRuleActionID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsBuiltin { get; set; }

        public bool Internal { get; set; }
    }
}
