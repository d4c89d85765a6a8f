namespace Welrotec.Web.Data.ViewModels
{
    public interface IMSoftwareUsageModel
    {
    }
}
