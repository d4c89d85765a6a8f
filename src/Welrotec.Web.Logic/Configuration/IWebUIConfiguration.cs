/*
 * Exposes read-only report settings: a timeout in seconds and an async switch.
 */
namespace Welrotec.Web.Logic.Configuration
{
    public interface IWebUIConfiguration
    {
        int ReportTimeoutSeconds { get; }

        bool IsReportAsyncEnabled { get; }
    }
}
