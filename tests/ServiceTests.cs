using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PortalServerStandIn;
using Xunit;

namespace cydavia.PortalClient.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void InstallRunsTheInstallerThroughInstallUtil()
        {
            // the InstallUtil.exe stand-in lies in the test folder
            ProcessStartInfo start = new ProcessStartInfo("mono", "PortalClientService.exe /i");
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["PATH"] = AppDomain.CurrentDomain.BaseDirectory + ":" + Environment.GetEnvironmentVariable("PATH");
            using (Process service = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child process from blocking on a
                // full pipe.
                string output = service.StandardOutput.ReadToEnd();
                service.WaitForExit();
                Assert.Equal(0, service.ExitCode);
                Assert.Contains("OnAfterInstall", output);
            }
        }

        [Fact]
        public void ServiceRunsItsWorkersUnderMonoServiceUntilStopped()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string target = Path.Combine(Path.GetTempPath(), "pcservice" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(target);
            int port = WorkerTests.FreePort();
            PortalServer server = new PortalServer(port, Path.Combine(folder, "sample"), 50);
            server.Start();

            PortalSettings settings = WorkerTests.Account("Dienst", "127.0.0.1:" + port);
            settings.Enabled = true;
            FileAction action = new FileAction();
            action.TargetDirectory = target;
            settings.Actions.Add(action);
            PortalSettingsFile dat = new PortalSettingsFile();
            dat.Settings.Add(settings);
            dat.Save(Path.Combine(folder, "pc.dat"));
            string log = Path.Combine(folder, "pc.log");
            // Removing the old log makes the checks after the run read only this run's entries.
            File.Delete(log);
            string lockfile = Path.Combine(target, "service.lock");
            bool ended = false;
            try
            {
                // mono-service returns once the service is running in the background, and the
                // finally block reads that service's process id from the lock file.
                Process.Start("mono-service", "-l:" + lockfile + " -d:" + folder + " PortalClientService.exe").WaitForExit();
                // Polls at most 100 times 100 ms, about 10 seconds, for the two attachments.
                for (int i = 0; i < 100 && Directory.GetFiles(target, "*.att").Length < 2; i++)
                    Thread.Sleep(100);
                Assert.Equal(2, Directory.GetFiles(target, "*.att").Length);
            }
            finally
            {
                string pid = File.ReadAllText(lockfile).Trim();
                // kill without a signal sends SIGTERM, which lets the service log its stop; if the
                // lock file is still there after about 10 more seconds, kill -9 ends the process.
                Process.Start("kill", pid).WaitForExit();
                // mono-service deletes its lock file when the service has ended; one that does not end is killed
                for (int i = 0; i < 100 && File.Exists(lockfile); i++)
                    Thread.Sleep(100);
                ended = !File.Exists(lockfile);
                if (!ended)
                    Process.Start("kill", "-9 " + pid).WaitForExit();
                server.Stop();
                File.Delete(Path.Combine(folder, "pc.dat"));
                Directory.Delete(target, true);
            }
            // Checked after the cleanup, so the log also holds the stop message written while the
            // service ended.
            Assert.Contains("Starting service", File.ReadAllText(log));
            Assert.Contains("Service stopped", File.ReadAllText(log));
            Assert.True(ended, "the service did not end");
        }
    }
}
