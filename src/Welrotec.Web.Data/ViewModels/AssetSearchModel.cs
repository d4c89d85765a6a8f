using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An asset offered by the asset search.
    /// </summary>
    public class AssetSearchModel
    {
        [Key]
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }
    }
}
