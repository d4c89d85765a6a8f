namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>
    /// List of license types a property may contain.
    /// </summary>
    public enum LicenseAllocationAndExemptionPropertyTypes
    {
        /// <summary>
        /// Values are explicit. Existing members must keep their numbers, and new members need new
        /// numbers.
        /// </summary>
        InventoryDevice = 0,

        /// <summary>
        /// Value 1.
        /// </summary>
        User = 1,

        /// <summary>
        /// Value 2.
        /// </summary>
        Application = 2,

        /// <summary>
        /// Value 3.
        /// </summary>
        License = 3
    }
}
