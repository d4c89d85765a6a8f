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
    public class ComplianceProcedures : IComplianceProcedures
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
            throw new NotSupportedException("dbo.GetLogFileByTaskExecutionStep");
        }

        /// <summary>
        /// dbo.GetOracleFeatureEvidences
        /// </summary>
        public IList<DatabaseObject> GetOracleFeatureEvidences(int instanceId, int optionSoftwareTitleId)
        {
            throw new NotSupportedException("dbo.GetOracleFeatureEvidences");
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
