// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): its stored procedures, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures : IComplianceProcedures
    {
        private readonly IComplianceDatabaseLayer m_Layer;

        public ComplianceProcedures(IComplianceDatabaseLayer layer)
        {
            m_Layer = layer;
        }

        /// <summary>
        /// dbo.SystemShutdownI18NRemoveExpiredAndGetAll
        /// </summary>
        public IList<SystemShutdownI18N> SystemShutdownI18NRemoveExpiredAndGetAll()
        {
            XpoSession session = m_Layer.GetXpoSession();
            DateTime now = DateTime.UtcNow;
            ILookup<bool, SystemShutdownI18N> messagesByExpiry = session.Query<SystemShutdownI18N>().ToLookup(m => m.ExpiryDate <= now);
            foreach (SystemShutdownI18N expired in messagesByExpiry[true])
            {
                session.Delete(expired);
            }
            return messagesByExpiry[false].ToList();
        }

        /// <summary>
        /// dbo.CurrencyRateInfoGetUserDefault
        /// </summary>
        public CurrencyRateInfo CurrencyRateInfoGetUserDefault(int? currencyID)
        {
            return ComplianceDatabase.CurrencyRateInfoGetUserDefault(m_Layer.GetXpoSession(), currencyID);
        }

        /// <summary>
        /// dbo.GetLogFileByTaskExecutionStep
        /// </summary>
        public byte[] GetLogFileByTaskExecutionStep(bool isTask, int taskStepID)
        {
            return ComplianceDatabase.GetLogFileByTaskExecutionStep(m_Layer.GetXpoSession(), isTask, taskStepID);
        }

        /// <summary>
        /// dbo.ComplianceOperatorUpdateEnabledStateByOperatorIDs
        /// </summary>
        public void ComplianceOperatorUpdateEnabledStateByOperatorIDs(int[] complianceOperatorIDs, bool isEnabled)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (ComplianceOperator complianceOperator in session.Query<ComplianceOperator>().Where(o => complianceOperatorIDs.Contains(o.ComplianceOperatorID)).ToList())
            {
                complianceOperator.IsEnabled = isEnabled;
                session.Save(complianceOperator);
            }
        }

        /// <summary>
        /// dbo.GroupMemberExtendedGetAllOperatorsByGroupIDCount
        /// </summary>
        public int GroupMemberExtendedGetAllOperatorsByGroupIDCount(int groupID, string filter, bool includeDisabled, bool globalOperatorsOnly)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var memberIDs = new HashSet<int>(session.Query<MemberEx>().Where(m => m.GroupID == groupID && m.TargetTypeID == ComplianceDatabase.OperatorTargetTypeID).Select(m => m.TargetID));
            return session.Query<ComplianceOperator>().Count(o => memberIDs.Contains(o.ComplianceOperatorID)
                && (includeDisabled || o.IsEnabled)
                && (!globalOperatorsOnly || o.GlobalOperator)
                && (String.IsNullOrEmpty(filter) || (o.OperatorLogin ?? String.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 || (o.OperatorName ?? String.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// dbo.GroupExGetManyByIDWithRoots
        /// </summary>
        public GroupExCollection GroupExGetManyByIDWithRoots(string[] groupIDs)
        {
            var ids = new HashSet<string>(groupIDs ?? new string[0]);
            var groups = new GroupExCollection();
            groups.AddRange(m_Layer.GetXpoSession().Query<GroupEx>().Where(g => ids.Contains(g.GroupID.ToString()) || ComplianceDatabase.IsTreeRoot(g)));
            return groups;
        }

        /// <summary>
        /// dbo.GroupExtendedGetAccessibleBusinessView
        /// </summary>
        public GroupExtendedCollection GroupExtendedGetAccessibleBusinessView(bool restrictToOperatorScope)
        {
            var views = new GroupExtendedCollection();
            views.AddRange(m_Layer.GetXpoSession().Query<GroupEx>().Where(ComplianceDatabase.IsTreeRoot)
                .Select(g => new GroupExtended { GroupID = g.GroupID, GroupType = (EGroupType)g.GroupTypeID, Path = g.Path }));
            return views;
        }

        /// <summary>
        /// dbo.GetMostRecentCompletedBatchProcessExecutionByType
        /// </summary>
        public BatchProcessExecution GetMostRecentCompletedBatchProcessExecutionByType(int batchProcessTypeID)
        {
            return m_Layer.GetXpoSession().Query<BatchProcessExecution>()
                .Where(e => e.BatchProcessTypeID == batchProcessTypeID && e.EndDate != null)
                .OrderByDescending(e => e.EndDate)
                .FirstOrDefault();
        }

        /// <summary>
        /// dbo.GetOracleFeatureEvidences
        /// </summary>
        public IList<DatabaseObject> GetOracleFeatureEvidences(int instanceId, int optionSoftwareTitleId)
        {
            return ComplianceDatabase.GetOracleFeatureEvidences(m_Layer.GetXpoSession(), instanceId, optionSoftwareTitleId);
        }

        /// <summary>
        /// dbo.InstanceAttributeGetAllByInstanceID
        /// </summary>
        public IList<AttributeInfo> InstanceAttributeGetAllByInstanceID(int instanceID)
        {
            return ComplianceDatabase.InstanceAttributeGetAllByInstanceID(m_Layer.GetXpoSession(), instanceID);
        }

        /// <summary>
        /// dbo.GroupGetAllRolesInEnterpriseScopeFilterByGroupID
        /// </summary>
        public GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(int groupID)
        {
            return ComplianceDatabase.GroupGetAllRolesInEnterpriseScopeFilterByGroupID(m_Layer.GetXpoSession(), groupID);
        }

        /// <summary>
        /// dbo.AssignRegionToLocations
        /// </summary>
        public int AssignRegionToLocations(string groupIDs, int regionID)
        {
            return ComplianceDatabase.SetRegionOfLocations(m_Layer.GetXpoSession(), groupIDs, regionID);
        }

        /// <summary>
        /// dbo.RemoveRegionFromLocations
        /// </summary>
        public int RemoveRegionFromLocations(string groupIDs)
        {
            return ComplianceDatabase.SetRegionOfLocations(m_Layer.GetXpoSession(), groupIDs, null);
        }
    }
}
