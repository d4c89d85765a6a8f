// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of installer, access and file evidence, each computing its
// answer from the stored rows.
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.SoftwareTitleInfoGetManyByInstallerEvidence: the application links of the installer evidence.
        /// </summary>
        public SoftwareTitleInstallerEvidenceCollection SoftwareTitleInfoGetManyByInstallerEvidence(SoftwareTitleInstallerEvidenceTable table, int installerEvidenceID)
        {
            return SoftwareTitleInstallerEvidenceGetAllByManyInstallerEvidenceIDs(new[] { installerEvidenceID });
        }

        /// <summary>
        /// dbo.SoftwareTitleInstallerEvidenceGetAllByManyInstallerEvidenceIDs: the application links of the installer evidence.
        /// </summary>
        public SoftwareTitleInstallerEvidenceCollection SoftwareTitleInstallerEvidenceGetAllByManyInstallerEvidenceIDs(int[] installerEvidenceIDs)
        {
            var ids = new HashSet<int>(installerEvidenceIDs ?? new int[0]);
            return new SoftwareTitleInstallerEvidenceCollection(m_Layer.GetXpoSession().Query<SoftwareTitleInstallerEvidence>().Where(l => ids.Contains(l.InstallerEvidenceID)).ToList());
        }

        /// <summary>
        /// dbo.SoftwareTitleInstallerEvidenceRemoveAllLocalByManyInstallerEvidenceIDs: deletes the application links of
        /// the installer evidence that the operator made (not those of the application library).
        /// </summary>
        public void SoftwareTitleInstallerEvidenceRemoveAllLocalByManyInstallerEvidenceIDs(int[] installerEvidenceIDs)
        {
            var ids = new HashSet<int>(installerEvidenceIDs ?? new int[0]);
            XpoSession session = m_Layer.GetXpoSession();
            DeleteAll(session, session.Query<SoftwareTitleInstallerEvidence>().Where(l => ids.Contains(l.InstallerEvidenceID) && !l.UpdatedByARL));
        }

        /// <summary>
        /// dbo.InstallerEvidenceSetIgnoredColumnOnMany
        /// </summary>
        public void InstallerEvidenceSetIgnoredColumnOnMany(int[] installerEvidenceIDs, bool ignored)
        {
            var ids = new HashSet<int>(installerEvidenceIDs ?? new int[0]);
            XpoSession session = m_Layer.GetXpoSession();
            foreach (InstallerEvidence evidence in session.Query<InstallerEvidence>().Where(e => ids.Contains(e.InstallerEvidenceID)).ToList())
            {
                evidence.Ignored = ignored;
                session.Save(evidence);
            }
        }

        /// <summary>
        /// dbo.SoftwareTitleInfoGetManyByAccessEvidence: the application links of the access evidence.
        /// </summary>
        public SoftwareTitleAccessEvidenceCollection SoftwareTitleInfoGetManyByAccessEvidence(SoftwareTitleAccessEvidenceTable table, int[] accessEvidenceIDs)
        {
            return SoftwareTitleAccessEvidenceGetAllByManyAccessEvidenceIDs(accessEvidenceIDs);
        }

        /// <summary>
        /// dbo.SoftwareTitleAccessEvidenceGetAllByManyAccessEvidenceIDs: the application links of the access evidence.
        /// </summary>
        public SoftwareTitleAccessEvidenceCollection SoftwareTitleAccessEvidenceGetAllByManyAccessEvidenceIDs(int[] accessEvidenceIDs)
        {
            var ids = new HashSet<int>(accessEvidenceIDs ?? new int[0]);
            return new SoftwareTitleAccessEvidenceCollection(m_Layer.GetXpoSession().Query<SoftwareTitleAccessEvidence>().Where(l => ids.Contains(l.AccessEvidenceID)).ToList());
        }

        /// <summary>
        /// dbo.SoftwareTitleAccessEvidenceRemoveAllLocalByManyAccessEvidenceIDs: deletes the application links of the
        /// access evidence that the operator made.
        /// </summary>
        public void SoftwareTitleAccessEvidenceRemoveAllLocalByManyAccessEvidenceIDs(int[] accessEvidenceIDs)
        {
            var ids = new HashSet<int>(accessEvidenceIDs ?? new int[0]);
            XpoSession session = m_Layer.GetXpoSession();
            DeleteAll(session, session.Query<SoftwareTitleAccessEvidence>().Where(l => ids.Contains(l.AccessEvidenceID) && !l.UpdatedByARL));
        }

        /// <summary>
        /// dbo.AccessEvidenceRecalculateOperatorManageState: the applications still linked to the evidence have their
        /// state recalculated.
        /// </summary>
        public void AccessEvidenceRecalculateOperatorManageState(int[] accessEvidenceIDs)
        {
            var ids = new HashSet<int>(accessEvidenceIDs ?? new int[0]);
            SoftwareTitleRecalculateOperatorManageState(m_Layer.GetXpoSession().Query<SoftwareTitleAccessEvidence>()
                .Where(l => ids.Contains(l.AccessEvidenceID)).Select(l => l.SoftwareTitleID).Distinct().ToArray());
        }

        /// <summary>
        /// dbo.AccessEvidenceSetIgnoredColumnOnMany
        /// </summary>
        public void AccessEvidenceSetIgnoredColumnOnMany(int[] accessEvidenceIDs, bool ignored)
        {
            var ids = new HashSet<int>(accessEvidenceIDs ?? new int[0]);
            XpoSession session = m_Layer.GetXpoSession();
            foreach (AccessEvidence evidence in session.Query<AccessEvidence>().Where(e => ids.Contains(e.AccessEvidenceID)).ToList())
            {
                evidence.Ignored = ignored;
                session.Save(evidence);
            }
        }

        /// <summary>
        /// dbo.SoftwareTitleFileEvidenceGetAllByManyFileEvidenceIDs: the application links of the file evidence.
        /// </summary>
        public SoftwareTitleFileEvidenceCollection SoftwareTitleFileEvidenceGetAllByManyFileEvidenceIDs(int[] fileEvidenceIDs)
        {
            var ids = new HashSet<int>(fileEvidenceIDs ?? new int[0]);
            return new SoftwareTitleFileEvidenceCollection(m_Layer.GetXpoSession().Query<SoftwareTitleFileEvidence>().Where(l => ids.Contains(l.FileEvidenceID)).ToList());
        }

        /// <summary>
        /// dbo.SoftwareTitleFileEvidenceRemoveAllLocalByManyFileEvidenceIDs: deletes the application links of the file
        /// evidence that the operator made.
        /// </summary>
        public void SoftwareTitleFileEvidenceRemoveAllLocalByManyFileEvidenceIDs(int[] fileEvidenceIDs)
        {
            var ids = new HashSet<int>(fileEvidenceIDs ?? new int[0]);
            XpoSession session = m_Layer.GetXpoSession();
            DeleteAll(session, session.Query<SoftwareTitleFileEvidence>().Where(l => ids.Contains(l.FileEvidenceID) && !l.UpdatedByARL));
        }

        /// <summary>
        /// dbo.FileEvidenceRecalculateOperatorManageState: the applications still linked to the evidence have their
        /// state recalculated.
        /// </summary>
        public void FileEvidenceRecalculateOperatorManageState(int[] fileEvidenceIDs)
        {
            var ids = new HashSet<int>(fileEvidenceIDs ?? new int[0]);
            SoftwareTitleRecalculateOperatorManageState(m_Layer.GetXpoSession().Query<SoftwareTitleFileEvidence>()
                .Where(l => ids.Contains(l.FileEvidenceID)).Select(l => l.SoftwareTitleID).Distinct().ToArray());
        }

        /// <summary>
        /// dbo.FileEvidenceSetIgnoredColumnOnMany
        /// </summary>
        public void FileEvidenceSetIgnoredColumnOnMany(int[] fileEvidenceIDs, bool ignored)
        {
            var ids = new HashSet<int>(fileEvidenceIDs ?? new int[0]);
            XpoSession session = m_Layer.GetXpoSession();
            foreach (FileEvidence evidence in session.Query<FileEvidence>().Where(e => ids.Contains(e.FileEvidenceID)).ToList())
            {
                evidence.Ignored = ignored;
                session.Save(evidence);
            }
        }
    }
}
