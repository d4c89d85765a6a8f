/*
 * Integration tests cover enterprise groups under the Locations root. Groups are saved, renamed,
 * searched, given a region, stripped of it and deleted through the persistence strategy and the
 * group service. The drop-down test checks filtered lookups by location path and the list of
 * region names. The last test adds and renames groups while the culture is switched to de-DE,
 * restores it, and checks both path formats, name uniqueness among siblings, and that deleting a
 * parent by tree key takes its child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class EnterpriseGroupTests
    {
        /// <summary>
        /// ID of the root the test groups are created under, which is why every expected path
        /// begins with Locations.
        /// </summary>
        private const int c_LocationsRootID = 1;

        [Fact]
        public void GroupsAreAddedSavedSearchedGivenRegionsAndDeletedThroughTheStrategy()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var groups = WebHost.Resolve<ILogic>().EnterpriseGroups;
                var strategy = WebHost.Resolve<EnterpriseGroupPersistenceStrategy<EnterpriseGroupModel>>();
                strategy.Save(new EnterpriseGroupModel { ParentGroupID = c_LocationsRootID, Name = "Strategy North", Description = "Northern offices" });
                strategy.Save(new EnterpriseGroupModel { ParentGroupID = c_LocationsRootID, Name = "Strategy South" });
                // The models passed to Save were not kept, so the saved groups are found again by
                // name.
                EnterpriseGroupModel north = groups.GetAll<EnterpriseGroupModel>().Single(g => g.Name == "Strategy North");
                EnterpriseGroupModel south = groups.GetAll<EnterpriseGroupModel>().Single(g => g.Name == "Strategy South");

                EnterpriseGroupModel loaded = strategy.Load(north.GroupID);
                loaded.Name = "Strategy Northern";
                loaded.Description = "Offices in the north";
                strategy.Save(loaded);

                Assert.Equal("Offices in the north", strategy.Load(north.GroupID).Description);
                // The extended path joins names from the root with colons, so Locations and the
                // renamed group give Locations:Strategy Northern, showing the rename reached the
                // path.
                Assert.Equal("Locations:Strategy Northern", groups.GetGroupExPathI18N(north.GroupID));
                // The names are sorted before comparing, so the search's own order does not
                // matter.
                Assert.Equal(new[] { "Strategy Northern", "Strategy South" }, groups.SearchForGroups("Strategy", includeLocations: true).Select(g => g.TreeName).OrderBy(n => n));
                // The tree model supplies TreeKey, the key form the region methods take, in place
                // of the numeric GroupID.
                GroupTreeEditModel tree = groups.GetAllGroups(1).Single(g => g.GroupID == south.GroupID);
                // Region 2 is assigned through the service and read back from the GroupEx row of
                // the database layer, then removed again.
                Assert.True(groups.AssignRegionToLocations(new List<string> { tree.TreeKey }, 2));
                Assert.Equal(2, WebHost.Resolve<GalveTix.Compliance.Database.API.IComplianceDatabaseLayer>().GroupEx.GetByGroupID(south.GroupID).RegionID);
                Assert.True(groups.RemoveRegionFromLocations(new List<string> { tree.TreeKey }));

                // Deleted by numeric ID through the strategy, unlike DeleteGroups in the last
                // test, which takes tree keys.
                strategy.Delete(south.GroupID);

                Assert.DoesNotContain(groups.GetAll<EnterpriseGroupModel>(), g => g.GroupID == south.GroupID);
            }
        }

        [Fact]
        public void TheGroupAndRegionDropDownsOfferTheGroupsByPathAndTheRegionsByName()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var groups = WebHost.Resolve<ILogic>().EnterpriseGroups;
                groups.AddGroup(new GroupTreeEditModel { ParentGroupID = c_LocationsRootID, TreeName = "Options York" });
                groups.AddGroup(new GroupTreeEditModel { ParentGroupID = c_LocationsRootID, TreeName = "Options Leeds" });
                ICallbackControlDevExpressListBinder locations = WebHost.Resolve<EnterpriseGroupsCallbackLookupStrategy>().GetDataBinder("Location");
                var regions = (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(
                    typeof(ILogicService).Assembly.GetType("Welrotec.Web.Logic.Services.EnterpriseGroups.RegionRangeLookupStrategy", true));

                // The filter ignores case, since options matches both Options groups, and the
                // results come in path order, Leeds before York.
                Assert.Equal(new[] { "Locations:Options Leeds", "Locations:Options York" }, locations.ItemsRequestedByFilterCondition(1, 100, "options").Select(i => i.Value));
                // Asking with 2 and 2 instead of 1 and 100 yields only York, the second match in
                // path order.
                Assert.Equal(new[] { "Locations:Options York" }, locations.ItemsRequestedByFilterCondition(2, 2, "Options").Select(i => i.Value));
                // Looking up by the path value gives back the group's tree key.
                Assert.Equal(groups.GetAllGroups(1).Single(g => g.TreeName == "Options York").TreeKey, locations.ItemRequestedByValue("Locations:Options York").Single().Key);
                // The region list starts with an empty entry, followed by the region names in this
                // order.
                Assert.Equal(new[] { string.Empty, "Americas", "Europe, Middle East and Africa", "Asia Pacific" }, regions.Lookup().Select(r => r.Value));
            }
        }

        [Fact]
        public void AGroupsPathFollowsItsParentsAndDeletingItTakesItsChildren()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var groups = WebHost.Resolve<ILogic>().EnterpriseGroups;
                var settings = WebHost.Resolve<ILogic>().SystemSettings;
                // The current UI culture is kept so it can be restored after the groups are
                // written under de-DE.
                string language = settings.GetUICulture();
                settings.SaveCultureType(1, "de-DE");
                var parent = new GroupTreeEditModel { ParentGroupID = c_LocationsRootID, TreeName = "Path Parent" };
                groups.AddGroup(parent);
                // AddGroup fills parent.GroupID, which the child then takes as its ParentGroupID.
                var child = new GroupTreeEditModel { ParentGroupID = parent.GroupID, TreeName = "Path Child" };
                groups.AddGroup(child);
                GroupTreeEditModel renamed = groups.GetGroup(parent.GroupID);
                renamed.TreeName = "Path Elder";
                groups.SaveGroup(renamed);
                settings.SaveCultureType(1, language);

                // The tree path uses slashes and the extended path colons, and both show the
                // parent's new name, so renaming a parent reaches the child's paths.
                Assert.Equal("Locations/Path Elder/Path Child", groups.GetGroupExTreePathI18N(child.GroupID));
                Assert.Equal("Locations:Path Elder:Path Child", groups.GetGroupExPathI18N(child.GroupID));
                // A new model with the renamed group's parent key and name is not unique, while
                // the stored group itself passes, so the check leaves out the group being edited.
                Assert.False(groups.IsGroupNameUnique(new GroupTreeEditModel { TreeParentKey = renamed.TreeParentKey, TreeName = "Path Elder" }));
                Assert.True(groups.IsGroupNameUnique(groups.GetGroup(parent.GroupID)));

                IEnumerable<string> usedByRoles;
                // DeleteGroups takes tree keys and reports in usedByRoles the groups still used by
                // roles; none are here, and the child goes with its parent.
                groups.DeleteGroups(new[] { parent.TreeKey }, out usedByRoles);

                Assert.Empty(usedByRoles);
                Assert.Null(groups.GetGroup(child.GroupID));
            }
        }
    }
}
