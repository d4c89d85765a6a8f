using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Security.Sso;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A member of an account of FlexNet Operations On Demand, as an identity that signs on.
    /// </summary>
    public class FnoodIdentity : ISsoIdentity
    {
        public string AccountID { get; set; }

        public string TenantUID { get; set; }

        public bool IsAdministrator { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string JobTitle { get; set; }

        public string Username { get; set; }

        public string MemberNote { get; set; }

        public bool ServiceMember { get; set; }

        /// <summary>
        /// The member's e-mail address, which is its user name.
        /// </summary>
        public string Email
        {
            get { return Username; }
        }

        /// <summary>
        /// Whether the member's user-defined fields mark it as a web service member.
        /// </summary>
        public static bool IsServiceMemberUdfEnabled(IEnumerable<Udf> udfs)
        {
            bool enabled;
            return udfs.Any(udf => udf.Code == ServiceMemberUdfCode && Boolean.TryParse(udf.Value, out enabled) && enabled);
        }

        /// <summary>
        /// The code of the user-defined field that marks a web service member.
        /// </summary>
        public const string ServiceMemberUdfCode = "SERVICE_MEMBER";
    }
}
