namespace Welrotec.Web.Data.ViewModels
{
    public class ComputersWidgetModel
    {
        public int Months { get; set; }

        /// <summary>
        /// The computers first recorded in the last 30 days.
        /// </summary>
        public int NewComputers { get; set; }

        /// <summary>
        /// The computers not inventoried in the last Months months.
        /// </summary>
        public int MissingComputers { get; set; }
    }
}
