using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves access evidence through its property adapter.
    /// </summary>
    public class AccessEvidencePersistence
    {
        private readonly XpoSession m_Session;

        public AccessEvidencePersistence(IComplianceDatabaseLayer databaseLayer)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            m_Session = databaseLayer.GetXpoSession();
        }

        /// <summary>
        /// The properties of the (first) evidence, or those of a new evidence where no key other than 0 is given.
        /// </summary>
        public AccessEvidencePropertyAdapter GetPropertyAdapter(params int[] keys)
        {
            var adapter = new AccessEvidencePropertyAdapter();
            if (keys == null || keys.Length == 0 || keys[0] == 0)
            {
                return adapter;
            }
            AccessEvidence evidence = GetEvidence(keys[0]);
            adapter.AccessEvidenceID = evidence.AccessEvidenceID;
            adapter.DisplayName = evidence.Name;
            adapter.Version = evidence.Version;
            adapter.Edition = evidence.Edition;
            adapter.Publisher = evidence.Publisher;
            return adapter;
        }

        /// <summary>
        /// Creates the evidence where no key (or the key 0) is given, else writes the adapter's values to each evidence.
        /// </summary>
        /// <returns>The ID of the (first) evidence saved.</returns>
        public int Save(ref AccessEvidencePropertyAdapter adapter, params int[] keys)
        {
            Ensure.ArgumentNotNull("adapter", adapter);
            int[] ids = keys == null || keys.All(k => k == 0) ? new[] { 0 } : keys.Where(k => k != 0).ToArray();
            for (int i = 0; i < ids.Length; i++)
            {
                AccessEvidence evidence = ids[i] == 0 ? new AccessEvidence() : GetEvidence(ids[i]);
                if (adapter.DisplayName != null)
                {
                    evidence.Name = adapter.DisplayName;
                }
                evidence.Version = adapter.Version;
                evidence.Edition = adapter.Edition;
                evidence.Publisher = adapter.Publisher;
                m_Session.Save(evidence);
                ids[i] = evidence.AccessEvidenceID;
            }
            adapter = GetPropertyAdapter(ids[0]);
            return ids[0];
        }

        private AccessEvidence GetEvidence(int accessEvidenceID)
        {
            AccessEvidence evidence = m_Session.GetObjectByKey<AccessEvidence>(accessEvidenceID);
            if (evidence == null)
            {
                throw new InvalidOperationException("There is no access evidence " + accessEvidenceID + ".");
            }
            return evidence;
        }
    }
}
