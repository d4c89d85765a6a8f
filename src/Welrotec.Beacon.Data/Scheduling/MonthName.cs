/*
 * The twelve months in calendar order, January first with the value 0.
 */
namespace Welrotec.Beacon.Data.Scheduling
{
    /// <summary>
    /// A month.
    /// </summary>
    public enum MonthName
    {
        January,

        February,

        March,

        April,

        May,

        June,

        July,

        August,

        September,

        October,

        November,

        December
    }
}
