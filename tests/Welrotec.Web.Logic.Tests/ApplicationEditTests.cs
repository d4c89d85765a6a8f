using System.Linq;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Applications;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ApplicationEditTests
    {
        private static readonly string[] s_Rights = { "CMApplications_create", "CMApplications_modify", "CMApplications_delete" };

        [Fact]
        public void TheEmptyApplicationIsNewAndUnnamed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ApplicationEditModel application = WebHost.Resolve<ApplicationEditPersistenceStrategy>().LoadEmpty();

                Assert.Equal(0, application.SoftwareTitleID);
                Assert.True(string.IsNullOrEmpty(application.Product));
                Assert.Empty(application.LicenseOrder);
                Assert.NotNull(WebHost.Resolve<ILogic>().Applications);
            }
        }

        [Fact]
        public void AnApplicationIsCreatedLoadedChangedAndSaved()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                ApplicationEditModel application = strategy.LoadEmpty();
                application.Publisher = "Edit Tests Corp";
                application.Product = "Edit Writer";
                application.Version = "2.0";
                application.Edition = "Pro";
                application.Name = "Edit Writer 2.0 Pro";
                strategy.Save(application);

                ApplicationEditModel loaded = strategy.Load(application.SoftwareTitleID);
                Assert.Equal("Edit Tests Corp Edit Writer 2.0 Pro", loaded.FullName);
                loaded.Notes = "Checked";
                loaded.Version = "3.0";
                strategy.Save(loaded);

                ApplicationEditModel reloaded = strategy.Load(application.SoftwareTitleID);
                Assert.Equal("3.0", reloaded.Version);
                Assert.Equal("Checked", reloaded.Notes);
                Assert.Contains(WebHost.Resolve<ILogic>().Applications.GetApplicationHistory(application.SoftwareTitleID), h => h.Action == "Updated");
            }
        }
    }
}
