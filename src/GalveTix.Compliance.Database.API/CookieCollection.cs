using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Cookies.
    /// </summary>
    public class CookieCollection : List<Cookie>
    {
    }
}
