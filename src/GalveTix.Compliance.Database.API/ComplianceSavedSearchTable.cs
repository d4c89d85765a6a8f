/*
 * Reads, lists and deletes saved searches: single rows by key, groups by folder or by built-in
 * system ID, and removal by ID through the inherited Remove.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of ComplianceSavedSearch.
    /// </summary>
    public class ComplianceSavedSearchTable : TableBase<ComplianceSavedSearch, ComplianceSavedSearchCollection>
    {
        public ComplianceSavedSearchTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceSavedSearch GetByID(int id)
        {
            // Uses the session's key lookup, since ComplianceSavedSearchID is the key.
            return Session.GetObjectByKey<ComplianceSavedSearch>(id);
        }

        public void RemoveByID(int id)
        {
            Remove(Session.Query<ComplianceSavedSearch>().Where(r => r.ComplianceSavedSearchID == id));
        }

        public ComplianceSavedSearchCollection GetAllByComplianceSearchFolderID(int complianceSearchFolderID)
        {
            return Collect(Session.Query<ComplianceSavedSearch>().Where(r => r.ComplianceSearchFolderID == complianceSearchFolderID));
        }

        public ComplianceSavedSearchCollection GetAllBySystemID(int systemID)
        {
            // Compares the nullable column, so operator-built reports (null) never match, not even
            // for 0, although their ComplianceSavedSearchSystemID reads 0.
            return Collect(Session.Query<ComplianceSavedSearch>().Where(r => r.ComplianceSavedSearchSystemIDNullable == systemID));
        }
    }
}
