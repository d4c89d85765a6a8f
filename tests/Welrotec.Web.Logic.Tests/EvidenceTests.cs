using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.FileEvidence;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class EvidenceTests
    {
        [Fact]
        public void TheEvidenceServicesStrategiesAndLookupResolve()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                Assert.NotNull(logic.InstallerEvidence);
                Assert.NotNull(logic.AccessEvidence);
                Assert.NotNull(logic.FileEvidence);
                Assert.NotNull(logic.WMIEvidence);
                Assert.NotNull(logic.CALUsageInventory);
                Assert.NotNull(logic.OracleLmsAuditEvidence);
                Assert.NotNull(WebHost.Resolve<InstallerEvidencePersistenceStrategy>());
                Assert.NotNull(WebHost.Resolve<AccessEvidencePersistenceStrategy>());
                Assert.NotNull(WebHost.Resolve<FileEvidencePersistenceStrategy>());
                Assert.NotNull(WebHost.Resolve<LanguageValueRangeLookupStrategy>());
            }
        }
    }
}
