/*
 * Pairs a computer's ID and name with the date its latest version was identified, or null.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class InventoryAgentStatusModel
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public DateTime? LatestVersionIdentifiedDate { get; set; }
    }
}
