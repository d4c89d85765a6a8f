// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the database layer over the in-memory store.
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public class ComplianceDatabaseLayer : IComplianceDatabaseLayer
    {
        private readonly XpoSession m_Session = new XpoSession();

        public ComplianceDatabaseLayer()
        {
            Procedures = new ComplianceProcedures(this);
            ComplianceTenantSetting = new ComplianceTenantSettingTable(m_Session);
            TimezoneType = new TimezoneTypeTable(m_Session);
        }

        public IComplianceProcedures Procedures { get; private set; }

        public ComplianceTenantSettingTable ComplianceTenantSetting { get; private set; }

        public TimezoneTypeTable TimezoneType { get; private set; }

        public XpoSession GetXpoSession()
        {
            return m_Session;
        }

        public XpoSession CreateXpoSession()
        {
            return new XpoSession();
        }

        public void Dispose()
        {
            m_Session.Dispose();
        }
    }
}
