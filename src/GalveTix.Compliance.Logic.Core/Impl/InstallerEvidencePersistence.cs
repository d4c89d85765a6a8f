using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves installer evidence through its property adapter.
    /// </summary>
    public class InstallerEvidencePersistence
    {
        private readonly XpoSession m_Session;

        public InstallerEvidencePersistence(IComplianceDatabaseLayer databaseLayer)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            m_Session = databaseLayer.GetXpoSession();
        }

        /// <summary>
        /// The properties of the evidence, or those of a new evidence where the ID is 0.
        /// </summary>
        public InstallerEvidencePropertyAdapter GetPropertyAdapter(int installerEvidenceID)
        {
            var adapter = new InstallerEvidencePropertyAdapter();
            if (installerEvidenceID == 0)
            {
                return adapter;
            }
            InstallerEvidence evidence = GetEvidence(installerEvidenceID);
            adapter.InstallerEvidenceID = evidence.InstallerEvidenceID;
            adapter.DisplayName = evidence.DisplayName;
            adapter.Version = evidence.Version;
            adapter.Publisher = evidence.Publisher;
            adapter.InstallerEvidenceTypeID = evidence.InstallerEvidenceTypeID;
            return adapter;
        }

        /// <summary>
        /// Creates the evidence where no key (or the key 0) is given, else writes the adapter's values to each evidence.
        /// </summary>
        /// <returns>The ID of the (first) evidence saved.</returns>
        public int Save(ref InstallerEvidencePropertyAdapter adapter, params int[] keys)
        {
            Ensure.ArgumentNotNull("adapter", adapter);
            int[] ids = keys == null || keys.All(k => k == 0) ? new[] { 0 } : keys.Where(k => k != 0).ToArray();
            for (int i = 0; i < ids.Length; i++)
            {
                InstallerEvidence evidence = ids[i] == 0 ? new InstallerEvidence() : GetEvidence(ids[i]);
                if (adapter.DisplayName != null)
                {
                    evidence.DisplayName = adapter.DisplayName;
                }
                evidence.Version = adapter.Version;
                evidence.Publisher = adapter.Publisher;
                evidence.InstallerEvidenceTypeID = adapter.InstallerEvidenceTypeID;
                m_Session.Save(evidence);
                ids[i] = evidence.InstallerEvidenceID;
            }
            adapter = GetPropertyAdapter(ids[0]);
            return ids[0];
        }

        private InstallerEvidence GetEvidence(int installerEvidenceID)
        {
            InstallerEvidence evidence = m_Session.GetObjectByKey<InstallerEvidence>(installerEvidenceID);
            if (evidence == null)
            {
                throw new InvalidOperationException("There is no installer evidence " + installerEvidenceID + ".");
            }
            return evidence;
        }
    }
}
