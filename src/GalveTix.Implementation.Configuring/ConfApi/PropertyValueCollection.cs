using System.Collections.Generic;
using Welrotec.Beacon.Data.PolicyModel;

namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// Values of configuration properties by name, as the policy stores them.
    /// </summary>
    public class PropertyValueCollection : List<PropertyValue>
    {
    }
}
