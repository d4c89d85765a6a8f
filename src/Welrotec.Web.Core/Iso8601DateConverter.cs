namespace Welrotec.Web.Core
{
    public class Iso8601DateConverter
    {
    }
}
