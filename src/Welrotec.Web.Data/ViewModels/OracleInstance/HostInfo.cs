/*
 * Describes one host by whether it is local and when it was scanned.
 */
using System;

namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    public class HostInfo
    {
        public bool IsLocal { get; set; }

        public DateTime ScanDate { get; set; }
    }
}
