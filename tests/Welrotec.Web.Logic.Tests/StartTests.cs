/*
 * Tests of the request setup. Within a request, ILogic resolves with a WarningsService as its
 * warnings. The database layer is one instance per request and a different one in the next. The
 * data import configuration's directory is read from the application configuration.
 */
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Warnings;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class StartTests
    {
        [Fact]
        public void ResolvesTheLogicAndItsServicesWithinARequest()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ILogic logic = WebHost.Resolve<ILogic>();

                Assert.IsType<WarningsService>(logic.Warnings);
                // Two resolves in the same request give the very same instance.
                Assert.Same(WebHost.Resolve<IComplianceDatabaseLayer>(), WebHost.Resolve<IComplianceDatabaseLayer>());
            }
        }

        [Fact]
        public void EachRequestHasItsOwnDatabaseLayer()
        {
            IComplianceDatabaseLayer first;
            using (WebHost.BeginRequest("admin"))
            {
                // Kept after its request ends, only to compare its identity with the next
                // request's layer.
                first = WebHost.Resolve<IComplianceDatabaseLayer>();
            }
            using (WebHost.BeginRequest("admin"))
            {
                Assert.NotSame(first, WebHost.Resolve<IComplianceDatabaseLayer>());
            }
        }

        [Fact]
        public void TheConfigurationSectionIsReadFromTheApplicationConfiguration()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // The test configuration is expected to name App_Data as the data directory.
                Assert.Equal("App_Data", WebHost.Resolve<IDataImportConfiguration>().DataDirectory);
            }
        }
    }
}
