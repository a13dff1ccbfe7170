/*
 * Appends timestamped lines to text files beside the assembly. Log writes a tab-separated
 * timestamp, identifier and message to pc.log or to a given file. Write records debug text in
 * pcdebug.log.
 */
using System;
using System.IO;

namespace cydavia.PortalClient
{
    public static class Logging
    {
        public static void Write(string text)
        {
            try
            {
                // Debug output is written only when pcdebug.log already exists, so creating that
                // file turns it on; all errors here are ignored.
                if (File.Exists(Path.Combine(IsolatedFileSystem.AssemblyPath, "pcdebug.log")))
                {
                    StreamWriter sw = new StreamWriter(Path.Combine(IsolatedFileSystem.AssemblyPath, "pcdebug.log"), true);
                    sw.WriteLine(DateTime.Now.ToString() + "\t" + text);
                    sw.Close();
                }
            }
            catch
            { }
        }

        public static void Log(string text, string identifier)
        {
            Log(text, identifier, Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.log"));
        }

        public static void Log(string text, string identifier, string logfile)
        {
            try
            {
                StreamWriter sw = new StreamWriter(logfile, true);
                sw.WriteLine(DateTime.Now.ToString() + "\t" + identifier + "\t" + text);
                sw.Close();
            }
            catch (Exception ex)
            {
                // A failed log write goes to the debug log instead of being thrown.
                Write(ex.ToString());
            }
        }
    }
}
