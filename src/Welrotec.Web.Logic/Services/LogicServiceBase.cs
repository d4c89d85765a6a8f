using System;
using System.Web;
using Welrotec.Web.Core.Display;
using GalveTix.Database;
using GalveTix.Database.Xpo;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;


namespace Welrotec.Web.Logic.Services
{
    /// <summary>
    /// Base class for logic services
    /// </summary>
    /// <typeparam name="T">A contract interface for the service.</typeparam>
    public abstract class LogicServiceBase<T> : IDisposable where T : ILogicService
    {
        private Lazy<XpoSession> m_Session;

        /// <summary>
        /// Main constructor for LogicServiceBase.
        /// </summary>
        /// <param name="databaseLayer">The database layer for the active tenant</param>
        public LogicServiceBase(IComplianceDatabaseLayer databaseLayer)
        {
            if (databaseLayer == null) { throw new ArgumentNullException("databaseLayer"); }
            this.DatabaseLayer = databaseLayer;
            // Lazy with its default mode runs the factory at most once. Every use of Session in
            // this instance therefore shares one session, which is only opened on first access.
            this.m_Session = new Lazy<XpoSession>(() => DatabaseLayer.GetXpoSession());
        }

        /// <summary>
        /// Gets the service type.
        /// </summary>
        public Type ServiceType
        {
            get
            {
                // Returns the contract interface T, not the concrete service type.
                return typeof(T);
            }
        }

        /// <summary>
        /// This is explicit and empty, so disposing the service releases nothing and Session stays
        /// open.
        /// </summary>
        void IDisposable.Dispose() { }

        /// <summary>
        /// For active tenant
        /// </summary>
        protected IComplianceDatabaseLayer DatabaseLayer
        {
            get;
            private set;
        }

        /// <summary>
        /// Data session for actions against the database
        /// </summary>
        protected XpoSession Session
        {
            get
            {
                return m_Session.Value;
            }
        }

        /// <summary>
        /// Create a private data session for actions against the database
        /// </summary>
        protected XpoSession CreateSession()
        {
            // Unlike Session, each call returns a separate session that the caller owns.
            return DatabaseLayer.CreateXpoSession();
        }

        /// <summary>
        /// Logic calls that are not available within CDNA still lean on the core layer.
        /// </summary>
        protected virtual IComplianceCore CreateLegacyLogic()
        {
            return new CoreImpl(DatabaseLayer);
        }
        
        /// <summary>
        /// Gets the target tenant ID (most of the time this will be the same as the user's tenant).
        /// </summary>
        /// <remarks>This value will be null if called outside the scope of a multi-tenant web request.</remarks>
        protected short? CurrentTenantID
        {
            get
            {
                return DatabaseTenantContext.ContextTenantID;
            }
        }

        /// <summary>
        /// Gets the target tenant UID (most of the time this will be the same as the user's tenant).
        /// </summary>
        /// <remarks>This value will be null if called outside the scope of a multi-tenant web request.</remarks>
        protected string CurrentTenantUID
        {
            get
            {
                return DatabaseTenantContext.ContextTenantUID;
            }
        }

        /// <summary>
        /// Gets the operator ID for the currently logged in user, or -1 if no user is logged in.
        /// </summary>
        protected int CurrentOperatorID
        {
            get
            {
                // Read from the current HTTP context, so this only has meaning inside a web
                // request.
                return HttpContext.Current.Wrapper().GetOperatorID();
            }
        }

        /// <summary>
        /// Retrieve the current value of a tenant setting
        /// </summary>
        /// <param name="settingNameID"></param>
        protected string GetComplianceTenantSetting(int settingNameID)
        {
            ComplianceTenantSetting complianceTenantSetting = DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID(settingNameID);

            if (complianceTenantSetting == null)
            {
                // A missing row gives null, so callers cannot tell a missing setting from one
                // stored as null.
                return null;
            }

            return complianceTenantSetting.SettingValue;
        }

        /// <summary>
        /// Set a tenant setting to a new value
        /// </summary>
        /// <param name="settingNameID"></param>
        /// <param name="value"></param>
        protected void SetComplianceTenantSetting(int settingNameID, string value)
        {
            // Creates the row when none exists, so this acts as an upsert keyed by settingNameID.
            ComplianceTenantSetting complianceTenantSetting = DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID(settingNameID) ?? new ComplianceTenantSetting(settingNameID);

            complianceTenantSetting.SettingValue = value;

            DatabaseLayer.ComplianceTenantSetting.Save(complianceTenantSetting);
        }

        /// <summary>
        /// The history rows that meet the condition, from the history view of the list model.
        /// </summary>
        protected System.Linq.IQueryable<THistoryListModel> GetHistoryModel<THistoryListModel>(System.Linq.Expressions.Expression<Func<THistoryListModel, bool>> predicate)
            where THistoryListModel : Welrotec.Web.Data.ViewModels.ComplianceHistoryI18N, new()
        {
            // Runs against the shared Session, so the query shares its lifetime with the service.
            return HistoryExtensions.GetHistoryModel(Session, predicate);
        }
    }
}
