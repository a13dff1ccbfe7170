/*
 * Wraps the assembly's machine-scoped and user-scoped isolated storage behind create, read, delete
 * and existence helpers, with a userStore flag picking the store. Both stores are opened once,
 * when the class is first used. CreateFile and ReadFile return open streams that the caller must
 * close. AssemblyPath is separate from storage: it gives the folder of the running assembly, which
 * other classes use to place the INI, data and log files.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO.IsolatedStorage;
using System.IO;

namespace cydavia.PortalClient
{
    public static class IsolatedFileSystem
    {
        static IsolatedStorageFile _ISFM = IsolatedStorageFile.GetMachineStoreForAssembly();
        static IsolatedStorageFile _ISFU = IsolatedStorageFile.GetUserStoreForAssembly();

        public static string AssemblyPath
        {
            // Location is turned into a Uri and back to LocalPath, then normalised by GetFullPath,
            // giving a plain directory path.
            get { return Path.GetFullPath(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().Location).LocalPath)); }
        }

        public static bool DeleteFile(string file, bool userStore)
        {
            // A missing file reports false without touching the store; a failed delete is shown in
            // a message box and also reports false.
            if (!FileExists(file, userStore))
                return false;

            try
            {
                if (userStore)
                    ISFU.DeleteFile(file);
                else
                    ISFM.DeleteFile(file);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public static Stream CreateFile(string file, bool userStore)
        {
            // Deleting first lets FileMode.CreateNew succeed when the file already exists, so the
            // caller gets a new empty file.
            DeleteFile(file, userStore);
            return new IsolatedStorageFileStream(file, FileMode.CreateNew, userStore ? ISFU : ISFM);
        }

        public static Stream ReadFile(string file, bool userStore, bool createMissing)
        {
            try
            {
                // With createMissing, an empty file is made and closed first so the Open below
                // finds it; any failure returns null rather than throwing.
                if (createMissing && !FileExists(file, userStore))
                    CreateFile(file, userStore).Close();

                return new IsolatedStorageFileStream(file, FileMode.Open, userStore ? ISFU : ISFM);
            }
            catch
            {
                return null;
            }
        }

        public static bool FileExists(string file, bool userStore)
        {
            // GetFileNames treats the name as a search pattern, so a name with wildcards counts as
            // existing when any file matches it.
            if (userStore)
                return ISFU.GetFileNames(file).Length > 0;
            else
                return ISFM.GetFileNames(file).Length > 0;
        }

        public static bool RemoveStore(bool userStore)
        {
            try
            {
                // Removes the whole store with all its files, not a single file.
                if (userStore)
                    ISFU.Remove();
                else
                    ISFM.Remove();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static IsolatedStorageFile ISFM
        {
            get { return _ISFM; }
        }

        public static IsolatedStorageFile ISFU
        {
            get { return _ISFU; }
        }
    }
}
