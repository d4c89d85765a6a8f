using System;
using System.Xml;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl.Licensing
{
    /// <summary>
    /// Finds the licence type that licences of a licence definition get: the definition's own type, or, where the
    /// product's licence does not make that type available, the installation licence type.
    /// </summary>
    public class LicenseFailover
    {
        /// <summary>
        /// The licence type that licences fail over to (Installation).
        /// </summary>
        private const int c_FailoverLicenseTypeID = 1;

        private readonly LicenseTypePersistence m_LicenseTypes;

        public LicenseFailover(LicenseTypePersistence licenseTypes, IComplianceDatabaseLayer databaseLayer)
        {
            Ensure.ArgumentNotNull("licenseTypes", licenseTypes);
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            m_LicenseTypes = licenseTypes;
        }

        /// <summary>
        /// The licence type of the definition (its primary definition's licenseType attribute) and the type it fails over to.
        /// </summary>
        public LicenseFailoverResult GetLicenseFailoverFor(SoftwareLicenseDefinition definition)
        {
            Ensure.ArgumentNotNull("definition", definition);
            var result = new LicenseFailoverResult();
            if (String.IsNullOrEmpty(definition.LicenseDefinition))
            {
                return result;
            }
            XmlNode primary = XmlDefinitionHelper.CreateFromEncrypted(definition.LicenseDefinition).DocumentElement.FirstChild;
            XmlAttribute type = primary == null || primary.Attributes == null ? null : primary.Attributes["licenseType"];
            int typeID;
            if (type == null || !Int32.TryParse(type.Value, out typeID))
            {
                return result;
            }
            result.OriginalLicenseTypeId = typeID;
            result.FailoverLicenseTypeId = m_LicenseTypes.GetUnlicensedSoftwareLicenseTypes().Contains(typeID) ? c_FailoverLicenseTypeID : typeID;
            return result;
        }
    }
}
