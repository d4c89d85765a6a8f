/*
 * Groups the attachment switches for files, uploads and URLs, the login timeout and the SAML
 * sign-on options.
 */
namespace Welrotec.Web.Data.ViewModels.SystemOptions
{
    /// <summary>
    /// The security options of the system.
    /// </summary>
    public class SecurityOptionsModel
    {
        public bool EnableAttachmentFile { get; set; }

        public bool EnableAttachmentUpload { get; set; }

        public bool EnableAttachmentUrl { get; set; }

        public LoginTimeout LoginTimeoutMinutes { get; set; }

        /// <summary>
        /// Starts as an empty AuthenticationOptionsModel, so it is not null unless it is set to
        /// null.
        /// </summary>
        public AuthenticationOptionsModel AuthenticationOptions { get; set; } = new AuthenticationOptionsModel();
    }
}
