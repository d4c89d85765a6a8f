// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the database layer over the in-memory store.
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public class ComplianceDatabaseLayer : IComplianceDatabaseLayer, IDatabaseTransaction
    {
        private readonly XpoSession m_Session = new XpoSession();

        static ComplianceDatabaseLayer()
        {
            ComplianceDatabase.EnsureCreated();
        }

        public ComplianceDatabaseLayer()
        {
            Procedures = new ComplianceProcedures(this);
            ComplianceTenantSetting = new ComplianceTenantSettingTable(m_Session);
            TimezoneType = new TimezoneTypeTable(m_Session);
            OperatorTenantSetting = new OperatorTenantSettingTable(m_Session);
            OperatorTaskTypeSetting = new OperatorTaskTypeSettingTable(m_Session);
            ComplianceCultureType = new ComplianceCultureTypeTable(m_Session);
            CurrentCultureType = new CurrentCultureTypeTable(m_Session);
            Currency = new CurrencyTable(m_Session);
            CurrencyI18N = new CurrencyI18NTable(m_Session);
            Country = new CountryTable(m_Session);
            Cookie = new CookieTable(m_Session);
            ComplianceOperatorCookieConsent = new ComplianceOperatorCookieConsentTable(m_Session);
            CompliancePredefinedSearch = new CompliancePredefinedSearchTable(m_Session);
            GroupExPathCultureType = new GroupExPathCultureTypeTable(m_Session);
            ComplianceOperator = new ComplianceOperatorTable(m_Session);
            ComplianceOperatorTenant = new ComplianceOperatorTenantTable(m_Session);
            GroupEx = new GroupExTable(m_Session);
            MemberEx = new MemberExTable(m_Session);
            RoleI18N = new RoleI18NTable(m_Session);
            SAMLConfiguration = new SAMLConfigurationTable(m_Session);
        }

        public IComplianceProcedures Procedures { get; private set; }

        public ComplianceTenantSettingTable ComplianceTenantSetting { get; private set; }

        public TimezoneTypeTable TimezoneType { get; private set; }

        public OperatorTenantSettingTable OperatorTenantSetting { get; private set; }

        public OperatorTaskTypeSettingTable OperatorTaskTypeSetting { get; private set; }

        public ComplianceCultureTypeTable ComplianceCultureType { get; private set; }

        public CurrentCultureTypeTable CurrentCultureType { get; private set; }

        public CurrencyTable Currency { get; private set; }

        public CurrencyI18NTable CurrencyI18N { get; private set; }

        public CountryTable Country { get; private set; }

        public CookieTable Cookie { get; private set; }

        public ComplianceOperatorCookieConsentTable ComplianceOperatorCookieConsent { get; private set; }

        public CompliancePredefinedSearchTable CompliancePredefinedSearch { get; private set; }

        public GroupExPathCultureTypeTable GroupExPathCultureType { get; private set; }

        public ComplianceOperatorTable ComplianceOperator { get; private set; }

        public ComplianceOperatorTenantTable ComplianceOperatorTenant { get; private set; }

        public GroupExTable GroupEx { get; private set; }

        public MemberExTable MemberEx { get; private set; }

        public RoleI18NTable RoleI18N { get; private set; }

        public SAMLConfigurationTable SAMLConfiguration { get; private set; }

        public void BeginTransaction()
        {
            m_Session.BeginTransaction();
        }

        public void CommitTransaction()
        {
            m_Session.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            m_Session.RollbackTransaction();
        }

        public DatabaseTransactionScope DoTransaction()
        {
            m_Session.BeginTransaction();
            return new DatabaseTransactionScope(m_Session.CommitTransaction, m_Session.RollbackTransaction);
        }

        public XpoSession GetXpoSession()
        {
            return m_Session;
        }

        public XpoSession Session
        {
            get { return m_Session; }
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
