namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A directory on Windows that the inventory agent scans for files, or leaves out.
    /// </summary>
    public class WindowsDirectory : IPlatformDirectory
    {
        private static readonly WindowsDirectory s_Root = new WindowsDirectory("$(SystemDrive)\\");

        public WindowsDirectory()
        {
        }

        public WindowsDirectory(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The root of the platform's file system: a scan of everything.
        /// </summary>
        public static WindowsDirectory Root
        {
            get { return s_Root; }
        }

        public string Name { get; set; }
    }
}
