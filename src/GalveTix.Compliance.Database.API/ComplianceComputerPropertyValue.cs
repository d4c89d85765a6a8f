/*
 * Holds one computer's value of one custom property, as text. ComplianceComputerTypePropertyID
 * names the property and ComplianceComputerID names the computer.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a computer's custom property.
    /// </summary>
    public class ComplianceComputerPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int ComplianceComputerPropertyValueID { get; set; }

        public int ComplianceComputerID { get; set; }

        public int ComplianceComputerTypePropertyID { get; set; }

        public string PropertyValue { get; set; }
    }
}
