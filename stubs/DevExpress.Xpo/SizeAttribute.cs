// Replacement for DevExpress XPO's SizeAttribute (not served by any registry here): the length of a text column.
using System;

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class SizeAttribute : Attribute
    {
        /// <summary>
        /// The length of the column in characters; -1 stands for unlimited (MAX).
        /// </summary>
        public SizeAttribute(int size)
        {
            Size = size;
        }

        public int Size { get; private set; }
    }
}
