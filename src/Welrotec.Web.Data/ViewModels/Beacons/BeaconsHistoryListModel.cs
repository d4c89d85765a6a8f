using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An entry of an inventory beacon's history.
    /// </summary>
    public class BeaconsHistoryListModel
    {
        public DateTime Date { get; set; }

        public string Description { get; set; }

        public string Operator { get; set; }
    }
}
