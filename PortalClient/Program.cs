/*
 * Entry point of the configuration program. It either edits the proxy settings or opens the editor
 * for one download configuration, then writes the settings file back beside the assembly unless
 * the editor was cancelled.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;

namespace cydavia.PortalClient
{
    static class Program
    {
        public static PortalSettingsFile DAT = null;

        /// <summary>
        /// Edits the configuration named by the first argument, or a new one; /proxy edits the connection settings.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Loaded before the argument check, so the proxy editor started by /proxy has it set
            // too.
            ProxySettings.INI = new IniFile(Path.Combine(IsolatedFileSystem.AssemblyPath, "PortalClient.ini"), true);
            if (args.Length > 0 && args[0] == "/proxy")
            {
                Application.Run(new ProxySettings());
                return;
            }

            string datfile = Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.dat");
            DAT = File.Exists(datfile) ? (PortalSettingsFile)PortalSettingsFile.Load(datfile) : new PortalSettingsFile();
            // Without an argument settings is null, which makes the editor start a new
            // configuration whose data is later appended to the list.
            PortalSettings settings = args.Length > 0 ? DAT.GetSettingsByName(args[0]) : null;

            PortalSettingsEditor editor = new PortalSettingsEditor(settings, ServiceRunning());
            Application.Run(editor);
            if (editor.Cancel)
                return;
            if (settings == null)
                DAT.Settings.Add(editor.Data);
            DAT.Save(datfile);
        }

        /// <summary>
        /// Asks the service control manager for the service's status; only Running yields true, so
        /// stopped, paused or pending states all give false.
        /// </summary>
        static bool ServiceRunning()
        {
            try
            {
                using (ServiceController sc = new ServiceController("maxx PORTAL 2 Windows Client Service"))
                    return sc.Status == ServiceControllerStatus.Running;
            }
            catch
            {
                // the service is not installed, or there is no service control manager
                return false;
            }
        }
    }
}
