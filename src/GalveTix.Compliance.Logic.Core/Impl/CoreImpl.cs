using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The core compliance logic over a tenant's database layer.
    /// </summary>
    public class CoreImpl : IComplianceCore
    {
        public CoreImpl(IComplianceDatabaseLayer databaseLayer)
        {
            DatabaseLayer = databaseLayer;
        }

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }

        public RightInfoCollection RightsGetAllByGroup(int groupID)
        {
            var rights = new RightInfoCollection();
            rights.AddRange(DatabaseLayer.Session.GetObjectsFromSproc<RightInfo>("dbo.RightsGetAllByGroup", groupID));
            return rights;
        }

        public void RightsSaveAllByGroup(int groupID, RightInfoCollection rights)
        {
            DatabaseLayer.Session.ExecuteProcedure("dbo.RightsSaveAllByGroup", groupID, rights);
        }

        public RightInfoCollection RightsGetAllForCurrentOperator(bool includeDenied)
        {
            var rights = new RightInfoCollection();
            rights.AddRange(DatabaseLayer.Session.GetObjectsFromSproc<RightInfo>("dbo.RightsGetAllForCurrentOperator", includeDenied));
            return rights;
        }

        public GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(int groupID)
        {
            var roles = new GroupExtendedCollection();
            roles.AddRange(DatabaseLayer.Session.GetObjectsFromSproc<GroupExtended>("dbo.GroupGetAllRolesInEnterpriseScopeFilterByGroupID", groupID));
            return roles;
        }

        public void GroupDelete(int groupID)
        {
            DatabaseLayer.Session.ExecuteProcedure("dbo.GroupDelete", groupID);
        }
    }
}
