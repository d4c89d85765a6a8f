namespace Welrotec.Web.Core.Models
{
    public class ListChanges<T>
    {
    }

    public class ListChanges<T1, T2>
    {
    }
}
