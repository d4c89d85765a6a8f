using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A parameter of an event of the activity log.
    /// </summary>
    public class ActivityEventParameter : DatabaseObject
    {
        [Key(true)]
        public int ActivityEventParameterID { get; set; }

        public int ActivityEventID { get; set; }

        public int EventParameterTypeID { get; set; }

        public string Value { get; set; }
    }
}
