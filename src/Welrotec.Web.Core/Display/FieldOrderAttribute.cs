using System;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// The place of a field among the fields of an edit page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FieldOrderAttribute : Attribute
    {
        public FieldOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }
}
