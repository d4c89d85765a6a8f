namespace GalveTix.Compliance.Security.Sso
{
    public interface ISsoIdentity
    {
    }
}
