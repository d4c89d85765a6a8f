namespace Welrotec.Web.Data.ViewModels.CustomProperties
{
    public class CustomPropertiesMetadataByTargetType
    {
    }
}
