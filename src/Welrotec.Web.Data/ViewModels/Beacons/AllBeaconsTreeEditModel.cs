namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An inventory beacon in the tree of beacons, under the beacon it reports to.
    /// </summary>
    public class AllBeaconsTreeEditModel
    {
        public string TreeKey { get; set; }

        public string TreeParentKey { get; set; }

        public string TreeName { get; set; }

        public int BeaconID { get; set; }

        /// <summary>
        /// The number of the beacon's enabled connections that have not imported yet, whose connection is to be checked.
        /// </summary>
        public int CheckBeaconConnectionCount { get; set; }

        /// <summary>
        /// How long the oldest upload has been waiting, in words: the seconds given as days, hours or minutes.
        /// </summary>
        public static string GetBeaconWaitingTimeDescription(long seconds)
        {
            var waiting = System.TimeSpan.FromSeconds(seconds);
            if (waiting.TotalDays >= 1)
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} days", (int)waiting.TotalDays);
            }
            if (waiting.TotalHours >= 1)
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} hours", (int)waiting.TotalHours);
            }
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} minutes", (int)waiting.TotalMinutes);
        }
    }
}
