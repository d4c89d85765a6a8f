using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class InventoryAgentStatusModel
    {
        public DateTime? LatestVersionIdentifiedDate { get; set; }
    }
}
