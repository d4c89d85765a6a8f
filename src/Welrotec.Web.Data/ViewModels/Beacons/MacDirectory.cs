namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A directory on Mac that the inventory agent scans for files, or leaves out.
    /// </summary>
    public class MacDirectory : IPlatformDirectory
    {
        private static readonly MacDirectory s_Root = new MacDirectory("/");

        public MacDirectory()
        {
        }

        public MacDirectory(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The root of the platform's file system: a scan of everything.
        /// </summary>
        public static MacDirectory Root
        {
            get { return s_Root; }
        }

        public string Name { get; set; }
    }
}
