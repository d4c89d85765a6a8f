using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.Resources;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.PointsRuleSets;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;

namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>
    /// Points Rules service implementation.
    /// </summary>
    public class PointsRulesService
        : LogicServiceBase<IPointsRulesService>, IPointsRulesService
    {
        private static readonly ILogger log = LogManager.GetLogger<PointsRulesService>();
        private PointsRuleSetPersistenceStrategy m_RuleSetPersistence;

        /// <summary>
        /// Initializes a new instance of PointsRulesService.
        /// </summary>
        /// <param name="databaseLayer">
        /// An implementation of IComplianceDatabaseLayer.
        /// </param>
        /// <param name="ruleSetPersistence">
        /// An implementation of PointsRuleSetPersistenceStrategy.
        /// </param>
        public PointsRulesService(
            GalveTix.Compliance.Database.API.IComplianceDatabaseLayer databaseLayer,
            Welrotec.Web.Logic.Persistence.PointsRuleSetPersistenceStrategy ruleSetPersistence)
            : base(databaseLayer)
        {
            // Fail at construction rather than on the first call that needs the rule set
            // persistence.
            Ensure.ArgumentNotNull("ruleSetPersistence", ruleSetPersistence);
            m_RuleSetPersistence = ruleSetPersistence;
        }

        #region IPointsRuleSets Members

        /// <summary>
        /// Returns the Software Licensing Calculator available points rules sets
        /// the user has access to.
        /// </summary>
        /// <returns>
        /// The Software Licensing Calculator available points rules sets.
        /// </returns>
        public IEnumerable<PointsRuleSetListModel> GetPointsRuleSets()
        {
            ISet<int> unlicensedLicenseType = GetUnlicensedSoftwareLicenseTypes();

            // The unlicensed set is captured by the query and checked only when it is enumerated.
            // An empty set means every rule set is returned.
            return Session.Query<PointsRuleSetListModel>().Where(m => !unlicensedLicenseType.Contains(m.LicenseType));
        }

        /// <summary>
        /// Deletes the points rules sets specified by their IDs
        /// </summary>
        /// <param name="pointsRuleSetIDs">
        /// The identifiers of the points rules sets to delete.
        /// </param>
        public void DeletePointsRuleSets(IEnumerable<int> pointsRuleSetIDs)
        {
            m_RuleSetPersistence.DeleteMany(pointsRuleSetIDs);
        }

        /// <summary>
        /// Gets the data transfer object of a points rules sets.
        /// </summary>
        /// <param name="pointsRuleSetID">
        /// The points rules set identifier.
        /// </param>
        /// <returns>
        /// A PointsRuleSetEditModel.
        /// </returns>
        public PointsRuleSetEditModel GetPointsRuleSetForEdit(int pointsRuleSetID)
        {
            PointsRuleSetEditModel model = m_RuleSetPersistence.Load(pointsRuleSetID);

            if (model != null)
            {
                ISet<int> unlicensedLicenseType = GetUnlicensedSoftwareLicenseTypes();

                // The set's type ID is checked against the unlicensed license type IDs. A set the
                // user may not see gives null, the same as a missing ID, so callers cannot tell
                // the two apart.
                if (unlicensedLicenseType.Contains(model.PointsRuleSetTypeID))
                {
                    log.Error(
                        @"Points rule set Id ""{0}"" license type is not licensed for current user",
                        pointsRuleSetID);
                    return null;
                }
            }

            return model;
        }

        /// <summary>
        /// Create a new points rules set.
        /// </summary>
        /// <param name="model">
        /// A PointsRuleSetEditModel.
        /// </param>
        /// <returns>
        /// The primary key of the new points rules set.
        /// </returns>
        public int Create(PointsRuleSetEditModel model)
        {
            m_RuleSetPersistence.Create(model);
            // Relies on the persistence Create writing the new key back onto the model. Reading
            // the ID before Create would give the caller's value.
            return model.PointsRuleSetID;
        }

        /// <summary>
        /// Updates an existing points rules set.
        /// </summary>
        /// <param name="model">
        /// A PointsRuleSetEditModel.
        /// </param>
        public void Update(PointsRuleSetEditModel model)
        {
            m_RuleSetPersistence.Save(model);
        }

        /// <summary>
        /// Gets whether the set's name is in use.
        /// </summary>
        /// <param name="candidateName">
        /// The candidate name.
        /// </param>
        /// <returns>
        /// True if name is already in use, else false.
        /// </returns>
        public bool IsPointsRuleSetNameInUse(int pointsRuleSetID, string candidateName)
        {
            // The set's own ID is excluded, so saving a set under its current name is not reported
            // as a conflict.
            return Session.Query<PointsRuleSetEditModel>()
                .Where(prs =>
                    prs.PointsRuleSetID != pointsRuleSetID &&
                    prs.Name == candidateName)
                .Select(prs => prs.PointsRuleSetID)
                .Any();
        }

        /// <summary>
        /// Gets an enumerable of PointsRuleSetLicense filtered by points rules set ID.
        /// </summary>
        /// <param name="pointsRuleSetId">
        /// The points rules set ID to filter by.
        /// </param>
        /// <returns>
        /// An enumerable of PointsRuleSetLicense.
        /// </returns>
        public IEnumerable<PointsRuleSetLicense> GetLicensesByPointsRuleSetID(int pointsRuleSetId)
        {
            // This must be set before the Query call below. The query is meant to read from the
            // table-valued function for this set ID instead of a plain table.
            this.Session.OverrideTableName<Data.ViewModels.PointsRuleSets.PointsRuleSetLicense>(
                "dbo.Grid_GetLicensesByPointsRuleSetID({0})",
                pointsRuleSetId);

            return this.Session.Query<PointsRuleSetLicense>();
        }

        /// <summary>
        /// Gets an enumerable of PointsRuleModel by the specified set ID.
        /// </summary>
        /// <param name="pointsRuleSetID">
        /// The points rules set ID.
        /// </param>
        /// <param name="pointsRuleChanges">
        /// The in-memory changes to rules (new, edited or to-be-deleted).
        /// </param>
        /// <returns>
        /// Enumerable PointsRuleModel.
        /// </returns>
        public IEnumerable<PointsRuleModel> GetPointsRulesByPointsRuleSetID(
            int pointsRuleSetID,
            ListChanges<int, PointsRuleEditModel> pointsRuleChanges)
        {
            // Note: Server-side grid paging/sorting requires that we send the
            // in-memory rows to the grid's underlying SQL function as a parameter.
            // This allows the function to return the correct resultset as the result
            // grid's enumerable.
            XpoSessionExtensions.SetChangesTableFunction<PointsRuleModel, PointsRuleEditModel>(
                this.Session,
                "dbo.Grid_PointsRuleSetPointsRules({0}, @Changes)",
                pointsRuleChanges,
                pointsRuleSetID);

            // This only works after SetChangesTableFunction above. The result then includes
            // unsaved new, edited and deleted rules from pointsRuleChanges.
            return this.Session.Query<PointsRuleModel>();
        }

        /// <summary>
        /// Gets a single PointsRuleEditModel specified by the points rules set ID and
        /// points rule ID.
        /// </summary>
        /// <param name="pointsRuleSetID">
        /// The points rules set ID.
        /// </param>
        /// <param name="pointsRuleID">
        /// The points rule ID.
        /// </param>
        /// <param name="pointsRuleChanges">
        /// The in-memory changes to rules (new, edited or to-be-deleted).
        /// </param>
        /// <returns>
        /// A PointsRuleEditModel.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when no result is found for the ID parameters.
        /// </exception>
        public PointsRuleEditModel GetPointsRuleForEdit(
            int pointsRuleSetID,
            int pointsRuleID,
            ListChanges<int, PointsRuleEditModel> pointsRuleChanges)
        {
            // The Where is still part of the query. MapToEditModel is a method group, which cannot
            // become an expression tree, so the mapping runs in memory. First throws
            // InvalidOperationException when no row matches, including rules only present in the
            // changes.
            var model =
                GetPointsRulesByPointsRuleSetID(pointsRuleSetID, pointsRuleChanges)
                .Where(r => r.PointsRuleID == pointsRuleID)
                .Select(MapToEditModel)
                .First();

            // Changes the model in place; the returned reference is the same object and is not
            // used.
            MapSelectedCloudServiceProviders(model);

            return model;
        }

        /// <summary>
        /// CloudServiceProviders is a comma-separated ID list, e.g. "3,7" becomes [3, 7]. Null
        /// gives an empty list. An empty string or a gap such as "3,,7" makes int.Parse throw
        /// FormatException. IsShared is copied both onto the model and onto HostedLocationOptions.
        /// </summary>
        private PointsRuleEditModel MapToEditModel(PointsRuleModel ruleModel)
        {
            var editModel = new PointsRuleEditModel()
                                {
                                    PointsRuleID = ruleModel.PointsRuleID,
                                    PointsRuleSetID = ruleModel.PointsRuleSetID,
                                    PointsRuleName = ruleModel.PointsRuleName,
                                    IsCustom = ruleModel.IsCustom,
                                    IsShared = ruleModel.IsShared,
                                    Points = ruleModel.Points,
                                    ProcessorType = ruleModel.ProcessorType,
                                    ComputerModelNumber = ruleModel.ComputerModelNumber,
                                    MinSockets = ruleModel.MinSockets,
                                    MaxSockets = ruleModel.MaxSockets,
                                    MinCoresPerSocket = ruleModel.MinCoresPerSocket,
                                    MaxCoresPerSocket = ruleModel.MaxCoresPerSocket,
                                    MinCores = ruleModel.MinCores,
                                    MaxCores = ruleModel.MaxCores,
                                    MinProcessors = ruleModel.MinProcessors,
                                    MaxProcessors = ruleModel.MaxProcessors,
                                    MinClockSpeed = ruleModel.MinClockSpeed,
                                    MaxClockSpeed = ruleModel.MaxClockSpeed,
                                    EarliestPurchaseDate = ruleModel.EarliestPurchaseDate,
                                    LatestPurchaseDate = ruleModel.LatestPurchaseDate,
                                    MinResource =ruleModel.MinResource,
                                    MaxResource = ruleModel.MaxResource,
                                    MinUsers = ruleModel.MinUsers,
                                    MaxUsers = ruleModel.MaxUsers,
                                    ListOfSelectedCloudProviderIds =
                                            ruleModel.CloudServiceProviders == null
                                                    ? new List<int>()
                                                    : ruleModel.CloudServiceProviders.Split(',').Select(int.Parse).ToList(),
                                    HostedLocationOptions = new HostedLocationOptionsModel
                                                                {
                                                                    AnyCloudServiceProviders = ruleModel.CoverAllCloudProviders,
                                                                    OnPremises = ruleModel.CoverOnPremise,
                                                                    IsShared = ruleModel.IsShared
                                                                }
                                };


            return editModel;
        }

        public IEnumerable<PointsRuleSetSearchModel> SearchPointsRules(string searchText, int licenseTypeID)
        {
            // An SAMInvoice search uses the SAMPoint rule sets; every other license type is
            // searched as given.
            int searchedLicenseTypeID = licenseTypeID == GalveTix.Compliance.Database.API.LicenseType.SAMInvoice ? GalveTix.Compliance.Database.API.LicenseType.SAMPoint : licenseTypeID;

            // The license type filter is applied before the text search wraps the query, so
            // matches never come from other license types.
            var points =
                new SearchQueryable<PointsRuleSetSearchModel>(
                    Session.Query<PointsRuleSetSearchModel>().Where(prs => prs.LicenseType == searchedLicenseTypeID),
                    searchText);

            return points;
        }
        /// <summary>
        /// Gets the ID collection of all unlicensed license types
        /// </summary>
        /// <returns>The collection of unlicensed license type IDs</returns>
        public ISet<int> GetUnlicensedSoftwareLicenseTypes()
        {
            // A new persistence object is built on each call. GetPointsRuleSets and
            // GetPointsRuleSetForEdit each call this once per request.
            var ltp = new LicenseTypePersistence(DatabaseLayer);

            return ltp.GetUnlicensedSoftwareLicenseTypes();
        }

        /// <summary>
        /// Returns all CloudServiceProviders ordered by name.
        /// </summary>
        public CloudServiceProviderCollection GetAllCloudServiceProviders()
        {
            return this.DatabaseLayer.CloudServiceProvider.GetAllOrderedByName();
        }

        public SoftwareLicensePointsRuleCloudServiceProviderCollection GetAllSoftwareLicensePointsRuleCloudServiceProvider(int softwareLicensePointsRuleId)
        {
            SoftwareLicensePointsRuleCloudServiceProviderCollection spRuleCsProviderCollection = DatabaseLayer.SoftwareLicensePointsRuleCloudServiceProvider.GetAllBySoftwareLicensePointsRuleID(softwareLicensePointsRuleId);
            // The collection is sorted in place before it is returned.
            spRuleCsProviderCollection.Sort();
            return spRuleCsProviderCollection;
        }


        private PointsRuleEditModel MapSelectedCloudServiceProviders(PointsRuleEditModel pointsRuleEditModel)
        {
            CloudServiceProviderCollection allCloudProviders = GetAllCloudServiceProviders();

            foreach(var cloudServiceProvider in allCloudProviders)
            {
                // A provider is marked as selected only if its ID is in the rule's list. IDs with
                // no matching provider are ignored. SelectedCloudServiceProviders is only ever set
                // to true here, never reset.
                if(pointsRuleEditModel.ListOfSelectedCloudProviderIds.Where(x => x == cloudServiceProvider.CloudServiceProviderID).Count() > 0)
                {
                    pointsRuleEditModel.HostedLocationOptions.SelectedCloudServiceProviders = true;
                    cloudServiceProvider.Selected = true;
                }
            }

            // The full provider list is attached, selected or not, so the edit view can show every
            // provider with its Selected flag.
            pointsRuleEditModel.HostedLocationOptions.CloudHostingProviders = allCloudProviders;
            // This sorts the same collection that was just assigned, so the order applies to the
            // model's list.
            pointsRuleEditModel.HostedLocationOptions.CloudHostingProviders.Sort();

            return pointsRuleEditModel;
        }

        #endregion
    }
}
