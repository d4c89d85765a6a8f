namespace GalveTix.Compliance.Database.API
{
    public class NameIDInfoI18NCollection
    {
    }
}
