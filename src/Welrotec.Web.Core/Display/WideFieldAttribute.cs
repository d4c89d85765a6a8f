using System;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// The width and the position of a field in the layout of an edit page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WideFieldAttribute : Attribute
    {
        public int Width { get; set; }

        public int Position { get; set; }
    }
}
