namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    public class OracleUsersEditModel
    {
    }
}
