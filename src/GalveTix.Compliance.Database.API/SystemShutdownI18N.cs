using System;
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A message that warns the operators of a planned shutdown, in one culture.
    /// </summary>
    public class SystemShutdownI18N
    {
        [Key(true)]
        public int SystemShutdownI18NID { get; set; }

        public string CultureType { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// When the message stops being shown (UTC).
        /// </summary>
        public DateTime ExpiryDate { get; set; }
    }
}
