// Stand-in for the paid Xceed Zip library, which no package registry here serves.
// It holds only the members that the Portal Client calls and reads zip files with
// System.IO.Compression. The licence key is only stored; nothing checks it.
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace Xceed.Zip
{
    using Xceed.FileSystem;

    public static class Licenser
    {
        /// <summary>
        /// Any key, or none at all, works in this stub. Xceed Zip instead throws a licence
        /// exception when a component is used without a valid key.
        /// </summary>
        public static string LicenseKey { get; set; }
    }

    /// <summary>
    /// A zip file on disk, read as a folder of files.
    /// </summary>
    public class ZipArchive
    {
        readonly AbstractFile _ZipFile;

        public ZipArchive(AbstractFile zipFile)
        {
            _ZipFile = zipFile;
        }

        public AbstractFile[] GetFiles(bool recursive, string filter)
        {
            Regex match = new Regex("^" + Regex.Escape(filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            using (System.IO.Compression.ZipArchive zip = ZipFile.OpenRead(_ZipFile.FullName))
            {
                var files = new System.Collections.Generic.List<AbstractFile>();
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    bool inFolder = entry.FullName.Replace('\\', '/').Contains("/");
                    if (entry.Name != "" && (recursive || !inFolder) && match.IsMatch(entry.Name))
                        files.Add(new ZippedFile(_ZipFile.FullName, entry.FullName));
                }
                return files.ToArray();
            }
        }
    }

    class ZippedFile : AbstractFile
    {
        readonly string _EntryName;

        public ZippedFile(string zipFile, string entryName) : base(zipFile)
        {
            _EntryName = entryName;
        }

        public override string Name
        {
            get { return Path.GetFileName(_EntryName.Replace('\\', '/')); }
        }

        public override void CopyTo(AbstractFile destination, bool replaceExistingFiles)
        {
            using (System.IO.Compression.ZipArchive zip = ZipFile.OpenRead(FullName))
                zip.GetEntry(_EntryName).ExtractToFile(destination.FullName, replaceExistingFiles);
        }
    }
}

namespace Xceed.FileSystem
{
    public abstract class AbstractFile
    {
        protected AbstractFile(string fullName)
        {
            FullName = Path.GetFullPath(fullName);
        }

        internal string FullName { get; private set; }

        public virtual string Name
        {
            get { return Path.GetFileName(FullName); }
        }

        public virtual void CopyTo(AbstractFile destination, bool replaceExistingFiles)
        {
            File.Copy(FullName, destination.FullName, replaceExistingFiles);
        }
    }

    public class DiskFile : AbstractFile
    {
        public DiskFile(string fullName) : base(fullName)
        {
        }
    }
}
