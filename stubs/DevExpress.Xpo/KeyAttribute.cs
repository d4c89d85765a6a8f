// Replacement for DevExpress XPO (not served by any registry here): marks the key property of a
// persistent class; an auto-generated integer key is assigned when the object is first saved.
using System;

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class KeyAttribute : Attribute
    {
        public KeyAttribute()
        {
        }

        public KeyAttribute(bool autoGenerate)
        {
            AutoGenerate = autoGenerate;
        }

        public bool AutoGenerate { get; private set; }
    }
}
