/*
 * Keeps beacon rows in the compliance database. CreateBeacon stores one row per UID and then runs
 * a caller's hook. GetBeaconConfigurationXml renders a stored beacon, with an optional parent, as
 * UTF-8 XML bytes. RemoveBeacon clears data left behind once beacon rows are gone and unlinks
 * children. Each operation asks the database layer for its session through the Session property
 * rather than holding one.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Registers inventory beacons, gives the configuration that a beacon is installed with, and removes beacons.
    /// </summary>
    public class BeaconConfigurationLogic
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public BeaconConfigurationLogic(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// Fetched from the database layer on every access rather than cached in a field.
        /// </summary>
        private XpoSession Session
        {
            get { return m_DatabaseLayer.GetXpoSession(); }
        }

        /// <summary>
        /// Stores a new beacon, then runs <paramref name="postCreateHook"/>.
        /// </summary>
        public void CreateBeacon(Guid beaconUID, Guid? parentUID, string beaconName, int upgradeModeID, bool enabled, int? specificVersionPackageID, Action postCreateHook)
        {
            // The UID must be unique; a duplicate throws before anything is saved, and the hook
            // does not run.
            if (Session.Query<Beacon>().Any(b => b.BeaconUID == beaconUID))
            {
                throw new InvalidOperationException(string.Format("A beacon with UID {0} already exists.", beaconUID));
            }
            Session.Save(new Beacon
            {
                BeaconUID = beaconUID,
                BeaconName = beaconName,
                PrimaryParentUIDNullable = parentUID,
                UpgradeModeID = upgradeModeID,
                BeaconStatus = enabled,
                AvailablePackageIDNullable = specificVersionPackageID
            });
            // The hook runs only after the save, and a null hook is allowed.
            if (postCreateHook != null)
            {
                postCreateHook();
            }
        }

        /// <summary>
        /// The configuration file of the beacon: its UID and name, and the parent that it reports to.
        /// </summary>
        public byte[] GetBeaconConfigurationXml(Guid beaconUID, Guid? parentUID)
        {
            // The beacon must already exist; an unknown UID throws instead of producing a file.
            Beacon beacon = Session.Query<Beacon>().FirstOrDefault(b => b.BeaconUID == beaconUID);
            if (beacon == null)
            {
                throw new InvalidOperationException(string.Format("Beacon {0} does not exist.", beaconUID));
            }
            var root = new XElement("BeaconConfiguration",
                new XAttribute("BeaconUID", beacon.BeaconUID),
                new XAttribute("BeaconName", beacon.BeaconName ?? string.Empty));
            // A parent UID that matches no beacon still produces a Parent element, with an empty
            // name.
            if (parentUID.HasValue)
            {
                Beacon parent = Session.Query<Beacon>().FirstOrDefault(b => b.BeaconUID == parentUID.Value);
                root.Add(new XElement("Parent",
                    new XAttribute("BeaconUID", parentUID.Value),
                    new XAttribute("BeaconName", parent == null ? string.Empty : parent.BeaconName ?? string.Empty)));
            }
            return Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "utf-8", null), root).ToString());
        }

        /// <summary>
        /// Removes what is left of a deleted beacon: its subnet mappings and reported properties, and its place as a parent.
        /// </summary>
        public void RemoveBeacon(Guid beaconUID)
        {
            // Mappings and property values are removed for any beacon ID no longer in the table,
            // not only for the one named by the UID, so the beacon row must already be gone for
            // its own data to be removed.
            var beaconIDs = Session.Query<Beacon>().Select(b => b.BeaconID).ToList();
            foreach (BeaconSiteSubnetMapping mapping in Session.Query<BeaconSiteSubnetMapping>().Where(m => !beaconIDs.Contains(m.BeaconID)).ToList())
            {
                Session.Delete(mapping);
            }
            foreach (BeaconPropertyValue property in Session.Query<BeaconPropertyValue>().Where(p => !beaconIDs.Contains(p.BeaconID)).ToList())
            {
                Session.Delete(property);
            }
            // Children of the removed beacon are kept but lose their parent link.
            foreach (Beacon child in Session.Query<Beacon>().Where(b => b.PrimaryParentUIDNullable == beaconUID).ToList())
            {
                child.PrimaryParentUIDNullable = null;
                Session.Save(child);
            }
        }
    }
}
