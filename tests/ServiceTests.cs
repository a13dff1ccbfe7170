using System;
using System.Diagnostics;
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
                string output = service.StandardOutput.ReadToEnd();
                service.WaitForExit();
                Assert.Equal(0, service.ExitCode);
                Assert.Contains("OnAfterInstall", output);
            }
        }
    }
}
