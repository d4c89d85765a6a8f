namespace Welrotec.Web.Data.ViewModels.Computers
{
    public class ComputerModel
    {
    }
}
