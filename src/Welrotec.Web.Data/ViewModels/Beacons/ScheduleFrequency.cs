namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// How often a schedule runs; the first five are the keys of the rule editor's frequency drop-down.
    /// </summary>
    public enum ScheduleFrequency
    {
        Once = 0,

        Daily = 1,

        Weekly = 2,

        Monthly = 3,

        AsSoonAsPossible = 4,

        AtLogin = 5,

        AtShutDown = 6,

        AfterNetworkAvailable = 7
    }
}
