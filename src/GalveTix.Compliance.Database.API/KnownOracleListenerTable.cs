/*
 * Reads all Oracle listeners known on one device through the table's XPO session.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of KnownOracleListener.
    /// </summary>
    public class KnownOracleListenerTable : TableBase<KnownOracleListener>
    {
        public KnownOracleListenerTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The DeviceID filter is part of the session query; Collect turns the matching rows into
        /// the returned list.
        /// </summary>
        public List<KnownOracleListener> GetAllByDeviceID(int deviceID)
        {
            return Collect(Session.Query<KnownOracleListener>().Where(r => r.DeviceID == deviceID));
        }
    }
}
