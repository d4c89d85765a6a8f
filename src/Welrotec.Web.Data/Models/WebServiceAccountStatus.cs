namespace Welrotec.Web.Data.Models
{
    /// <summary>
    /// How far the web service accounts' calls of the day have gone towards the tenant's daily limit.
    /// </summary>
    public enum WebServiceAccountStatus
    {
        /// <summary>No calls, or no limit.</summary>
        None,

        /// <summary>Under three quarters of the limit.</summary>
        OK,

        /// <summary>Three quarters of the limit or more.</summary>
        Warning,

        /// <summary>The limit reached or passed.</summary>
        Over
    }
}
