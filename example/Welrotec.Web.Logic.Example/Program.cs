using System;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Logic.Services;

namespace Welrotec.Web.Logic.Example
{
    /// <summary>
    /// Starts the logic layer as its web application does, stores two shutdown warnings (one of them
    /// already expired) and prints the warnings that the warnings service shows the operators.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var databaseLayer = WebHost.Resolve<IComplianceDatabaseLayer>();
                databaseLayer.GetXpoSession().Save(new SystemShutdownI18N { CultureType = "en-US", Message = "The system shuts down for maintenance tonight at 22:00.", ExpiryDate = DateTime.UtcNow.AddDays(1) });
                databaseLayer.GetXpoSession().Save(new SystemShutdownI18N { CultureType = "en-US", Message = "Last week's maintenance window.", ExpiryDate = DateTime.UtcNow.AddDays(-7) });

                ILogic logic = WebHost.Resolve<ILogic>();
                foreach (SystemShutdownI18N warning in logic.Warnings.GetShutdownMessages())
                {
                    Console.WriteLine("Shutdown warning ({0}, until {1:u}): {2}", warning.CultureType, warning.ExpiryDate, warning.Message);
                }
            }
            return 0;
        }
    }
}
