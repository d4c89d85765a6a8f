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
    }
}
