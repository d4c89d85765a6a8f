using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of InstanceUserInfo.
    /// </summary>
    public class InstanceUserInfoCollection : List<InstanceUserInfo>
    {
    }
}
