namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Constants of the core compliance logic.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The activity types of the tasks that the compliance engine runs (ActivityTypeID).
        /// </summary>
        public enum GalveTixActivityType
        {
            NORMALISATION = 1,
            POST_CODE_HOOK = 2,
            GET_AQUISITION_UPDATES = 3,
            PROC_DRMAP_MATCHING = 4,
            PROC_EFFECTIVE_LICENSES = 5,
            PROC_PACAGGREGATED_TABLES = 6,
            APP_REC_ALL_REASSIGN_SUITES = 7,
            NORMALISATION_STATISTICS = 8
        }
    }
}
