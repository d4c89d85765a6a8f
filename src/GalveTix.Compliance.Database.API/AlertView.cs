using System;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An alert with its type's name and its message (view dbo.AlertView).
    /// </summary>
    public class AlertView
    {
        public int AlertID { get; set; }

        public int AlertTypeID { get; set; }

        public string AlertTypeName { get; set; }

        public string AlertMessage { get; set; }

        public bool Ignored { get; set; }

        public DateTime CreationDate { get; set; }
    }
}
