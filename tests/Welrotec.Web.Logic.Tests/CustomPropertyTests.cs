using System.Linq;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.CustomProperties;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class CustomPropertyTests
    {
        [Fact]
        public void ALicenceCustomPropertyIsCreatedAndListedForLicences()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var service = WebHost.Resolve<ICustomPropertiesService>();
                Assert.NotNull(WebHost.Resolve<ILogic>().Licenses.GetAllLicenses().ToList());
                Assert.Empty(service.GetCustomPropertiesMetadataByTargetTypeID((int)DatabaseTargetType.Contract, false));

                var property = new CustomPropertyEditModel
                {
                    TargetTypeID = (int)DatabaseTargetType.SoftwareLicense,
                    ResourceName = "CostCentre",
                    DisplayName = "Cost centre",
                    UIFieldTypeID = (int)UIFieldType.String,
                    TabID = new StringWithKey<string>("General"),
                    TabPropertyID = new StringWithKey<string>("Name")
                };
                WebHost.Resolve<CustomPropertyPersistenceStrategy>().Save(property);

                var stored = service.GetCustomPropertiesMetadataByTargetTypeID((int)DatabaseTargetType.SoftwareLicense, false).Single(p => p.PropertyName == "CostCentre");
                Assert.Equal("Cost centre", stored.DisplayName);
                Assert.Equal("SoftwareLicensePropertyValue", stored.PropertyValueTable);
                Assert.NotNull(WebHost.Resolve<ILogic>().Licenses.GetAllLicenses().ToList());
            }
        }
    }
}
