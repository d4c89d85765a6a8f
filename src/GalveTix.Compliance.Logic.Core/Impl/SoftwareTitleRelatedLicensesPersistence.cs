/*
 * Reads and writes the links between one software title and its licences through a single XPO
 * session set at construction. GetRelatedLicenses loads every licence row and every licence type
 * row into dictionaries, then joins the title's link rows against them in memory to fill an
 * adapter. Save walks a list of link entries and, for each licence, deletes, creates or updates
 * the one link row for that title and licence.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the licences of an application, in the order in which they are consumed.
    /// </summary>
    public class SoftwareTitleRelatedLicensesPersistence
    {
        /// <summary>
        /// Used by every query, save and delete in this class; the second constructor's check means
        /// it is never null once set.
        /// </summary>
        private readonly XpoSession m_Session;

        /// <summary>
        /// Takes its session from the database layer and then runs the same null check as the other
        /// constructor.
        /// </summary>
        public SoftwareTitleRelatedLicensesPersistence(IComplianceDatabaseLayer databaseLayer)
            : this(databaseLayer.GetXpoSession())
        {
        }

        public SoftwareTitleRelatedLicensesPersistence(XpoSession session)
        {
            Ensure.ArgumentNotNull("session", session);
            m_Session = session;
        }

        /// <summary>
        /// The licences that cover the application, with their names, types and consumption priorities.
        /// </summary>
        public SoftwareTitleRelatedLicensesPropertyAdapter GetRelatedLicenses(int softwareTitleID)
        {
            var adapter = new SoftwareTitleRelatedLicensesPropertyAdapter(softwareTitleID, false);
            // Maps each type ID to its default text; ToDictionary throws if two type rows share an
            // ID.
            Dictionary<int, string> types = m_Session.Query<SoftwareLicenseType>().ToList().ToDictionary(t => t.SoftwareLicenseTypeID, t => t.TypeDefaultValue);
            // All licences are loaded once, so each link below costs a dictionary lookup rather
            // than one query per link.
            Dictionary<int, SoftwareLicense> licenses = m_Session.Query<SoftwareLicense>().ToList().ToDictionary(l => l.SoftwareLicenseID);
            foreach (SoftwareTitleLicense link in m_Session.Query<SoftwareTitleLicense>().Where(l => l.SoftwareTitleID == softwareTitleID).ToList())
            {
                SoftwareLicense license;
                // A link whose licence row no longer exists is skipped, so the adapter can hold
                // fewer entries than there are stored links.
                if (!licenses.TryGetValue(link.SoftwareLicenseID, out license))
                {
                    continue;
                }
                string type;
                // An unknown type ID leaves type null; the entry is still added, with LicenseType
                // null.
                types.TryGetValue(license.LicenseTypeID, out type);
                adapter.RelatedLicenses.Add(new SoftwareTitleLicenseInfo
                {
                    SoftwareTitleID = softwareTitleID,
                    SoftwareLicenseID = link.SoftwareLicenseID,
                    LicenseKeyValue = link.LicenseKeyValue,
                    CompliancePriority = link.CompliancePriority,
                    SoftwareTitleLicenseReasonID = link.SoftwareTitleLicenseReasonID,
                    LicenseName = license.Name,
                    LicenseType = type
                });
            }
            return adapter;
        }

        /// <summary>
        /// Links the application to the licences listed, with their priorities, and unlinks those marked removed.
        /// </summary>
        public void Save(int softwareTitleID, IEnumerable<SoftwareTitleLicenseInfo> licenses)
        {
            foreach (SoftwareTitleLicenseInfo info in licenses ?? Enumerable.Empty<SoftwareTitleLicenseInfo>())
            {
                int licenseID = info.SoftwareLicenseID;
                // This runs one query per entry; if two links exist for the same pair, only the
                // first found is touched.
                SoftwareTitleLicense link = m_Session.Query<SoftwareTitleLicense>().FirstOrDefault(l => l.SoftwareTitleID == softwareTitleID && l.SoftwareLicenseID == licenseID);
                // Removing a licence that has no stored link does nothing, and a removed entry
                // never creates a link.
                if (info.Remove)
                {
                    if (link != null)
                    {
                        m_Session.Delete(link);
                    }
                    continue;
                }
                if (link == null)
                {
                    link = new SoftwareTitleLicense { SoftwareTitleID = softwareTitleID, SoftwareLicenseID = licenseID };
                }
                // All three fields are overwritten on every save, whether or not they changed.
                link.LicenseKeyValue = info.LicenseKeyValue;
                link.CompliancePriority = info.CompliancePriority;
                link.SoftwareTitleLicenseReasonID = info.SoftwareTitleLicenseReasonID;
                m_Session.Save(link);
            }
        }
    }
}
