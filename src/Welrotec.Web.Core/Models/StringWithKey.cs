namespace Welrotec.Web.Core.Models
{
    public class StringWithKey<T>
    {
    }
}
