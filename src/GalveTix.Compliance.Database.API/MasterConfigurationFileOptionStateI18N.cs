namespace GalveTix.Compliance.Database.API
{
    public class MasterConfigurationFileOptionStateI18N
    {
    }
}
