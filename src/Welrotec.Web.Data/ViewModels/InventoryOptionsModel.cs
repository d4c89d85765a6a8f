namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The tenant's options for inventory.
    /// </summary>
    public class InventoryOptionsModel
    {
        public bool LinkVMAssetsToVMHost { get; set; }

        public bool UpdateVMLocationToHost { get; set; }
    }
}
