namespace Welrotec.Web.Data.ViewModels.Users
{
    public class UserHandoverEditModel
    {
    }
}
