using System;
using Welrotec.Common.Logging.ActivityLogging;
using Welrotec.Web.Core.Profiling;
using Welrotec.Web.Logic.Properties;
using GalveTix.Compliance.Security.Sso;
using System.Web;
using System.Collections.Generic;
using Kentor.AuthServices.Exceptions;
using Welrotec.Broker.Connections;

namespace Welrotec.Web.Logic.Services.Security
{
    /// <summary>
    /// Logs Saml Authentication related Events
    /// </summary>
    public class SamlActivityLoggerHandler : ISamlErrorHandler
    {
        private readonly IActivityLogger m_ActivityLogger;

        /// <summary>
        /// Creates an instance of handler with a <see cref="IActivityLogger"/>
        /// created by the dependency injection container.
        /// </summary>
        public SamlActivityLoggerHandler(ResolverModule.UncheckedActivityLoggerFactory activityLoggerFactory)
        {
            // Every event from this handler is logged at Info severity. Source and target are set
            // once here and apply to all later events.
            m_ActivityLogger = activityLoggerFactory(EventSeverityType.Info);
            m_ActivityLogger.AssignSource(EventSourceType.User, Resources.SAMLAuthenticationActivitySource);
            m_ActivityLogger.AssignTarget(EventTargetTypes.Process, Resources.AuthenticationTarget);
        }

        /// <summary>
        /// Log the given SamlException within the context of the given HttpContext.
        /// Returns true to indicate logging is complete.
        /// </summary>
        public bool HandleError(HttpContextBase context, SamlCoreException samlException = null)
        {
            // The request id is read from the context so the logged event can be tied to the
            // failing request.
            return HandleError(RequestTracing.GetRequestUID(context), samlException);
        }

        public bool HandleError(string requestUID, SamlCoreException samlException = null)
        {
            //ignore logging for super admin. This covers the case of SAML login error from ESSO page.
            if (ActionsFactory.TenantActions.IsMultiTenantGlobal())
            {
                // Returning false tells the caller that no event was logged.
                return false;
            }

            m_ActivityLogger.LogEvent(EventCategory.SAMLAuthenticationFailure, GetEventReportParameterArray(requestUID, samlException));
            // The logger is flushed after each event so the failure is written before this method
            // returns.
            m_ActivityLogger.Flush();
            return true;
        }

        /// <summary>
        /// Assuming technical knowledge of the underlying SamlCoreException -> Exception -> AuthServicesException
        /// Assuming technical knowledge of the underlying Kentor.AuthServices message -> "cause" and return that text
        /// </summary>
        public string GetSamlCoreExceptionCauseMessage(SamlCoreException samlException)
        {
            if (samlException == null)
            {
                throw new ArgumentNullException("samlException");
            }

            // The loop looks one level ahead, so the outer SamlCoreException itself is never
            // matched. For SamlCoreException -> Exception -> AuthServicesException, the third
            // message is returned. The loop ends at the exception that has no inner one.
            for (Exception exception = samlException; exception.InnerException != null; exception = exception.InnerException)
            {
                // keep looking for the first nested authservices exception
                if (exception.InnerException is AuthServicesException)
                {
                    return exception.InnerException.Message;
                }
            }

            // if the SamlCoreException has no InnerException, then use the SamlCoreException message
            return samlException.InnerException == null
                ? samlException.Message
                : samlException.InnerException.Message;
        }

        /// <summary>
        /// Builds an array of EventReportParameters with the relevant event information.
        /// </summary>
        public EventReportParameter[] GetEventReportParameterArray(string requestUID, SamlCoreException samlException)
        {
            // Both entries are optional. A null exception or an empty request id leaves that entry
            // out, so the array can be empty. The message always comes before the request id.
            var eventReportParameterList = new List<EventReportParameter>();

            if (samlException != null)
            {
                eventReportParameterList.Add(GetSamlExceptionEventParameter(samlException));
            }

            if (!string.IsNullOrEmpty(requestUID))
            {
                eventReportParameterList.Add(GetRequestUIDEventParameter(requestUID));
            }

            return eventReportParameterList.ToArray();
        }

        private EventReportParameter GetSamlExceptionEventParameter(SamlCoreException samlException)
        {
            string exceptionMessage = GetSamlCoreExceptionCauseMessage(samlException);
            return GetEventReportParameter(EventParameterType.Message, exceptionMessage);
        }

        private EventReportParameter GetRequestUIDEventParameter(string requestUID)
        {
            return GetEventReportParameter(EventParameterType.RequestUID, requestUID);
        }

        private EventReportParameter GetEventReportParameter(int EventParameterTypeID, string value)
        {
            return new EventReportParameter
            {
                EventParameterTypeID = EventParameterTypeID,
                Value = value
            };
        }
    }
}
