using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The directories that the inventory agent scans for files (or leaves out) on each platform.
    /// </summary>
    public class FileScanModel
    {
        public FileScanModel()
        {
            WindowsDirectories = new List<WindowsDirectory>();
            MacDirectories = new List<MacDirectory>();
            UnixDirectories = new List<UnixDirectory>();
        }

        public List<WindowsDirectory> WindowsDirectories { get; set; }

        public List<MacDirectory> MacDirectories { get; set; }

        public List<UnixDirectory> UnixDirectories { get; set; }

        public FileScanOption WindowsFileScanOption { get; set; }

        public FileScanOption MacFileScanOption { get; set; }

        public FileScanOption UnixFileScanOption { get; set; }

        /// <summary>
        /// Whether the file scan covers any directory on any platform.
        /// </summary>
        public bool IsFileScanEnabledForAnyPlatform
        {
            get { return WindowsFileScanOption != FileScanOption.None || MacFileScanOption != FileScanOption.None || UnixFileScanOption != FileScanOption.None; }
        }

        /// <summary>
        /// Gives each platform without directories its root, so that a new scan covers everything.
        /// </summary>
        public void AddDefaultRootIfDirectoryListIsEmpty()
        {
            AddIfEmpty(WindowsDirectories, WindowsDirectory.Root.Name);
            AddIfEmpty(MacDirectories, MacDirectory.Root.Name);
            AddIfEmpty(UnixDirectories, UnixDirectory.Root.Name);
        }

        /// <summary>
        /// Gives each platform without directories an empty line to fill in.
        /// </summary>
        public void AddDefaultIfDirectoryListIsEmpty()
        {
            AddIfEmpty(WindowsDirectories, string.Empty);
            AddIfEmpty(MacDirectories, string.Empty);
            AddIfEmpty(UnixDirectories, string.Empty);
        }

        private static void AddIfEmpty<T>(List<T> directories, string name) where T : IPlatformDirectory, new()
        {
            if (directories.Count == 0)
            {
                directories.Add(new T { Name = name });
            }
        }
    }
}
