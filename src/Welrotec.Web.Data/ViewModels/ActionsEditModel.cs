namespace Welrotec.Web.Data.ViewModels
{
    public class ActionsEditModel
    {
    }
}
