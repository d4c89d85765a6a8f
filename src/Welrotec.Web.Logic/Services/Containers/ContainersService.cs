/*
 * Reports whether the containers feature is enabled and returns the container grid.
 * IsFeatureEnabled reads a boolean tenant setting through ComplianceTenantSettingHelper.
 * GetAllContainers returns a GridQueryable whose callback receives the grid wrapper. Before the
 * container query is used, the callback redirects the session to a table-valued database function
 * parameterised by tree mode and the expanded node ids.
 */
using Autofac;
using Welrotec.Web.Data.ViewModels.Containers;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Logic.Helpers;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Containers
{
    public class ContainersService : LogicServiceBase<IContainersService>, IContainersService
    {
        public ContainersService(IComplianceDatabaseLayer databaseLayer) : base(databaseLayer) { }

        public bool IsFeatureEnabled()
        {
            var complianceTenantSettingHelper = new ComplianceTenantSettingHelper(DatabaseLayer);
            var settingsValue = complianceTenantSettingHelper.GetSettingValueBool(223);

            return settingsValue;
        }

        public IEnumerable<ContainerListModel> GetAllContainers()
        {
            var queryable = new GridQueryable<ContainerListModel>(
                Session.Query<ContainerListModel>(),
                (wrapper, containers) =>
                {
                    // When no nodes are expanded an empty list is used, so ToXml gets an empty
                    // sequence instead of null.
                    var expandedIds = wrapper.ExpandedIds != null ? wrapper.ExpandedIds.Cast<string>() : new List<string>();
                    var xmlExpandedIds = Conversion.ToXml(expandedIds);

                    // The override is set inside the callback, once the grid wrapper is known. The
                    // containers query passed in is returned unchanged and reads from this
                    // function.
                    Session.OverrideTableName<ContainerListModel>("dbo.Grid_ContainerListModel({0}, {1})", wrapper.IsTree, new XpoXmlValue(xmlExpandedIds));
                    return containers;
                });
            return queryable;
        }
    }
}
