using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.PointsRuleSets;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>
    /// Service for points rules.
    /// </summary>
    public interface IPointsRulesService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets all the available points rule sets
        /// </summary>
        /// <returns>list of all the available points rule sets</returns>
        IEnumerable<PointsRuleSetListModel> GetPointsRuleSets();

        /// <summary>
        /// Gets an existing point rule set to edit
        /// </summary>
        /// <returns>The points rule set to edit</returns>
        PointsRuleSetEditModel GetPointsRuleSetForEdit(int pointsRuleSetId);

        /// <summary>
        /// Creates a points rule set in the databse from the given model.
        /// </summary>
        /// <param name="model">The point rule model to save.</param>
        int Create(PointsRuleSetEditModel model);

        /// <summary>
        /// Updates the databse with the given model.
        /// </summary>
        /// <param name="model">The point rule model to save.</param>
        void Update(PointsRuleSetEditModel model);

        /// <summary>
        /// Deletes the points rule sets.
        /// If the dependency exist this method will do nothing.
        /// </summary>
        /// <param name="pointsRuleSetIDs">The points rule set id(s).</param>
        void DeletePointsRuleSets(IEnumerable<int> pointsRuleSetIDs);

        /// <summary>
        /// Gets a list of licenses using the points rule set
        /// </summary>
        /// <param name="pointsRuleSetId">The points rule set id.</param>
        /// <returns>A list of licenses that use this points rule set</returns>
        IEnumerable<PointsRuleSetLicense> GetLicensesByPointsRuleSetID(int pointsRuleSetId);

        /// <summary>
        /// Gets the points rules associated with the point rule set id
        /// </summary>
        /// <param name="pointsIdRuleSetId">The points rule set id.</param>
        /// <param name="pointsRules">The points rules.</param>
        /// <returns>A model so far filled in with points rules to edit</returns>
        IEnumerable<PointsRuleModel> GetPointsRulesByPointsRuleSetID(int pointsIdRuleSetId, ListChanges<int, PointsRuleEditModel> pointsRules);

        /// <summary>
        /// Searches for points rules.
        /// </summary>
        /// <param name="searchText">Text to search on.</param>
        /// <param name="licenseTypeID">License type id filter.</param>
        /// <returns>Return searched list containing ID, Name of points rules</returns>
        IEnumerable<PointsRuleSetSearchModel> SearchPointsRules(string searchText, Int32 licenseTypeID);

        /// <summary>
        /// Gets the points rule for edit.
        /// </summary>
        /// <param name="pointsRuleSetID">The points rule set identifier.</param>
        /// <param name="pointsRuleID">The points rule identifier.</param>
        /// <param name="pointsRuleChanges">The points rules changes.</param>
        /// <returns>The points rule to edit.</returns>
        PointsRuleEditModel GetPointsRuleForEdit(Int32 pointsRuleSetID, Int32 pointsRuleID, ListChanges<Int32, PointsRuleEditModel> pointsRuleChanges);

        /// <summary>
        /// Determines whether the points rule set name supplied already exists as a rule or if it is unique.
        /// </summary>
        /// <param name="pointsRuleSetID">The points rule set identifier.</param>
        /// <param name="candidateName">Name of the candidate.</param>
        /// <returns>
        /// <c>true</c> if the name is already in use; otherwise, <c>false</c>.
        /// </returns>
        bool IsPointsRuleSetNameInUse(int pointsRuleSetID, String candidateName);

        /// <summary>
        /// Gets the unlicensed software license types.
        /// </summary>
        /// <returns>The unlicensed software license types.</returns>
        ISet<int> GetUnlicensedSoftwareLicenseTypes();

        /// <summary>
        /// Gets all the cloud service providers.
        /// </summary>
        /// <returns>The list of all the cloud service providers.</returns>
        CloudServiceProviderCollection GetAllCloudServiceProviders();

        /// <summary>
        /// Gets all the software license points rule cloud service providers.
        /// </summary>
        /// <param name="softwareLicensePointsRuleId">The software license points rule id.</param>
        /// <returns>The list of all the software cloud service provider.</returns>
        SoftwareLicensePointsRuleCloudServiceProviderCollection GetAllSoftwareLicensePointsRuleCloudServiceProvider(int softwareLicensePointsRuleId);
    }
}
