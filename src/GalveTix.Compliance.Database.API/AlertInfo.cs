using System;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An alert with its type's name and its message, as the alert procedures return it.
    /// </summary>
    public class AlertInfo : DatabaseObject
    {
        public int AlertID { get; set; }

        public int AlertTypeID { get; set; }

        public string AlertTypeName { get; set; }

        public string AlertMessage { get; set; }

        public bool Ignored { get; set; }

        public DateTime CreationDate { get; set; }
    }
}
