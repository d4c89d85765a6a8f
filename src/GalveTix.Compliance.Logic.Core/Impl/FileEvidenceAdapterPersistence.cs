/*
 * Maps one stored file evidence row to and from a FileEvidencePropertyAdapter, using the XPO
 * session that the database layer gives at construction. GetPropertyAdapter copies the row's
 * columns into a fresh adapter, or gives an empty adapter for ID 0. Save writes an adapter into a
 * new row or a looked-up one, saves it, and replaces the caller's adapter with one reloaded from
 * the stored row. Both methods go through GetEvidence, which throws where a nonzero ID has no row.
 */
using System;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves file evidence through its property adapter.
    /// </summary>
    public class FileEvidenceAdapterPersistence
    {
        /// <summary>
        /// The session is taken once in the constructor, and every load and save of this object
        /// goes through it.
        /// </summary>
        private readonly XpoSession m_Session;

        public FileEvidenceAdapterPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            m_Session = databaseLayer.GetXpoSession();
        }

        /// <summary>
        /// The properties of the evidence, or those of a new evidence where the ID is 0.
        /// </summary>
        public FileEvidencePropertyAdapter GetPropertyAdapter(int fileEvidenceID)
        {
            var adapter = new FileEvidencePropertyAdapter();
            // ID 0 stands for an evidence not yet stored, so the adapter keeps its default values
            // and no row is read.
            if (fileEvidenceID == 0)
            {
                return adapter;
            }
            FileEvidence evidence = GetEvidence(fileEvidenceID);
            adapter.FileEvidenceID = evidence.FileEvidenceID;
            adapter.FileName = evidence.FileName;
            adapter.FileVersion = evidence.FileVersion;
            adapter.Company = evidence.Company;
            adapter.Description = evidence.Description;
            adapter.FileSize = evidence.FileSize;
            adapter.ProductName = evidence.ProductName;
            adapter.ProductVersion = evidence.ProductVersion;
            adapter.Language = evidence.Language;
            adapter.FilePath = evidence.FilePath;
            return adapter;
        }

        /// <summary>
        /// Creates the evidence where the adapter's ID is 0, else writes the adapter's values to it.
        /// </summary>
        /// <returns>The evidence's ID.</returns>
        public int Save(ref FileEvidencePropertyAdapter adapter)
        {
            Ensure.ArgumentNotNull("adapter", adapter);
            FileEvidence evidence = adapter.FileEvidenceID == 0 ? new FileEvidence() : GetEvidence(adapter.FileEvidenceID);
            // A null file name leaves the stored name in place (none, on a new row). Every other
            // column takes the adapter's value even when that value is null.
            if (adapter.FileName != null)
            {
                evidence.FileName = adapter.FileName;
            }
            evidence.FileVersion = adapter.FileVersion;
            evidence.Company = adapter.Company;
            evidence.Description = adapter.Description;
            evidence.FileSize = adapter.FileSize;
            evidence.ProductName = adapter.ProductName;
            evidence.ProductVersion = adapter.ProductVersion;
            evidence.Language = adapter.Language;
            evidence.FilePath = adapter.FilePath;
            m_Session.Save(evidence);
            // Reloading from the saved row gives the caller the ID assigned on save, together with
            // the values as they were stored.
            adapter = GetPropertyAdapter(evidence.FileEvidenceID);
            return evidence.FileEvidenceID;
        }

        private FileEvidence GetEvidence(int fileEvidenceID)
        {
            FileEvidence evidence = m_Session.GetObjectByKey<FileEvidence>(fileEvidenceID);
            if (evidence == null)
            {
                // A nonzero ID that matches no row is an error here; it is never treated as a
                // request for a new evidence.
                throw new InvalidOperationException("There is no file evidence " + fileEvidenceID + ".");
            }
            return evidence;
        }
    }
}
