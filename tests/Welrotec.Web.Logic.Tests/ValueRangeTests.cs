/*
 * Checks that value range lookups take their display text from resources. An enum's members come
 * back as keys in a fixed order, and a property's single option keeps its unformatted "{0}"
 * placeholder. The second test covers an enum value with no resource, which falls back to its own
 * name.
 */
using System.Linq;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Data.ViewModels.Beacons.IMSettings;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services.IMSettings;
using Welrotec.Web.Logic.Services.ValueRanges;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ValueRangeTests
    {
        [Fact]
        public void StaticAndResourceLookupsGiveTheDisplayNamesFromTheResources()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var modes = WebHost.Resolve<IStaticValueRangeLookupStrategy>().Lookup(typeof(AgentUpgradeModeTypes));
                var versionFormats = WebHost.Resolve<IResourceValueRangesService>().LookupForProperty(typeof(IMSettingsModel), typeof(string), "ApprovedBeaconVersion");

                Assert.Equal(new object[] { AgentUpgradeModeTypes.None, AgentUpgradeModeTypes.All, AgentUpgradeModeTypes.ApproveAutomatically }, modes.Select(m => m.Key));
                Assert.Equal("Upgrade all inventory agents", modes[1].Value);
                Assert.Equal("Latest", versionFormats.Single().Key);
                Assert.Equal("Always use the latest version ({0})", versionFormats.Single().Value);
            }
        }

        [Fact]
        public void EnumValuesWithoutResourcesShowTheirNames()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var values = WebHost.Resolve<IResourceValueRangesService>().LookupForEnum(typeof(UserColumn));

                // Without a resource, the first value's name is shown in square brackets.
                Assert.Equal("[Publisher]", values.First().Value);
            }
        }
    }
}
