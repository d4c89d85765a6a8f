/*
 * Declares the Oracle instance contract. It covers the history, attributes, options and users of
 * one instance, looked up by instance id, and saving instances, EBS applications and EBS server
 * instances. It also supplies reference lists of database versions and editions.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels.OracleInstance;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Core;
using System.Threading.Tasks;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
    public interface IOracleInstanceService : ILogicService
    {
        IEnumerable<OracleInstanceHistoryListModel> GetOracleInstanceHistory(int oracleInstanceId);

        IEnumerable<OracleInstanceAttributesListModel> GetOracleInstanceAttributes(int oracleInstanceId);

        OracleInstanceEditModel GetOracleInstance(int oralceInstanceId);

        /// <summary>
        /// Takes the instance id together with a ListChanges keyed by int that holds option edit
        /// models. GetOracleInstanceUsers and GetOracleServerInstanceApplications use the same
        /// pairing.
        /// </summary>
        IEnumerable<OracleInstanceOptionsListModel> GetOracleInstanceOptions(int oracleInstanceId, ListChanges<int, OracleInstanceOptionsEditModel> changes);

        /// <summary>
        /// Returns a Task, while GetFeatureUsageOnPrem takes the same three arguments and returns
        /// its result synchronously.
        /// </summary>
        Task<OracleInstanceOptionFeatureUsageModel> GetFeatureUsage(int instanceID, int optionSoftwareTitleID, bool usedInInventory);

        OracleInstanceOptionFeatureUsageModel GetFeatureUsageOnPrem(int instanceID, int optionSoftwareTitleID, bool usedInInventory);

        IEnumerable<OracleInstanceUserListModel> GetOracleInstanceUsers(int oracleInstanceId, ListChanges<int, OracleUsersEditModel> changes);

        IEnumerable<OracleInstanceUserSearchListModel> GetOracleUsers();

        /// <summary>
        /// Receives both the instance id and the user name.
        /// </summary>
        bool IsOracleUserExists(int oracleInstanceId, string userName);

        void SaveOracleInstance(OracleInstanceEditModel model);

        OracleEBSApplicationEditModel GetOracleEBSApplicationModelForEdit(int id);

        OracleEBSServerInstanceEditModel GetOracleEBSServerInstanceEditModelForEdit(int id);

        /// <summary>
        /// Here the ListChanges value type is the list model itself rather than an edit model.
        /// </summary>
        IEnumerable<OracleEBSServerApplicationsListModel> GetOracleServerInstanceApplications(int oracleServerInstanceId, ListChanges<int, OracleEBSServerApplicationsListModel> changes);

        void SaveOracleEBSApplication(OracleEBSApplicationEditModel model);

        void SaveOracleEBSServerInstance(OracleEBSServerInstanceEditModel model);

        IEnumerable<OracleDbVersion> GetOracleDbVersions();

        IEnumerable<OracleDBEdition> GetOracleDBEditions();
    }
}
