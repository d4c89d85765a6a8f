using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The matches of computers to the assets that they are to be the inventory of.
    /// </summary>
    public class ComputerAssetMatchCollection : List<ComputerAssetMatch>
    {
    }
}
