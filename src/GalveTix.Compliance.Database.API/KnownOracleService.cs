/*
 * Maps one Oracle service known on a device. It links to a listener through a nullable ID, read
 * back through a second, non-null property.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An Oracle service known on a device, served by one of its listeners or by the device itself.
    /// </summary>
    public class KnownOracleService : DatabaseObject
    {
        public KnownOracleService()
        {
        }

        /// <summary>
        /// Takes the listener as nullable, so a service the device itself serves is made with null.
        /// </summary>
        public KnownOracleService(int? knownOracleListenerID, int deviceID, string name, bool manuallyAdded)
        {
            KnownOracleListenerIDNullable = knownOracleListenerID;
            DeviceID = deviceID;
            Name = name;
            ManuallyAdded = manuallyAdded;
        }

        [Key(true)]
        public int KnownOracleServiceID { get; set; }

        /// <summary>
        /// Null where no listener serves the service; this is the stored value behind
        /// KnownOracleListenerID.
        /// </summary>
        public int? KnownOracleListenerIDNullable { get; set; }

        /// <summary>
        /// Non-null view of the listener link: null reads as 0, so a service made with null reads 0
        /// here. A set always stores a value, so assigning 0 stores 0, not null.
        /// </summary>
        public int KnownOracleListenerID
        {
            get { return KnownOracleListenerIDNullable ?? 0; }
            set { KnownOracleListenerIDNullable = value; }
        }

        public int DeviceID { get; set; }

        public string Name { get; set; }

        public bool ManuallyAdded { get; set; }
    }
}
