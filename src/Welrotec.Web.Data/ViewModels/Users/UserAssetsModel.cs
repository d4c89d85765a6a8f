/*
 * Describes an asset by description, tag and serial number, together with the user it belongs to.
 */
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// An asset assigned to a user.
    /// </summary>
    public class UserAssetsModel
    {
        [Key]
        public int AssetID { get; set; }

        /// <summary>
        /// Nullable, so a row can carry no user ID.
        /// </summary>
        public int? ComplianceUserID { get; set; }

        public string ShortDescription { get; set; }

        public string AssetTag { get; set; }

        public string SerialNo { get; set; }
    }
}
