using System;

namespace Galvetix.Compliance.Common.Spreadsheet
{
    /// <summary>
    /// Names the column header that a property is read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnHeaderAttribute : Attribute
    {
        public ColumnHeaderAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
