/*
 * Installs, uninstalls or runs a Windows service. Main reads its arguments. With "/i" or "/u" it
 * runs InstallUtil on this executable and returns that tool's exit code. Otherwise it starts a
 * one-second memory-flush timer and hands control to the service controller with a PortalService
 * built from the static LOG, DAT and INI fields. Nothing in this file assigns those fields, so
 * they are passed as they stand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Configuration.Install;
using System.ComponentModel;
using System.Timers;
using cydavia.PortalClientLibrary;

namespace cydavia.PortalClient
{
    /// <summary>
    /// RunInstaller(true) lets InstallUtil find and run this installer when it processes the
    /// assembly.
    /// </summary>
    [RunInstaller(true)]
    public class PortalClientServiceInstaller : Installer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public PortalClientServiceInstaller()
        {
            InitializeComponent();

            ServiceInstaller serviceInstaller = new ServiceInstaller();

            serviceInstaller.ServiceName = "maxx PORTAL 2 Windows Client Service";
            serviceInstaller.DisplayName = "maxx PORTAL 2 Windows Client Service";
            serviceInstaller.Description = "cydavia PORTAL DOWNLOAD Dienst zum Download von Belegen von einem cydavia PORTAL Server";
            // Automatic start makes the service start when the machine boots, without a manual
            // start.
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            base.Installers.Add(serviceInstaller);

            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            // With the LocalSystem account no credentials are needed, so Username and Password
            // stay null.
            processInstaller.Account = ServiceAccount.LocalSystem;
            processInstaller.Username = null;
            processInstaller.Password = null;

            base.Installers.Add(processInstaller);
        }
    }

    static class Program
    {
        static List<String> Arg = new List<string>();
        public static EventLog LOG = null;
        public static PortalSettingsFile DAT = null;
        public static IniFile INI = null;
        static System.Timers.Timer CosmeticsTimer = new System.Timers.Timer();

        static int Main(string[] args)
        {
            try
            {
                Logging.Write("Service coming up");
                foreach (String Para in args)
                {
                    Arg.Add(Para);
                }
                // Arguments are matched whole and case-sensitively by List.Contains. If both "/i"
                // and "/u" are given, install is checked first and wins.
                if (Arg.Contains("/i"))
                {
                    Logging.Write("Forced to install service");
                    Process pro = new Process();
                    pro.StartInfo.FileName = "InstallUtil.exe";
                    // InstallUtil.exe is named without a path, and the working directory is set to
                    // the runtime's own directory, where that tool ships.
                    pro.StartInfo.WorkingDirectory = RuntimeEnvironment.GetRuntimeDirectory();
                    // The executable path is quoted so that a folder name with spaces reaches
                    // InstallUtil as one argument.
                    pro.StartInfo.Arguments = "\"" + Path.Combine(IsolatedFileSystem.AssemblyPath, "PortalClientService.exe") + "\"";
                    pro.StartInfo.CreateNoWindow = true;
                    pro.Start();
                    pro.WaitForExit();
                    // The caller sees InstallUtil's exit code, so a failed install shows as a
                    // nonzero result.
                    return pro.ExitCode;
                }
                else if (Arg.Contains("/u"))
                {
                    Logging.Write("Forced to uninstall service");
                    Process pro = new Process();
                    pro.StartInfo.FileName = "InstallUtil.exe";
                    pro.StartInfo.WorkingDirectory = RuntimeEnvironment.GetRuntimeDirectory();
                    pro.StartInfo.Arguments = "/u \"" + Path.Combine(IsolatedFileSystem.AssemblyPath, "PortalClientService.exe") + "\"";
                    pro.StartInfo.CreateNoWindow = true;
                    pro.Start();
                    pro.WaitForExit();
                    return pro.ExitCode;
                }
                else
                {
                    // The timer must be started before ServiceBase.Run, because Run blocks until
                    // the service stops. Its ticks fire on thread-pool threads.
                    CosmeticsTimer = new System.Timers.Timer();
                    CosmeticsTimer.Interval = 1000;
                    CosmeticsTimer.Elapsed += new ElapsedEventHandler(CosmeticsTimer_Elapsed);
                    CosmeticsTimer.Start();
                    Logging.Write("Running service");
                    ServiceBase[] ServicesToRun = new ServiceBase[] { new PortalService(LOG, DAT, INI) };
                    ServiceBase.Run(ServicesToRun);
                }
            }
            catch (Exception ex)
            {
                // An exception with an empty message is not logged, and Main returns 0 for it.
                if (ex.Message != "")
                {
                    Logging.Write(ex.ToString());
                    // An error mail is sent only when there are no arguments, which is the case
                    // when the service controller starts the process.
                    if (Arg.Count == 0) PortalService.MailError(ex.ToString());
                    return 1;
                }
            }
            return 0;
        }

        static void CosmeticsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer during the flush keeps ticks from overlapping if a flush takes
            // longer than the one-second interval.
            CosmeticsTimer.Stop();
            Cosmetics.MemoryManagement.FlushMemory();
            CosmeticsTimer.Start();
        }
    }
}
