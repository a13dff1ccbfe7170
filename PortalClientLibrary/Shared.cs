/*
 * Holds a process-wide list of IOutputProvider instances found by scanning the OutputProvider
 * folder under IsolatedFileSystem.AssemblyPath. The static constructor fills it once, on first use
 * of Shared, and Provider hands out that same list.
 */
using System;
using System.IO;
using System.IO.Xceed;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.ServiceProcess;

namespace cydavia.PortalClient
{
    public static class Shared
    {
        static Shared()
        {
            LoadProvider();
        }

        private static List<IOutputProvider> _Provider = new List<IOutputProvider>();

        public static List<IOutputProvider> Provider
        {
            get { return Shared._Provider; }
        }

        /// <summary>
        /// Tries every file in the folder regardless of extension and appends an instance of each
        /// type that can be created and implements IOutputProvider. Calling this again adds new
        /// instances beside the existing ones, because the list is not cleared.
        /// </summary>
        public static void LoadProvider()
        {
            if (Directory.Exists(Path.Combine(IsolatedFileSystem.AssemblyPath, "OutputProvider")))
            {
                foreach (string dll in Directory.GetFiles(Path.Combine(IsolatedFileSystem.AssemblyPath, "OutputProvider")))
                {
                    try
                    {
                        // GetFiles returns paths that start with the searched folder; when that
                        // folder is rooted, Path.Combine returns its second argument, so this is
                        // dll itself.
                        Assembly a = Assembly.LoadFrom(Path.Combine(Path.Combine(IsolatedFileSystem.AssemblyPath, "OutputProvider"), dll));
                        foreach (Type t in a.GetTypes())
                        {
                            try
                            {
                                // Types without a public parameterless constructor throw
                                // MissingMethodException and are skipped silently, and types not
                                // implementing IOutputProvider give null and are skipped. Other
                                // errors are logged, and the scan goes on with the next type.
                                IOutputProvider inst = a.CreateInstance(t.ToString()) as IOutputProvider;

                                if (inst == null)
                                    continue;

                                Provider.Add(inst);
                            }
                            catch (System.MissingMethodException)
                            { }
                            catch (Exception ex)
                            {
                                Logging.Write(ex.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be loaded, or whose types cannot be listed, is logged
                        // by name and skipped.
                        Logging.Write("DLL \"" + dll + "\": " + ex.ToString());
                    }
                }
            }
        }
    }
}
