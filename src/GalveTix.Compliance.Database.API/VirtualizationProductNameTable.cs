/*
 * Gives typed access to the VirtualizationProductName rows of an XPO session, adding nothing
 * beyond what TableBase supplies.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of VirtualizationProductName.
    /// </summary>
    public class VirtualizationProductNameTable : TableBase<VirtualizationProductName>
    {
        public VirtualizationProductNameTable(XpoSession session)
            : base(session)
        {
        }

    }
}
