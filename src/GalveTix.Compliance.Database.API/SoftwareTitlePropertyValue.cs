/*
 * Stores one value of one custom property for one application, as text.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of an application's custom property.
    /// </summary>
    public class SoftwareTitlePropertyValue : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitlePropertyValueID { get; set; }

        /// <summary>
        /// Together with SoftwareTitlePropertyID, names the application and the property that the
        /// value is for.
        /// </summary>
        public int SoftwareTitleID { get; set; }

        public int SoftwareTitlePropertyID { get; set; }

        public string PropertyValue { get; set; }
    }
}
