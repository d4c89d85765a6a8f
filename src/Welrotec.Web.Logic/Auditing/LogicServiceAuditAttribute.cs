using System;

namespace Welrotec.Web.Logic.Auditing
{
    /// <summary>
    /// Marks a logic service whose calls are audited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class LogicServiceAuditAttribute : Attribute
    {
    }
}
