using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Welrotec.Web.Logic.Services.EnterpriseGroups
{
    public interface IEnterpriseGroupsService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets a collection of locations that are returned when any of the
        /// given locations are searched for
        /// </summary>
        /// <param name="searchText">Given search text</param>
        /// <returns>Collection of related search results</returns>
        IEnumerable<GroupTreeModel> SearchForGroups(string searchText);

        /// <summary>
        /// Gets a collection of locations that are returned when any of the
        /// given locations are searched for
        /// </summary>
        /// <param name="searchText">Given search text</param>
        /// <param name="includeRoots">Include roots in the results</param>
        /// <param name="includeLocations">Include locations in the results</param>
        /// <param name="includeCorporateUnits">Include corporate units in the results</param>
        /// <param name="includeCostCenters">Include cost centres in the results</param>
        /// <param name="includeCategories">Include business categories in the results</param>
        /// <param name="includeRoles">Include role in the results</param>
        /// <returns>Collection of related search results</returns>
        IEnumerable<GroupTreeModel> SearchForGroups(string searchText, bool includeRoots = false, bool includeLocations = false, bool includeCorporateUnits = false, bool includeCostCenters = false, bool includeCategories = false, bool includeRoles = false);

        /// <summary>
        /// Returns a collection of locations that are related to the searched text given
        /// </summary>
        /// <param name="searchText">Given search text</param>
        /// <param name="includeLocations">indicate wether locations are to be included in results</param>
        /// <param name="includeCorporateUnits">indicate wether corporate units are to be included in results</param>
        /// <param name="includeCostCenters">indicate wether cost centers are to be included in results</param>
        /// <returns>Collection of related search results</returns>
        IEnumerable<LicensesEntitlementGroupModel> SearchForRelatedEntitlementGroups(string searchText, bool includeLocations = false, bool includeCorporateUnits = false, bool includeCostCenters = false);
        
        /// <summary>
        /// Gets all of the groups of a certain type
        /// </summary>
        /// <param name="addingToId">
        /// the campare id of the group being added to, in the format GroupType|GroupId
        ///  - if a new entry, therefore pass null
        /// </param>
        /// <returns>Collection group models</returns>
        IEnumerable<GroupTreeEditModel> GetAllGroups(int groupTypeId, string addingToId = null);

        /// <summary>
        /// Gets a given group
        /// </summary>
        /// <param name="groupId">Id</param>
        /// <returns>Group</returns>
        GroupTreeEditModel GetGroup(int groupId);

        /// <summary>
        /// Gets a given group
        /// </summary>
        /// <param name="groupExId">Ex Id</param>
        /// <returns>Group</returns>
        GroupTreeEditModel GetGroup(string groupExId);

        /// <summary>
        /// Gets the name associated with the given Group ExIDs
        /// </summary>
        /// <param name="groupExIds">Sef of ex ids</param>
        /// <returns>Group names</returns>
        IEnumerable<string> GetGroupNames(IEnumerable<string> groupExIds);

        /// <summary>
        /// Returns whether the group name is within the group type
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        bool IsGroupNameUnique(GroupTreeEditModel group);

        /// <summary>
        /// Adds a new group
        /// </summary>
        /// <param name="group">Group model</param>
        /// <returns></returns>
        void AddGroup(GroupTreeEditModel group);

        /// <summary>
        /// Saves a group
        /// </summary>
        /// <param name="group">Group model</param>
        void SaveGroup(GroupTreeEditModel group);

        /// <summary>
        /// Deletes a given collection of group IDs
        /// </summary>
        /// <param name="groupExIds">Group IDs</param>
        /// <param name="usedByRoles">Name of any roles that use the groups</param>
        void DeleteGroups(IEnumerable<string> groupExIds, out IEnumerable<string> usedByRoles);

        /// <summary>
        /// Assigns a region to the given collection of locations
        /// </summary>
        /// <param name="locationGroupExID">Collection of location ids</param>
        /// <param name="regionID">Region ID</param>
        /// <returns>true if the collection assignment fully successfull</returns>
        bool AssignRegionToLocations(List<string> locationGroupExID, int regionID);

        /// <summary>
        /// Clears the region on a given collection of locations
        /// </summary>
        /// <param name="locationGroupIDs">Collection of location ids</param>
        /// <returns>true if the removal is fully successfull</returns>
        bool RemoveRegionFromLocations(List<string> locationGroupIDs);

        /// <summary>
        /// Gets all the enterprise group models
        /// </summary>
        /// <typeparam name="TModel">Actual type of enterprisegroup model</typeparam>
        /// <returns>IEnumerable of TModel</returns>
        IEnumerable<TModel> GetAll<TModel>() where TModel : EnterpriseGroupModel;

        /// <summary>
        /// Gets the Group Explicit Path of the given group
        /// </summary>
        /// <param name="groupID">group ID</param>
        /// <returns>Group Explicit Path (I18N.Name:I18N.Name)</returns>
        string GetGroupExPathI18N(int groupID);

        /// <summary>
        /// Gets the  Explicit Tree Path of the given group
        /// </summary>
        /// <param name="groupID">group ID</param>
        /// <returns>Group Tree Explicit Path (I18N.Name/I18N.Name) </returns>
        string GetGroupExTreePathI18N(int groupID);

        /// <summary>
        /// Gets the column related data sql which  needs to be joined with filter query
        /// </summary>
        /// <param name="columnName">column name</param>
        /// <returns>sql</returns>
        string GetSearchTypeColumnOptionsSql(string columnName);

        /// <summary>
        /// Gets list of ModelName Key Pair requested by filter criteria
        /// </summary>
        /// <param name="beginIndex">begin index of page</param>
        /// <param name="endIndex">end index of page</param>
        /// <param name="filter">filter criteria</param>
        /// <param name="optionsSql">sql for page</param>
        /// <returns>list of ModelName key pair</returns>
        IList<KeyValuePair<object, string>> GetItemsRequestedByFilterCondition(int beginIndex, int endIndex, string filter, string optionsSql);

        /// <summary>
        /// Gets ModelName Key Pair requested by criteria
        /// </summary>
        /// <param name="value">search criteria i.e id</param>
        /// <param name="optionsSql">sql</param>
        /// <returns>list of ModelName key pair</returns>
        IList<KeyValuePair<object, string>> GetItemRequestedByValue(object value, string optionsSql);
    }
}
