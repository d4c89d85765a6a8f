using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of one application (software title), as the core logic loads and saves them: the title, its
    /// publisher, product, version and edition, its evidence and suite links, and its custom properties.
    /// </summary>
    public class SoftwareTitlePropertyAdapter : PropertyAdapter
    {
        private readonly IList<SoftwareTitleProperty> m_CustomProperties;
        private readonly IList<SoftwareTitlePropertyValue> m_CustomPropertyValues;

        public SoftwareTitlePropertyAdapter()
            : this(new List<SoftwareTitleProperty>(), new List<SoftwareTitlePropertyValue>())
        {
        }

        public SoftwareTitlePropertyAdapter(IList<SoftwareTitleProperty> customProperties, IList<SoftwareTitlePropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.Application)
        {
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            SoftwareTitle = new SoftwareTitle();
            SoftwareTitleInfo = new SoftwareTitleInfo();
            SoftwareTitleProduct = new SoftwareTitleProductInfo();
            SoftwareTitleEOSL = new SoftwareTitleEOSL();
            SoftwareTitleEx = new SoftwareTitleEx();
            SoftwareSuiteSummary = new SoftwareSuiteSummary { SoftwareSuiteAppEvidences = new SoftwareSuiteAppEvidenceInfoCollection() };
            SoftwareTitleMembership = new SoftwareTitleMembershipInfoCollection();
            SoftwareTitleVersionList = new SoftwareTitleVersionCollection();
            SoftwareTitleEditionList = new SoftwareTitleEditionCollection();
            SoftwareTitlePropertyValueCollection = new SoftwareTitlePropertyValueCollection();
            ModifiedProperties = new string[0];
            ModifiedChildPropertyAdapters = new List<PropertyAdapter>();
            Category = new GroupEx(-1);
        }

        public int SoftwareTitleID { get; set; }

        public bool IsNew { get; set; }

        public bool IsMultiEdit { get; set; }

        /// <summary>
        /// The stored title row (its status, operator manage state and life cycle).
        /// </summary>
        public SoftwareTitle SoftwareTitle { get; set; }

        /// <summary>
        /// The title's library details: where it comes from, whether it is locked, its installations.
        /// </summary>
        public SoftwareTitleInfo SoftwareTitleInfo { get; set; }

        public SoftwareTitlePublisher SoftwareTitlePublisher { get; set; }

        public SoftwareTitleProductInfo SoftwareTitleProduct { get; set; }

        public SoftwareTitleVersion SoftwareTitleVersion { get; set; }

        public SoftwareTitleEdition SoftwareTitleEdition { get; set; }

        /// <summary>
        /// The versions of the title's product.
        /// </summary>
        public SoftwareTitleVersionCollection SoftwareTitleVersionList { get; set; }

        /// <summary>
        /// The editions of the title's product.
        /// </summary>
        public SoftwareTitleEditionCollection SoftwareTitleEditionList { get; set; }

        public string SoftwareTitleProductName
        {
            get { return SoftwareTitleProduct == null ? string.Empty : SoftwareTitleProduct.ProductName; }
        }

        public string SoftwareTitleName { get; set; }

        public int SoftwareTitleActionID { get; set; }

        public int SoftwareTitleClassificationID { get; set; }

        public string Comments { get; set; }

        public GroupEx Category { get; set; }

        public DateTime? SoftwareTitleReleaseDate { get; set; }

        public DateTime? SoftwareTitleSupportedUntilDate { get; set; }

        public DateTime? SoftwareTitleExtendedSupportUntilDate { get; set; }

        public DateTime? SoftwareTitleStartOfLifeDate { get; set; }

        public DateTime? SoftwareTitleEndOfSalesDate { get; set; }

        public DateTime? SoftwareTitleEndOfLifeDate { get; set; }

        public SoftwareTitleEOSL SoftwareTitleEOSL { get; set; }

        public SoftwareTitleEx SoftwareTitleEx { get; set; }

        public bool IsMonitoringSessions { get; set; }

        public bool IsMonitoringActiveTime { get; set; }

        public int? UsageSessions { get; set; }

        public int? UsageActiveTime { get; set; }

        public int? UsagePeriod { get; set; }

        public bool AutoManageLicensePriority { get; set; }

        public bool IsSuiteTypeLocked { get; set; }

        public SoftwareSuiteSummary SoftwareSuiteSummary { get; set; }

        public SoftwareTitleMembershipInfoCollection SoftwareTitleMembership { get; set; }

        public InstallerEvidenceSoftwareTitleLinkInfoCollection InstallerEvidenceInfos { get; set; }

        public AccessEvidenceSoftwareTitleLinkInfoCollection AccessEvidenceInfos { get; set; }

        public WMIEvidenceSoftwareTitleLinkInfoCollection WMIEvidenceInfos { get; set; }

        public FileEvidenceExistenceRuleInfo FileEvidenceExistenceRuleInfo { get; set; }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public SoftwareTitlePropertyValueCollection SoftwareTitlePropertyValueCollection { get; set; }

        /// <summary>
        /// The names of the related objects (publisher, product, version, edition) that the save changes.
        /// </summary>
        public string[] ModifiedProperties { get; set; }

        /// <summary>
        /// The related adapters (such as the title's licences) that the save writes too.
        /// </summary>
        public List<PropertyAdapter> ModifiedChildPropertyAdapters { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            return m_CustomProperties.Any() ? m_CustomProperties.ToDictionary(p => p.PropertyName, p => p.PropertyName) : null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            SoftwareTitleProperty property = m_CustomProperties.FirstOrDefault(p => p.PropertyName == propertyName);
            SoftwareTitlePropertyValue value = property == null ? null : m_CustomPropertyValues.FirstOrDefault(v => v.SoftwareTitlePropertyID == property.SoftwareTitlePropertyID);
            return value == null ? null : value.PropertyValue;
        }
    }
}
