namespace Welrotec.Web.Core.Models
{
    public class StringKeyValueSetCollection
    {
    }
}
