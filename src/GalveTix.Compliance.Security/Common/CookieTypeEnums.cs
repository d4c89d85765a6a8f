namespace GalveTix.Compliance.Security.Common
{
    /// <summary>
    /// The kinds of cookies (CookieTypeID).
    /// </summary>
    public enum CookieTypeEnums
    {
        Necessary = 1,
        Optional = 2
    }
}
