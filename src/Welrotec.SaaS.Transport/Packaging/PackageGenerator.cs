using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;

namespace Welrotec.SaaS.Transport.Packaging
{
    /// <summary>
    /// Packs the files of a folder into one zip file.
    /// </summary>
    public class PackageGenerator
    {
        private readonly string m_SourceDirectory;
        private readonly string m_PackageName;
        private readonly ICollection<string> m_ExcludedFiles;

        /// <param name="sourceDirectory">The folder whose files are packed.</param>
        /// <param name="packageName">The zip file's name.</param>
        /// <param name="excludedFiles">Names of files to leave out; null leaves out none.</param>
        public PackageGenerator(string sourceDirectory, string packageName, ICollection<string> excludedFiles)
        {
            m_SourceDirectory = sourceDirectory;
            m_PackageName = packageName;
            m_ExcludedFiles = excludedFiles ?? new List<string>();
        }

        /// <summary>
        /// Writes the package into the output folder; its own zip file and the excluded files are left out.
        /// </summary>
        public string GeneratePackage(string outputDirectory, bool includeSubdirectories)
        {
            string packagePath = Path.Combine(outputDirectory, m_PackageName);
            var files = Directory.GetFiles(m_SourceDirectory, "*", includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                                 .Where(f => !string.Equals(Path.GetFullPath(f), Path.GetFullPath(packagePath))
                                             && !m_ExcludedFiles.Contains(Path.GetFileName(f)))
                                 .ToList();
            using (var zip = new ZipFile())
            {
                foreach (string file in files)
                {
                    string relativeFolder = Path.GetDirectoryName(file).Substring(m_SourceDirectory.TrimEnd(Path.DirectorySeparatorChar).Length).Trim(Path.DirectorySeparatorChar);
                    zip.AddFile(file, relativeFolder);
                }
                zip.Save(packagePath);
            }
            return packagePath;
        }
    }
}
