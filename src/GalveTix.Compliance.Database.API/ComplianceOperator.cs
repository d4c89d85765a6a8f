using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An operator: a user who signs in to the web application.
    /// </summary>
    public class ComplianceOperator : DatabaseObject
    {
        [Key(true)]
        public int ComplianceOperatorID { get; set; }

        public string OperatorLogin { get; set; }

        public string OperatorName { get; set; }

        public bool IsEnabled { get; set; }

        public string Email { get; set; }

        public string JobTitle { get; set; }

        /// <summary>
        /// Whether the operator has no e-mail address; setting it clears the address.
        /// </summary>
        public bool IsEmailNull
        {
            get { return Email == null; }
            set
            {
                if (value)
                {
                    Email = null;
                }
            }
        }

        /// <summary>
        /// Whether the operator has no job title; setting it clears the title.
        /// </summary>
        public bool IsJobTitleNull
        {
            get { return JobTitle == null; }
            set
            {
                if (value)
                {
                    JobTitle = null;
                }
            }
        }

        /// <summary>
        /// Whether the operator signs in interactively, rather than as a web service account.
        /// </summary>
        public bool Interactive { get; set; }

        /// <summary>
        /// Whether the operator may act in every tenant.
        /// </summary>
        public bool GlobalOperator { get; set; }

        /// <summary>
        /// When the operator last signed in.
        /// </summary>
        public DateTime? LastLogin { get; set; }

        /// <summary>
        /// When the operator last signed out.
        /// </summary>
        public DateTime? LastLogout { get; set; }
    }
}
