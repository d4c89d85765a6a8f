using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The language of the user interface for the signed-in operator (a view).
    /// </summary>
    public class CurrentCultureTypeTable : TableBase<CurrentCultureType, CurrentCultureTypeCollection>
    {
        public CurrentCultureTypeTable(XpoSession session)
            : base(session)
        {
        }
    }
}
