using System;
using Welrotec.Web.Core;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Helpers
{
    public static class BeaconPolicyHelper
    {
        #region Methods

        /// <summary>
        /// Checks if the PVU policy is enabled
        /// </summary>
        /// <param name="databaseLayer">The CMP database layer</param>
        /// <returns>True if the PVU policy is enabled, false if not.</returns>
        public static bool GetIsPvuModeEnabled(IComplianceDatabaseLayer databaseLayer)
        {
            // Null when the policy row does not exist.
            var policyStr = GetPropertyValue(databaseLayer, "BIBMPVUEnableScanning");

            bool isEnabled = false;
            // A missing row, or any text other than "true"/"false" (case-insensitive), leaves
            // isEnabled false. Unreadable values therefore mean disabled.
            Boolean.TryParse(policyStr, out isEnabled);

            return isEnabled;
        }

        /// <summary>
        /// Get the value of a Beacon policy setting.
        /// </summary>
        /// <param name="databaseLayer">Compliance database Layer.</param>
        /// <param name="policyName">Policy name</param>
        /// <returns>Policy value</returns>
        public static string GetPropertyValue(IComplianceDatabaseLayer databaseLayer, string policyName)
        {
            Ensure.ArgumentNotNull(nameof(databaseLayer), databaseLayer);
            Ensure.ArgumentNotEmpty(nameof(policyName), policyName);
            BeaconPolicyPropertyValue policyValue = databaseLayer.BeaconPolicyPropertyValue.GetByKeyName(policyName);
            // Returns null, not an empty string, when no row exists for the name.
            return policyValue?.Value;
        }

        /// <summary>
        /// Sets the value of a Beacon policy setting.
        /// </summary>
        /// <param name="databaseLayer">Compliance database Layer.</param>
        /// <param name="policyName">Policy name</param>
        /// <param name="policyValue">Policy value</param>
        /// <returns>The saved policy value</returns>
        public static BeaconPolicyPropertyValue SetPropertyValue(IComplianceDatabaseLayer databaseLayer, string policyName, string policyValue)
        {
            Ensure.ArgumentNotNull(nameof(databaseLayer), databaseLayer);
            Ensure.ArgumentNotEmpty(nameof(policyName), policyName);
            // Works as an upsert: an existing row has its value overwritten, otherwise a new row
            // is built, and both paths are saved.
            BeaconPolicyPropertyValue property = databaseLayer.BeaconPolicyPropertyValue.GetByKeyName(policyName);
            if (property == null)
            {
                property = new BeaconPolicyPropertyValue(policyName, policyValue);
            }
            else
            {
                property.Value = policyValue;
            }

            databaseLayer.BeaconPolicyPropertyValue.Save(property);
            return property;
        }

        /// <summary>
        /// Remove the value of a Beacon policy setting.
        /// </summary>
        /// <param name="databaseLayer">Compliance database Layer.</param>
        /// <param name="policyName">Policy name</param>
        public static void RemovePropertyValue(IComplianceDatabaseLayer databaseLayer, string policyName)
        {
            Ensure.ArgumentNotNull(nameof(databaseLayer), databaseLayer);
            Ensure.ArgumentNotEmpty(nameof(policyName), policyName);
            // The name is validated before any database call, so null or empty names throw instead
            // of removing nothing.
            databaseLayer.BeaconPolicyPropertyValue.RemoveByKeyName(policyName);
        }


        #endregion
    }
}
