using System;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// The value range of a field: its keys and display values, alternating.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValueRangeAttribute : Attribute
    {
        public ValueRangeAttribute(ValueRangeRenderMode renderMode)
        {
            RenderMode = renderMode;
        }

        public ValueRangeRenderMode RenderMode { get; private set; }

        public object[] DataSource { get; set; }
    }
}
