using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The choice of the type of an asset to create.
    /// </summary>
    public class CreateAsset
    {
        /// <summary>
        /// The picked type: its integer key together with its display text.
        /// </summary>
        public StringWithKey<int> Asset_Type { get; set; }
    }
}
