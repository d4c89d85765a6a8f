using System.Collections.Generic;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The stored procedures of the compliance database.
    /// </summary>
    public interface IComplianceProcedures
    {
        /// <summary>
        /// Removes the shutdown messages whose expiry date has passed and returns the others.
        /// </summary>
        IList<SystemShutdownI18N> SystemShutdownI18NRemoveExpiredAndGetAll();

        /// <summary>
        /// The feature usage evidence of an Oracle option on an Oracle instance, one row per evidence.
        /// </summary>
        IList<DatabaseObject> GetOracleFeatureEvidences(int instanceId, int optionSoftwareTitleId);

        /// <summary>
        /// The current rate of the operator's default currency, else of the tenant's; of the given currency where one is given.
        /// </summary>
        CurrencyRateInfo CurrencyRateInfoGetUserDefault(int? currencyID);

        /// <summary>
        /// The log file that a task, or one step of a task, wrote.
        /// </summary>
        byte[] GetLogFileByTaskExecutionStep(bool isTask, int taskStepID);

        /// <summary>
        /// The roles whose enterprise scope holds the group.
        /// </summary>
        GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(int groupID);

        /// <summary>
        /// Sets the region of the locations whose GroupExIDs the comma-separated list holds; returns how many it set.
        /// </summary>
        int AssignRegionToLocations(string groupIDs, int regionID);

        /// <summary>
        /// Clears the region of the locations whose GroupExIDs the comma-separated list holds; returns how many it cleared.
        /// </summary>
        int RemoveRegionFromLocations(string groupIDs);

        /// Enables or disables the operators.
        /// </summary>
        void ComplianceOperatorUpdateEnabledStateByOperatorIDs(int[] complianceOperatorIDs, bool isEnabled);

        /// <summary>
        /// The number of operators in the group whose login or name holds the filter text.
        /// </summary>
        int GroupMemberExtendedGetAllOperatorsByGroupIDCount(int groupID, string filter, bool includeDisabled, bool globalOperatorsOnly);

        /// <summary>
        /// The groups with the given IDs, and the roots of every group tree.
        /// </summary>
        GroupExCollection GroupExGetManyByIDWithRoots(string[] groupIDs);

        /// <summary>
        /// The business views that the operator may use: the roots of the group trees.
        /// </summary>
        GroupExtendedCollection GroupExtendedGetAccessibleBusinessView(bool restrictToOperatorScope);

        /// <summary>
        /// The most recent completed execution of a type of batch process, or null where none has completed.
        /// </summary>
        BatchProcessExecution GetMostRecentCompletedBatchProcessExecutionByType(int batchProcessTypeID);
    }
}
