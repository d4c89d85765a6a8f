using System;
using System.Web;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Records the history of objects: their creation, the changes of their properties and their deletion,
    /// by the operator signed in to the current request.
    /// </summary>
    public class ComplianceHistoryWriter
    {
        private readonly XpoSession m_Session;
        private readonly string m_ObjectType;

        public ComplianceHistoryWriter(XpoSession session, string objectType)
        {
            m_Session = session;
            m_ObjectType = objectType;
        }

        /// <summary>
        /// The login of the operator who makes the change.
        /// </summary>
        public static string OperatorLogin
        {
            get { return HttpContext.Current != null && HttpContext.Current.User != null ? HttpContext.Current.User.Identity.Name : Environment.UserName; }
        }

        public void Write(int objectID, string action, string propertyName = null, object oldValue = null, object newValue = null)
        {
            m_Session.Save(new ComplianceHistory
            {
                ObjectType = m_ObjectType,
                ObjectID = objectID,
                Action = action,
                PropertyName = propertyName,
                OldValue = oldValue == null ? null : Convert.ToString(oldValue),
                NewValue = newValue == null ? null : Convert.ToString(newValue),
                HistoryDate = DateTime.UtcNow,
                OperatorLogin = OperatorLogin
            });
        }
    }
}
