/*
 * Declares the reports contract: managing search folders, listing and running reports, building,
 * previewing and saving report definitions, and helper searches. Results come either untyped as a
 * non-generic IEnumerable or typed through a second model type parameter. Both forms default
 * queryParams to default(TParams) and forceGenerate to true. Report ids and system ids are
 * separate ints, and GetReportIdFromSystemId returns the report id for a system id.
 */
using System.Collections;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Reports;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Reports
{
    public interface IReportsService : ILogicService
    {
        void DeleteSearchFolder(int folderID);
        void RenameSearchFolder(int folderID, string newName);
        void DeleteReports(int[] ids);
        void CreateSearchFolder(ReportFolderTreeModel newFolder);
        IEnumerable<ReportListModel> GetReports(int? folderID, string searchText);
        IEnumerable<ReportFolderTreeModel> GetReportFolders(int rootFolderId, bool ExpandAll);
        /// <summary>
        /// Overload of the previous method that also takes a ListChanges of folder tree models.
        /// </summary>
        IEnumerable<ReportFolderTreeModel> GetReportFolders(int rootFolderId, bool ExpandAll, ListChanges<int, ReportFolderTreeModel> folderChanges);
        int GetReportRootFolderID(int rootFolderId);
        /// <summary>
        /// searchParam defaults to 0.
        /// </summary>
        IEnumerable<OperatorSearchModel> SearchOperatorMultiSelect(string searchText, int searchParam = 0);
        ReportInfoModel GetReportInfo(int reportId);
        ReportInfoModel GetSystemReportInfo(int systemId);
        /// <summary>
        /// Only this untyped overload has schemaOnly, which defaults to false. This form suits
        /// callers that do not know the row type at compile time.
        /// </summary>
        IEnumerable GetReportResults<TParams>(int reportId, TParams queryParams = default(TParams),
            bool forceGenerate = true,
            bool schemaOnly = false, string queryContext = null);
        IEnumerable<TModel> GetReportResults<TParams, TModel>(int reportId, TParams queryParams = default(TParams),
            bool forceGenerate = true, string queryContext = null);
        /// <summary>
        /// Takes only a column name, with no report id, and returns pairs of an object value and a
        /// string.
        /// </summary>
        IList<KeyValuePair<object, string>> GetColumnPossibleValues(string columnName);
        int GetReportIdFromSystemId(int systemId);
        bool IsReportEditable(int reportId);
        /// <summary>
        /// This and the next two methods return a ReportBuilderView: an empty one for a folder, an
        /// existing report by id, or a clone of an existing report.
        /// </summary>
        ReportBuilderView GetEmptyReportForEdit(int searchFolderId);
        ReportBuilderView GetReportForEdit(int reportId);
        ReportBuilderView CloneReportForEdit(int reportId);
        /// <summary>
        /// The params array lets callers pass any number of names, including none.
        /// </summary>
        IEnumerable<ReportBuilderSystemObjectModel> GetReportObjects(params string[] names);
        IEnumerable<KeyValuePair<object, string>> GetDefaultReportObjectNames();
        /// <summary>
        /// Takes a ReportBuilderView rather than a report id, with the same TParams and
        /// forceGenerate defaults as GetReportResults.
        /// </summary>
        IEnumerable GetReportPreview<TParams>(ReportBuilderView report, TParams queryParams = default(TParams),
            bool forceGenerate = true);
        IEnumerable GetReportSchema(ReportBuilderView report);
        void SaveReport(ReportBuilderView report);

        /// <summary>
        /// Calculates the parent ID of a specified folder 
        /// </summary>
        /// <param name="folderID">ID of the folder</param>
        /// <returns>ParentIDs list.</returns>
        List<int> CalculateParentIDsForFolder(int folderID);
        /// <summary>
        /// Populate the parameter list with licenses which has Name as match of this API
        /// </summary>
        /// <param name="licenseModel">license List</param>
        IEnumerable<CALLicenseSummaryModel> SearchForCALLicense(IEnumerable<CALLicenseSummaryModel> licenseModel);

        /// <summary>
        /// Populate the parameter list with licenses which has Name as match of this API
        /// </summary>
        /// <param name="licenseModel">license list</param>
        IEnumerable<SaaSUsageSummaryModel> SearchForSaaSUserLicense(IEnumerable<SaaSUsageSummaryModel> licenseModel);
    }
}
