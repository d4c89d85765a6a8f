using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The web service account of a non-interactive operator: its description, its access count and who
    /// created or last changed it, when.
    /// </summary>
    public class APIServiceAccount : DatabaseObject
    {
        [Key(true)]
        public int APIServiceAccountID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public string AccessToken { get; set; }

        public string Description { get; set; }

        public int AccessCount { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }
    }
}
