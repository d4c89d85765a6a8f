namespace Welrotec.Beacon.Data.OnPremise
{
    /// <summary>
    /// The names under which the inventory beacons report the statistics of their folders.
    /// </summary>
    public static class BeaconPropertyKeyNames
    {
        /// <summary>
        /// The number of files waiting in the folders of the template.
        /// </summary>
        public static string GetFileCountAttrName(string templateName)
        {
            return templateName + "FileCount";
        }

        /// <summary>
        /// The total size in bytes of the files waiting in the folders of the template.
        /// </summary>
        public static string GetTotalSizeAttrName(string templateName)
        {
            return templateName + "TotalSize";
        }

        /// <summary>
        /// The age in seconds of the oldest file waiting in the folders of the template.
        /// </summary>
        public static string GetMaxAgeAttrName(string templateName)
        {
            return templateName + "MaxAge";
        }
    }
}
