// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions, SQL functions and T-SQL statements of reports and
// their folders, each computing its answer from the stored rows. The SELECT statements over the tables that a
// report's query, its compiled search and a report column's drop-down run are read in
// ComplianceDatabase.Reports.Sql.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels.Reports;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterReports()
        {
            // The reports that the signed-in operator may see: the public ones and the operator's own private ones.
            XpoSession.RegisterView(session => VisibleReports(session).Select(r => new ComplianceSavedSearchCurrentUser
            {
                ComplianceSavedSearchID = r.ComplianceSavedSearchID,
                ComplianceSavedSearchSystemIDNullable = r.ComplianceSavedSearchSystemIDNullable,
                SearchName = r.SearchName,
                Description = r.Description,
                SearchXML = r.SearchXML,
                SavedSearchLink = r.SavedSearchLink,
                SavedSearchFilter = r.SavedSearchFilter,
                ComplianceSearchFolderID = r.ComplianceSearchFolderID,
                RestrictedAccessTypeID = r.RestrictedAccessTypeID,
                CreatedByOperatorID = r.CreatedByOperatorID
            }));

            // The list of reports: the visible reports of existing folders, each with the path of its folder (".1.5.9.").
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, ComplianceSearchFolder> folders = session.Query<ComplianceSearchFolder>().ToDictionary(f => f.ComplianceSearchFolderID);
                return VisibleReports(session).Where(r => folders.ContainsKey(r.ComplianceSearchFolderID)).Select(r => new ReportListModel
                {
                    Id = r.ComplianceSavedSearchID,
                    Title = r.SearchName,
                    CanDelete = !r.ComplianceSavedSearchSystemIDNullable.HasValue,
                    FolderID = r.ComplianceSearchFolderID,
                    FolderPath = FolderPath(folders, r.ComplianceSearchFolderID),
                    RestrictedAccessTypeID = r.RestrictedAccessTypeID,
                    SavedSearchLink = r.SavedSearchLink,
                    SystemId = r.ComplianceSavedSearchSystemIDNullable ?? 0
                });
            });

            XpoSession.RegisterView(session => session.Query<ComplianceOperator>().Select(o => new OperatorSearchModel
            {
                ComplianceOperatorID = o.ComplianceOperatorID,
                OperatorLogin = o.OperatorLogin,
                OperatorName = o.OperatorName
            }));

            XpoSession.RegisterTableFunction("dbo.Tree_ReportFolderTreeModel", (session, args) =>
                ReportFolderTree(session, ((XpoXmlValue)args[0]).Xml, Convert.ToBoolean(args[2]), Convert.ToInt32(args[3]), Convert.ToInt32(args[4])));

            // The statements that a report, its snapshot and the drop-down of a report column run over the tables.
            XpoSession.RegisterStatement(c_TableSelectPattern, (session, match, parameters) => SelectFromTables(session, match.Value, parameters));

            XpoSession.RegisterSqlFunction("dbo.HasPrivateReports", (session, args) =>
            {
                int operatorID = Convert.ToInt32(args[0]);
                int folderID = Convert.ToInt32(args[1]);
                return session.Query<ComplianceSavedSearch>().Any(r => r.ComplianceSearchFolderID == folderID
                    && r.RestrictedAccessTypeID == (int)RestrictedAccessType.Private
                    && r.CreatedByOperatorID != operatorID);
            });
        }

        /// <summary>
        /// The reports that the signed-in operator may see.
        /// </summary>
        private static IEnumerable<ComplianceSavedSearch> VisibleReports(XpoSession session)
        {
            int? operatorID = CurrentOperatorID(session);
            return session.Query<ComplianceSavedSearch>().ToList()
                .Where(r => r.RestrictedAccessTypeID != (int)RestrictedAccessType.Private || r.CreatedByOperatorID == operatorID);
        }

        /// <summary>
        /// The path of the folder: the IDs of the folders from the top down to it, each between dots.
        /// </summary>
        private static string FolderPath(Dictionary<int, ComplianceSearchFolder> folders, int folderID)
        {
            var ids = new List<int>();
            ComplianceSearchFolder folder;
            while (folders.TryGetValue(folderID, out folder) && !ids.Contains(folderID))
            {
                ids.Insert(0, folderID);
                if (!folder.ParentFolderIDNullable.HasValue)
                {
                    break;
                }
                folderID = folder.ParentFolderIDNullable.Value;
            }
            return "." + string.Join(".", ids) + ".";
        }

        /// <summary>
        /// dbo.Tree_ReportFolderTreeModel: the folders under the root folder that the operator may see (public ones and
        /// the operator's own private ones); all of them where all are expanded, otherwise the root's children and the
        /// children of the expanded folders.
        /// </summary>
        private static IEnumerable<ReportFolderTreeModel> ReportFolderTree(XpoSession session, string expandedXml, bool expandAll, int rootFolderID, int operatorID)
        {
            var expanded = new HashSet<int>(string.IsNullOrEmpty(expandedXml)
                ? Enumerable.Empty<int>()
                : XElement.Parse(expandedXml).Elements("id").Select(id => (int)id));
            List<ComplianceSearchFolder> folders = session.Query<ComplianceSearchFolder>().ToList()
                .Where(f => f.RestrictedAccessTypeID != (int)RestrictedAccessType.Private || f.CreatedByOperatorID == operatorID)
                .ToList();
            var result = new List<ReportFolderTreeModel>();
            var parents = new Queue<int>(new[] { rootFolderID });
            while (parents.Count > 0)
            {
                int parentID = parents.Dequeue();
                foreach (ComplianceSearchFolder child in folders.Where(f => f.ParentFolderIDNullable == parentID).OrderBy(f => f.Name))
                {
                    result.Add(new ReportFolderTreeModel { Id = child.ComplianceSearchFolderID, ParentId = parentID, TreeName = child.Name });
                    if (expandAll || expanded.Contains(child.ComplianceSearchFolderID))
                    {
                        parents.Enqueue(child.ComplianceSearchFolderID);
                    }
                }
            }
            return result;
        }
    }
}
