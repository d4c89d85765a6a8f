/*
 * Checks that fetching shutdown messages deletes the expired ones from the store as well as
 * leaving them out of the result. Two messages are saved straight through the XPO session, one
 * expiring an hour ahead and one a week past.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class WarningsTests
    {
        [Fact]
        public void ShutdownMessagesRemovesTheExpiredOnesAndReturnsTheOthers()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var current = new SystemShutdownI18N { CultureType = "en-US", Message = "Shutdown tonight", ExpiryDate = DateTime.UtcNow.AddHours(1) };
                var expired = new SystemShutdownI18N { CultureType = "en-US", Message = "Shutdown last week", ExpiryDate = DateTime.UtcNow.AddDays(-7) };
                session.Save(current);
                session.Save(expired);

                // ToList runs the fetch once before the session is queried below, so any deletion
                // it makes has already happened.
                var messages = WebHost.Resolve<ILogic>().Warnings.GetShutdownMessages().ToList();

                Assert.Contains(current, messages);
                Assert.DoesNotContain(expired, messages);
                // The expired message is gone from the store itself, not just filtered from the
                // result.
                Assert.DoesNotContain(expired, session.Query<SystemShutdownI18N>());
                Assert.Contains(current, session.Query<SystemShutdownI18N>());
            }
        }
    }
}
