// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of reports and their folders, each computing its
// answer from the stored rows.
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.IsSearchFolderPrivate: whether the folder is restricted to the operator who made it.
        /// </summary>
        public bool IsSearchFolderPrivate(int folderID)
        {
            return m_Layer.GetXpoSession().Query<ComplianceSearchFolder>()
                .Any(f => f.ComplianceSearchFolderID == folderID && f.RestrictedAccessTypeID == (int)RestrictedAccessType.Private);
        }
    }
}
