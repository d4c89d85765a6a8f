using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a custom property of a contract.
    /// </summary>
    public class ContractPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int ContractPropertyValueID { get; set; }

        public int ContractID { get; set; }

        public int ContractPropertyID { get; set; }

        public string PropertyValue { get; set; }
    }
}
