/*
 * Defines a plain class that carries one settable boolean flag.
 */
namespace Welrotec.Web.Logic.Services.Reports
{
    public class Test
    {
        /// <summary>
        /// Starts as false until a caller sets it.
        /// </summary>
        public bool HasReports { get; set; }
    }
}
