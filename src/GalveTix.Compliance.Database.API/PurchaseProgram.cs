using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A purchasing program of a publisher.
    /// </summary>
    public class PurchaseProgram : DatabaseObject
    {
        /// <summary>
        /// The key that stands for the standard way of buying: no purchasing program.
        /// </summary>
        public const int Standard = 0;

        [Key]
        public int PurchaseProgramID { get; set; }

        public string PublisherName { get; set; }

        public string Name { get; set; }
    }
}
