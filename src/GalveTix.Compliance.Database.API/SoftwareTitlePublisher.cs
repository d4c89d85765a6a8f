/*
 * Holds one publisher row, with a key that XPO generates, the publisher's name and the IsLocal
 * flag.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A publisher of application products.
    /// </summary>
    public class SoftwareTitlePublisher : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitlePublisherID { get; set; }

        public string PublisherName { get; set; }
    

        public SoftwareTitlePublisher()
        {
        }

        /// <summary>
        /// Sets only the name; IsLocal stays false, and the key stays unset until XPO generates it
        /// on save.
        /// </summary>
        public SoftwareTitlePublisher(string publisherName)
        {
            PublisherName = publisherName;
        }

        public bool IsLocal { get; set; }
}
}
