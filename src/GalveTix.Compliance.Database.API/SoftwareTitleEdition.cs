using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An edition of an application product, ordered among the product's editions by its weight.
    /// </summary>
    public class SoftwareTitleEdition : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleEditionID { get; set; }

        public int SoftwareTitleProductID { get; set; }

        public string EditionName { get; set; }

        public double EditionWeight { get; set; }

        public bool IsLocal { get; set; }
    }
}
