/*
 * Holds one term's fields as plain settable values, with nullable begin and end dates and a
 * ModifyState that records the kind of change. Its ModifyState comes from the general database
 * namespace, not the compliance one, and the adapter has no custom properties.
 */
using System;
using System.Collections.Generic;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// A term or condition of a contract, with its change, as a save of the contract writes it.
    /// </summary>
    public class TermAndConditionPropertyAdapter : PropertyAdapter
    {
        public TermAndConditionPropertyAdapter()
            : base(PropertyAdapterEnum.AdapterTypes.TermAndCondition)
        {
        }

        public int TermAndConditionID { get; set; }

        public int ContractID { get; set; }

        public int TermAndConditionTypeID { get; set; }

        public string Description { get; set; }

        public string Comments { get; set; }

        public string DocReference { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Stays at the enum's default value until a caller sets it.
        /// </summary>
        public DatabaseObject.ModifyStates ModifyState { get; set; }

        /// <summary>
        /// Returns null whatever is asked: there are no custom property names, and GetPropertyValue
        /// below likewise returns null for every name.
        /// </summary>
        public override IDictionary<string, string> GetCustomProperties()
        {
            return null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            return null;
        }
    }
}
