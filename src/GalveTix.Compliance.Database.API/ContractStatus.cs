/*
 * Maps one contract status: a generated ID, a resource name and a default text.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A status of contracts.
    /// </summary>
    public class ContractStatus : DatabaseObject
    {
        /// <summary>
        /// Contract.ContractStatusID holds this ID and is nullable there.
        /// </summary>
        [Key(true)]
        public int ContractStatusID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
