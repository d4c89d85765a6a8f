using System.Collections.Generic;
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

        /// <summary>
        /// The licence types whose licences count the points of a points rule set.
        /// </summary>
        private static readonly int[] s_PointsRuleSetLicenseTypes = { LicenseType.SAMPoint, 16, 24, 25, 41 };

        /// <summary>
        /// The licence types that only a term of the product's licence makes available, by the term's name.
        /// </summary>
        private static readonly Dictionary<string, int[]> s_LicenseTypesByLicenseTerm = new Dictionary<string, int[]>
        {
            { "IBM", new[] { 24, 25, 41 } }
        };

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

        /// <summary>
        /// Whether licences of the type use points rule sets.
        /// </summary>
        public static bool IsLicenseTypeSupportedForPointsRuleSet(int licenseTypeID)
        {
            return s_PointsRuleSetLicenseTypes.Contains(licenseTypeID);
        }

        /// <summary>
        /// The stored licence types that need a term which the product's licence does not make available.
        /// </summary>
        public ISet<int> GetUnlicensedSoftwareLicenseTypes()
        {
            var stored = new HashSet<int>(m_Session.Query<SoftwareLicenseType>().Select(t => t.SoftwareLicenseTypeID));
            var unlicensed = new HashSet<int>();
            foreach (var term in s_LicenseTypesByLicenseTerm)
            {
                if (!Welrotec.LicenseManagement.License.CurrentLicense.GetTerm(term.Key).Available)
                {
                    unlicensed.UnionWith(term.Value.Where(stored.Contains));
                }
            }
            return unlicensed;
        }
    }
}
