namespace Welrotec.Web.Data.ViewModels
{
    public enum DocumentOwnerObjectType
    {
        License,
    }
}
