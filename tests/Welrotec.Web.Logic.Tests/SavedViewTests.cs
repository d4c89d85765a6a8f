/*
 * Tests of the models service. The first test saves, reads and edits saved views across operators.
 * The second takes, updates, re-reads with changes and deletes a query snapshot of vendors. Each
 * step runs inside WebHost.BeginRequest for a named operator holding the listed rights. The
 * saved-view steps also push a ControllerData item, so the logic sees "Vendors/Index" as its
 * settings context. The two view ids from the first request are read by a second operator and then
 * by the owner, so the three requests must run in this order.
 */
using System;
using System.Linq;
using System.Web;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Models;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class SavedViewTests
    {
        [Fact]
        public void SavedViewsAreSavedWithTheGridLayoutAndReadBackByThoseWhoMaySeeThem()
        {
            // Declared outside the requests so later requests, acting as other operators, can
            // reach the same rows by the ids the first request assigned.
            int publicView, privateView;
            // The ControllerData push is undone when its using block ends, so the settings context
            // it supplies applies only inside this request.
            using (WebHost.BeginRequest("admin", "CMViews_modify"))
            using (new HttpContextWrapper(HttpContext.Current).BeginPushRequestItem(items => items.ControllerData, new ControllerData("Vendors/Index")))
            {
                // The grid layout is stored before saving, because the public view's filter
                // parameters are expected to carry this context's current layout.
                WebHost.Resolve<ILogic>().SystemSettings.SetOperatorSetting(keys => keys.GridLayout, "VendorName,Website", "Vendors/Index");
                IModelsService models = WebHost.Resolve<ILogic>().Models;
                // SaveView returns the info with ViewId filled in, and .Value throws if it comes
                // back null.
                publicView = models.SaveView(new SavedViewInfo { Title = "Vendors A-M", ViewUrl = "/Vendors?from=A&_viewId=3", Access = SavedViewAccess.Public, SettingsContext = "Vendors/Index" }).ViewId.Value;
                privateView = models.SaveView(new SavedViewInfo { Title = "My vendors", ViewUrl = "/Vendors", Access = SavedViewAccess.Private, SettingsContext = "Vendors/Index" }).ViewId.Value;

                SavedViewInfo read = models.GetSavedViewInfo(publicView);

                // The stored url is expected without the _viewId=3 parameter, while from=A stays.
                Assert.Equal(new[] { "Vendors A-M", "/Vendors?from=A", "Vendors/Index" }, new[] { read.Title, read.ViewUrl, read.SettingsContext });
                Assert.Equal(SavedViewAccess.Public, read.Access);
                // The JSON holds the grid layout set above, plus ShowNotificationsOnly as false
                // because this test never sets it.
                Assert.Equal("{\"GridLayout\":\"VendorName,Website\",\"ShowNotificationsOnly\":false}", read.FilterParamsJson);
                Assert.Equal(SavedViewAccess.Private, models.GetSavedViewInfo(privateView).Access);
                // The view's FolderId is loaded from the request's session as a search folder, and
                // that folder is expected to carry system id -1017.
                Assert.Equal(-1017, WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession().GetObjectByKey<ComplianceSearchFolder>(read.FolderId.Value).ComplianceSearchFolderSystemID);
            }
            // A second operator with the same right now reads the public view and renames it.
            using (WebHost.BeginRequest("savedviews.other", "CMViews_modify"))
            using (new HttpContextWrapper(HttpContext.Current).BeginPushRequestItem(items => items.ControllerData, new ControllerData("Vendors/Index")))
            {
                IModelsService models = WebHost.Resolve<ILogic>().Models;

                SavedViewInfo edited = models.GetSavedViewInfo(publicView);
                Assert.Equal("Vendors A-M", edited.Title);
                // The saved searches that others may see leave out another operator's private ones.
                Assert.Throws<InvalidOperationException>(() => models.GetSavedViewInfo(privateView));
                edited.Title = "Vendors A-Z";
                // This save runs as the second operator. The new title is what the owner's request
                // reads back.
                models.SaveView(edited);
            }
            using (WebHost.BeginRequest("admin"))
            using (new HttpContextWrapper(HttpContext.Current).BeginPushRequestItem(items => items.ControllerData, new ControllerData("Vendors/Index")))
            {
                // Another operator's edit leaves the view its owner's, who may still make it private.
                IModelsService models = WebHost.Resolve<ILogic>().Models;
                SavedViewInfo own = models.GetSavedViewInfo(publicView);
                own.Access = SavedViewAccess.Private;
                models.SaveView(own);
                // The view is read again after the save, so the check runs against what was stored
                // and not against the edited object.
                SavedViewInfo saved = models.GetSavedViewInfo(publicView);
                // Both the other operator's title and the owner's change of access are expected to
                // survive.
                Assert.Equal(new object[] { "Vendors A-Z", SavedViewAccess.Private }, new object[] { saved.Title, saved.Access });
            }
        }

        [Fact]
        public void AModelQuerySnapshotIsTakenListedUpdatedWithTheChangesAndDeleted()
        {
            // The vendor create and modify rights are granted for the SaveVendor and RenameVendor
            // helper calls below.
            using (WebHost.BeginRequest("admin", "CMVendors_create", "CMVendors_modify"))
            {
                int first = VendorTestData.SaveVendor("Model Snapshot Vendor A");
                int second = VendorTestData.SaveVendor("Model Snapshot Vendor B");
                IModelsService models = WebHost.Resolve<ILogic>().Models;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The query is only a definition that each snapshot call runs. The name prefix
                // keeps other vendors out of it.
                var query = session.Query<Vendor>().Where(v => v.VendorName.StartsWith("Model Snapshot Vendor"));

                // The snapshot is kept under the key Tests/ModelSnapshot, which every later call
                // passes. Names are sorted, so only their set is compared.
                var taken = models.GetQuerySnapshot(query, "Tests/ModelSnapshot").Select(v => v.VendorName).OrderBy(n => n).ToList();
                VendorTestData.RenameVendor(first, "Model Snapshot Vendor C");
                // Only the first vendor's id is passed to UpdateQuerySnapshot, and the result is
                // expected to show its rename to C while B is unchanged.
                var updated = models.UpdateQuerySnapshot(new[] { first }, query, "Tests/ModelSnapshot").Select(v => v.VendorName).OrderBy(n => n).ToList();
                // Called before the second rename, with its result unused. Both calls pass null as
                // the second argument.
                models.GetQuerySnapshotWithChanges(query, null, "Tests/ModelSnapshot");
                VendorTestData.RenameVendor(second, "Model Snapshot Vendor D");
                // The second vendor's rename to D is expected here without its id being passed,
                // unlike the update call above.
                var changed = models.GetQuerySnapshotWithChanges(query, null, "Tests/ModelSnapshot").Select(v => v.VendorName).OrderBy(n => n).ToList();

                Assert.True(models.IsSnapshotEnabled("Tests/ModelSnapshot"));
                Assert.Equal(new[] { "Model Snapshot Vendor A", "Model Snapshot Vendor B" }, taken);
                Assert.Equal(new[] { "Model Snapshot Vendor B", "Model Snapshot Vendor C" }, updated);
                Assert.Equal(new[] { "Model Snapshot Vendor C", "Model Snapshot Vendor D" }, changed);
                // The ids go in as second then first, yet the names are expected as C then D, so
                // the result does not follow the order of the ids passed.
                Assert.Equal(new[] { "Model Snapshot Vendor C", "Model Snapshot Vendor D" }, models.GetModelNames<Vendor>(new[] { second, first }));

                models.DeleteSnapshot("Tests/ModelSnapshot");

                // The snapshot manager factory is resolved and called with the query, true and
                // 3600. A null snapshot info for the key shows that DeleteSnapshot left nothing
                // stored.
                Assert.Null(WebHost.Resolve<Welrotec.Web.Logic.Persistence.QuerySnapshotManager<Vendor>.Factory>()(query, true, 3600).GetSnapshotInfo("Tests/ModelSnapshot"));
            }
        }

        /// <summary>
        /// What the controller of the list tells the logic: the context of its settings.
        /// </summary>
        private sealed class ControllerData : IControllerData
        {
            public ControllerData(string settingsContext)
            {
                SettingsContext = settingsContext;
            }

            public string SettingsContext { get; private set; }

            /// <summary>
            /// Always null, because these tests hand the logic no MVC controller context.
            /// </summary>
            public System.Web.Mvc.ControllerContext ControllerContext
            {
                get { return null; }
            }
        }
    }
}
