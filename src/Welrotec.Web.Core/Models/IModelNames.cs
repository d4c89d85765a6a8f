namespace Welrotec.Web.Core.Models
{
    public interface IModelNames
    {
    }
}
