/*
 * Reads all Oracle services known on one device through the table's XPO session.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of KnownOracleService.
    /// </summary>
    public class KnownOracleServiceTable : TableBase<KnownOracleService>
    {
        public KnownOracleServiceTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The DeviceID filter is part of the session query; Collect turns the matching rows into
        /// the returned list, whatever their listener.
        /// </summary>
        public List<KnownOracleService> GetAllByDeviceID(int deviceID)
        {
            return Collect(Session.Query<KnownOracleService>().Where(r => r.DeviceID == deviceID));
        }
    }
}
