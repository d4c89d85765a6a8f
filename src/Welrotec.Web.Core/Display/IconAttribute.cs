using System;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// The icon shown beside a field or a tab.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IconAttribute : Attribute
    {
        public IconAttribute(Icons icon)
        {
            Icon = icon;
        }

        public Icons Icon { get; private set; }
    }
}
