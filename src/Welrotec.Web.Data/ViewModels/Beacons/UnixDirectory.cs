namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A directory on Unix that the inventory agent scans for files, or leaves out.
    /// </summary>
    public class UnixDirectory : IPlatformDirectory
    {
        private static readonly UnixDirectory s_Root = new UnixDirectory("/");

        public UnixDirectory()
        {
        }

        public UnixDirectory(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The root of the platform's file system: a scan of everything.
        /// </summary>
        public static UnixDirectory Root
        {
            get { return s_Root; }
        }

        public string Name { get; set; }
    }
}
