namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseProductListModel
    {
    }
}
