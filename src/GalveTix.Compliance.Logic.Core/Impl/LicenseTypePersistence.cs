using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Reads the licence types.
    /// </summary>
    public class LicenseTypePersistence
    {
        /// <summary>
        /// The SAP licence types, which are created and edited apart from the other licences.
        /// </summary>
        public static readonly int[] SAPLicenseTypes = { 34, 35, 36 };

        private readonly XpoSession m_Session;

        public LicenseTypePersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
        }

        /// <summary>
        /// The stored licence types, by ID.
        /// </summary>
        public SoftwareLicenseTypeCollection SoftwareLicenseTypeGetAllSupportedTypes()
        {
            var types = new SoftwareLicenseTypeCollection();
            types.AddRange(m_Session.Query<SoftwareLicenseType>().OrderBy(t => t.SoftwareLicenseTypeID));
            return types;
        }
    }
}
