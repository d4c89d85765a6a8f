// Replacement for DevExpress XPO (not served by any registry here): marks a class or member that maps to no
// table or column.
using System;

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class NonPersistentAttribute : Attribute
    {
    }
}
