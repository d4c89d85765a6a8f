namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer that is not archived, as the computer search finds it.
    /// </summary>
    public class ComputerSearchModel : ComputerSearchModelBase
    {
    }
}
