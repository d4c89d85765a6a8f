// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of the inventory beacons, each computing its answer
// from the stored rows.
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.GetAlertsByBeaconIDs: the alerts about the beacons.
        /// </summary>
        public AlertInfoCollection GetAlertsByBeaconIDs(int[] beaconIDs)
        {
            return AlertsAbout(m_Layer.GetXpoSession(), a => a.BeaconIDNullable, beaconIDs);
        }
    }
}
