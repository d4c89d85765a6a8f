using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of alert, with the message that its alerts show.
    /// </summary>
    public class AlertType : DatabaseObject
    {
        [Key]
        public int AlertTypeID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The message of the alerts of the type; a placeholder {0} stands for the alert's argument.
        /// </summary>
        public string Message { get; set; }
    }
}
