/*
 * Maps one Oracle listener row, tied to its device by DeviceID alone; KnownOracleListenerTable
 * reads these rows per device.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An Oracle listener known on a device, found by discovery or entered by an operator.
    /// </summary>
    public class KnownOracleListener : DatabaseObject
    {
        public KnownOracleListener()
        {
        }

        /// <summary>
        /// Fills every column but the key, which stays 0 until the row is saved and its ID
        /// generated.
        /// </summary>
        public KnownOracleListener(int deviceID, int port, string name, string version, bool manuallyAdded)
        {
            DeviceID = deviceID;
            Port = port;
            Name = name;
            Version = version;
            ManuallyAdded = manuallyAdded;
        }

        [Key(true)]
        public int KnownOracleListenerID { get; set; }

        public int DeviceID { get; set; }

        public int Port { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// True for listeners an operator entered, false for those discovery found.
        /// </summary>
        public bool ManuallyAdded { get; set; }
    }
}
