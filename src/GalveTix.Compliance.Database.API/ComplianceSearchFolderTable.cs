/*
 * Manages search folders: key lookups, saving that hands back the folder's ID, deletion by ID, and
 * lists by parent folder or by built-in system ID.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of ComplianceSearchFolder.
    /// </summary>
    public class ComplianceSearchFolderTable : TableBase<ComplianceSearchFolder, ComplianceSearchFolderCollection>
    {
        public ComplianceSearchFolderTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceSearchFolder GetByID(int id)
        {
            return Session.GetObjectByKey<ComplianceSearchFolder>(id);
        }

        /// <summary>
        /// Stores the folder; returns its ID.
        /// </summary>
        public new int Save(ComplianceSearchFolder folder)
        {
            // The ID is read after base.Save, so a key generated while storing is the one
            // returned. A call through a TableBase reference reaches the hidden base Save instead.
            base.Save(folder);
            return folder.ComplianceSearchFolderID;
        }

        public void RemoveByID(int id)
        {
            Remove(Session.Query<ComplianceSearchFolder>().Where(r => r.ComplianceSearchFolderID == id));
        }

        public ComplianceSearchFolderCollection GetAllByParentFolderID(int parentFolderID)
        {
            // Top-level folders store a null parent because ParentFolderID maps 0 to null, so
            // passing 0 returns none of them.
            return Collect(Session.Query<ComplianceSearchFolder>().Where(r => r.ParentFolderIDNullable == parentFolderID));
        }

        public ComplianceSearchFolderCollection GetAllBySystemID(int systemID)
        {
            return Collect(Session.Query<ComplianceSearchFolder>().Where(r => r.ComplianceSearchFolderSystemID == systemID));
        }
    }
}
