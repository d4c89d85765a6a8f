using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A period type: the frequency at which the installments of a payment schedule fall.
    /// </summary>
    public class PeriodType : DatabaseObject
    {
        /// <summary>
        /// The period type of a calendar year, which is no frequency of a payment schedule.
        /// </summary>
        public const int Year = 7;

        [Key(true)]
        public int PeriodTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
