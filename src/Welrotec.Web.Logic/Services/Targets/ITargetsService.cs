/*
 * Declares target management: listing, edit models for new, existing or copied targets, saving and
 * deleting, and a name check. It also offers device search, site and subnet lookups from string
 * arrays, and a rule-membership check.
 */
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Targets
{
    public interface ITargetsService : ILogicService
    {
        IEnumerable<TargetsListModel> GetTargetsList();

        void SaveTarget(TargetsEditModel target);

        void DeleteTarget(int? id);

        TargetsEditModel GetEmptyTargetForEdit();

        /// <summary>
        /// templateId here and DeleteTarget's id are nullable ints, unlike the plain int IDs taken
        /// by IsTargetNameExists and IsPartOfARule.
        /// </summary>
        TargetsEditModel GetTargetForEdit(int? templateId, bool isCopy);

        bool IsTargetNameExists(string targetName, int targetID);

        IEnumerable<TargetsSearchModel> SearchForDevice(string searchText);

        IEnumerable<SiteModel> GetSites(string[] SiteList);

        IEnumerable<SubnetModel> GetSubnets(string[] SubSiteList);

        bool IsPartOfARule(int id);
    }
}
