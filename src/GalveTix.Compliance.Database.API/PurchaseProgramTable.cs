/*
 * Gives access to publishers' purchasing programs through the TableBase members alone; it adds no
 * lookup of its own.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The purchasing programs of publishers.
    /// </summary>
    public class PurchaseProgramTable : TableBase<PurchaseProgram, PurchaseProgramCollection>
    {
        public PurchaseProgramTable(XpoSession session)
            : base(session)
        {
        }
    }
}
