/*
 * Checks the tenant settings helper against settings saved through the compliance database layer
 * in an admin request. Each test saves its rows first and then builds the helper over a list of
 * setting IDs. One test reads stored values back as an int and as a date. The other covers an
 * unparsable date and an ID with no stored row.
 */
using System;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Helpers;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class TenantSettingTests
    {
        private const int c_SettingNameID = 9001;
        private const int c_DateSettingNameID = 9002;

        [Fact]
        public void SettingsWrittenForTheTenantAreReadBackWithTheirDates()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var databaseLayer = WebHost.Resolve<IComplianceDatabaseLayer>();
                databaseLayer.ComplianceTenantSetting.Save(new ComplianceTenantSetting(c_SettingNameID) { SettingValue = "42" });
                databaseLayer.ComplianceTenantSetting.Save(new ComplianceTenantSetting(c_DateSettingNameID) { SettingValue = "20261001" });

                var helper = new ComplianceTenantSettingWithDateHelper(databaseLayer, new[] { c_SettingNameID, c_DateSettingNameID });

                Assert.Equal(42, helper.GetSettingValueInt(c_SettingNameID));
                Assert.Equal(new DateTime(2026, 10, 1), helper.GetDateFromSetting(c_DateSettingNameID));
            }
        }

        [Fact]
        public void MissingOrUnreadableSettingsFallBack()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var databaseLayer = WebHost.Resolve<IComplianceDatabaseLayer>();
                databaseLayer.ComplianceTenantSetting.Save(new ComplianceTenantSetting(9003) { SettingValue = "1 Oct 2026" });

                var helper = new ComplianceTenantSettingWithDateHelper(databaseLayer, new[] { 9003, 9004 });

                // A date written with a month name reads as null, while the compact digit form in
                // the first test parses.
                Assert.Null(helper.GetDateFromSetting(9003));
                Assert.Null(helper.GetSettingValueInt(9004));
                Assert.Equal(0, helper.GetSettingValueIntOrZero(9004));
                Assert.False(helper.GetSettingValueBool(9004));
                DateTime quarterStart = helper.GetDateFromSettingOrFirstDateOfTheQuarterInUTC(9004);
                Assert.Equal(1, quarterStart.Day);
                // This holds only for a month that opens a quarter: month 7 gives (7 - 1) % 3 + 1
                // = 1, while month 8 would give 2.
                Assert.Equal(1, (quarterStart.Month - 1) % 3 + 1);
                // Integer division gives the quarter index 0 to 3, so months 4 and 5 both give 1.
                // The fallback must lie in the current UTC quarter.
                Assert.Equal((DateTime.UtcNow.Month - 1) / 3, (quarterStart.Month - 1) / 3);
            }
        }
    }
}
