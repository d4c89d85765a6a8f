namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The status an operator gives an application (ApplicationsListModel.Status).
    /// </summary>
    public enum ApplicationStatus
    {
        Unauthorized = 2
    }
}
