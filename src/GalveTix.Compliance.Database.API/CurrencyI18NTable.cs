using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The currencies with their names in the operator's language.
    /// </summary>
    public class CurrencyI18NTable : TableBase<CurrencyI18N>
    {
        public CurrencyI18NTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The currencies whose use is or is not active.
        /// </summary>
        public System.Collections.Generic.List<CurrencyI18N> GetAllByIsActive(bool isActive)
        {
            return Session.Query<CurrencyI18N>().Where(c => c.IsActive == isActive).ToList();
        }
    }
}
