using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A set of virtual machines.
    /// </summary>
    public class VirtualMachineInfoCollection : List<VirtualMachineInfo>
    {
    }
}
