using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An alert raised about an object, such as a licence or a purchase order line: its type, the object, and the argument of its message.
    /// </summary>
    public class Alert : DatabaseObject
    {
        [Key(true)]
        public int AlertID { get; set; }

        public int AlertTypeID { get; set; }

        public int? SoftwareLicenseIDNullable { get; set; }

        public int? ContractIDNullable { get; set; }

        public int? PurchaseOrderDetailIDNullable { get; set; }

        public int? SoftwareTitleIDNullable { get; set; }

        /// <summary>
        /// The discovered device that the alert is about, where it is about one.
        /// </summary>
        public int? DeviceIDNullable { get; set; }

        /// <summary>
        /// The computer that the alert is about, where it is about one.
        /// </summary>
        public int? ComplianceComputerIDNullable { get; set; }

        /// <summary>
        /// The value that the placeholder of the alert type's message stands for, where it has one.
        /// </summary>
        public string MessageArgument { get; set; }

        public bool Ignored { get; set; }

        public DateTime CreationDate { get; set; }
    }
}
