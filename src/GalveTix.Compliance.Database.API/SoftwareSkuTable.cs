using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The software SKUs: the part numbers whose purchases the licence definitions turn into licences.
    /// </summary>
    public class SoftwareSkuTable : TableBase<SoftwareSku, SoftwareSkuCollection>
    {
        public SoftwareSkuTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareSku GetByID(int softwareSkuID)
        {
            return Session.Query<SoftwareSku>().FirstOrDefault(s => s.SoftwareSkuID == softwareSkuID);
        }

        /// <summary>
        /// The SKUs of the part number.
        /// </summary>
        public SoftwareSkuCollection GetAllBySKU(string sku)
        {
            return Collect(Session.Query<SoftwareSku>().Where(s => s.SKU == sku));
        }
    }
}
