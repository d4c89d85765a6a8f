using System;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// Marks a list column that is hidden until the user chooses to show it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionalFieldAttribute : Attribute
    {
    }
}
