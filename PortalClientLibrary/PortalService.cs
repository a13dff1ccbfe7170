/*
 * Runs as a Windows service that keeps one Worker per enabled job listed in pc.dat beside the
 * assembly. OnStart loads PortalClient.ini and calls LoadConfig to start workers, and a 10-second
 * timer calls LoadConfig again to pick up added or disabled jobs. When a worker raises OnDone, its
 * job is looked up in the freshly reloaded file and, if still enabled, a new Worker runs it, so
 * each job loops until disabled or stopped. The Workers list, the Reloading and Stopping flags and
 * the static INI, DAT and LOG are shared by timer ticks, worker callbacks and service control
 * calls; THREADLOCK serialises LoadConfig and the restart in worker_OnDone.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Timers;
using System.IO;

using cydavia.PortalClient;

namespace cydavia.PortalClient
{
    public class PortalService : ServiceBase
    {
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
            components = new System.ComponentModel.Container();
            this.ServiceName = "PortalService";
        }

        #region Member Variables
        System.ComponentModel.IContainer components;
        /// <summary>
        /// Workers known to the service, at most one per job name because LoadConfig matches them
        /// with PortalSettings.Equals.
        /// </summary>
        List<Worker> Workers = new List<Worker>();
        System.Timers.Timer ConfigTimer = new System.Timers.Timer();
        /// <summary>
        /// Taken by LoadConfig and worker_OnDone around changes to Workers.
        /// </summary>
        readonly object THREADLOCK = new object();
        /// <summary>
        /// Set while LoadConfig runs; a caller that sees it waits instead of reloading.
        /// </summary>
        bool Reloading;
        /// <summary>
        /// Set for the length of OnStop so timer ticks, done callbacks and reloads do nothing while
        /// workers wind down.
        /// </summary>
        bool Stopping;

        /// <summary>
        /// Static so that the static MailError can reach the same log and INI.
        /// </summary>
        static EventLog LOG;        // Windows EventLog to write messages to
        static PortalSettingsFile DAT;     // file containing PortalServer configuration including jobs
        static IniFile INI;         // File containing miscellaneous settings including SMTP Mail settings etc.
        #endregion

        #region Constructors
        public PortalService(EventLog log, PortalSettingsFile dat, IniFile ini)
        {
            Logging.Write("Service initializing");
            // These are replaced later: OnStart reloads INI and LoadConfig replaces DAT.
            INI = ini;
            DAT = dat;
            LOG = log;

            Xceed.Zip.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";

            Logging.Log("Starting a new service instance", "Service");
            InitializeComponent();
            // Without a supplied log, the service's own EventLog is used.
            if (LOG == null)
                LOG = EventLog;

            //check for new configurations every 10 seconds
            ConfigTimer.Interval = 10000;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler can run
            // alongside worker callbacks.
            ConfigTimer.Elapsed += new ElapsedEventHandler(ConfigTimer_Elapsed);
        }
        #endregion

        protected override void OnStart(string[] args)
        {
            Logging.Write("Starting service");
            Logging.Log("Starting service", "Service");

            Logging.Write("Loading INI file");
            // Loaded fresh on every start and handed to ProxySettings so that MailTools reads the
            // same settings.
            INI = new IniFile(Path.Combine(IsolatedFileSystem.AssemblyPath, "PortalClient.ini"), true);
            ProxySettings.INI = INI;

            // A start begins with no workers; LoadConfig then creates one for each enabled job.
            Workers.Clear();

            LoadConfig();
            ConfigTimer.Start();
        }

        protected override void OnStop()
        {
            Logging.Log("Stopping service", "Service");
            ConfigTimer.Stop();
            // Set before interrupting so that a worker finishing now is not restarted by
            // worker_OnDone.
            Stopping = true;
            // Every worker is first told to stop and only the second loop waits, so all of them
            // wind down together rather than one after another.
            foreach (Worker worker in Workers)
            {
                if (worker.Timer.Enabled)
                    worker.Timer.Stop();
                if (!worker.Interrupt)
                {
                    Logging.Log("Interrupting " + worker.Config.Name, "Service");
                    worker.Interrupt = true;
                }
            }
            foreach (Worker worker in Workers)
            {
                if (worker.Running)
                {
                    Logging.Log("Waiting for " + worker.Config.Name + " to finish", "Service");
                    // Polls every 100 ms, with no time limit, until the worker reports it is no
                    // longer running.
                    while (worker.Running)
                        Thread.Sleep(100);
                }
            }
            Logging.Log("Service stopped", "Service");
            // Reset so that a later OnStart works normally.
            Stopping = false;
        }

        private void worker_OnDone(Worker worker)
        {
            Logging.Log("Worker " + worker.Config.Name + " has been finished", "Service");
            if (Stopping)
                return;

            //reload configuration
            LoadConfig();

            // LoadConfig ran while the finished worker was still in Workers, so it matched that
            // worker by name and started no second one for the same job.
            lock (THREADLOCK)
            {
                Workers.Remove(worker);
                // The job is looked up in the just-reloaded DAT, so the new Worker gets current
                // settings; a job that was removed or disabled is not restarted.
                PortalSettings config = DAT.GetSettingsByName(worker.Config.Name);
                if (config != null && config.Enabled)
                {
                    worker = new Worker(config, this, LOG, DAT, INI);
                    Logging.Log("Running " + worker.Config.Name + " again", "Service");
                    Workers.Add(worker);
                    worker.OnDone += new Worker.DoneDelegate(worker_OnDone);
                    worker.Work();
                }
            }
        }

        private void ConfigTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped during the reload so ticks cannot pile up; it is restarted only when the
            // service is not stopping.
            ConfigTimer.Stop();
            if (Stopping)
                return;

            LoadConfig();

            ConfigTimer.Start();
        }

        /// <summary>
        /// Loads/reloads the files from disk.
        /// </summary>
        private void LoadConfig()
        {
            lock (THREADLOCK)
            {
                // During a reload or a stop, the call waits while Reloading is set and then
                // returns without loading.
                if (Reloading || Stopping)
                {
                    while (Reloading)
                        Thread.Sleep(100);
                    return;
                }

                Logging.Write("Reloading configuration");
                Reloading = true;

                try
                {
                    if (File.Exists(Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.dat")))
                    {
                        //we got a configuration
                        DAT = (PortalSettingsFile)PortalSettingsFile.Load(Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.dat"));

                        // Jobs are matched to workers by name. A match that is now disabled is
                        // stopped, awaited and removed, and an enabled job with no match gets a
                        // new worker.
                        foreach (PortalSettings settings in DAT.Settings)
                        {
                            bool add = true;
                            foreach (Worker worker in Workers)
                            {
                                //add/remove new or old workers
                                if (worker.Config.Equals(settings))
                                {
                                    add = false;
                                    if (!settings.Enabled)
                                    {
                                        if (worker.Timer.Enabled)
                                            worker.Timer.Stop();
                                        if (worker.Running)
                                        {
                                            Logging.Log("Interrupting " + worker.Config.Name, "Service");
                                            worker.Interrupt = true;
                                            while (worker.Running)
                                                Thread.Sleep(100);
                                        }
                                        Workers.Remove(worker);
                                    }
                                    // Leaving the inner loop is also required after
                                    // Workers.Remove, since continuing to enumerate a modified
                                    // List throws.
                                    break;
                                }
                            }

                            if (add && settings.Enabled)
                            {
                                Worker worker = new Worker(settings, this, LOG, DAT, INI);
                                Logging.Log("Adding " + worker.Config.Name, "Service");
                                Workers.Add(worker);
                                worker.OnDone += new Worker.DoneDelegate(worker_OnDone);
                                worker.Work();
                            }
                        }
                    }
                    else
                    {
                        // With pc.dat gone, every worker is interrupted first and then awaited, as
                        // in OnStop, and the list is cleared.
                        if (Workers.Count > 0)
                        {
                            //we should stop working 'cause theres no configuration anymore
                            foreach (Worker worker in Workers)
                            {
                                if (worker.Timer.Enabled)
                                    worker.Timer.Stop();
                                if (worker.Running)
                                {
                                    Logging.Log("Interrupting " + worker.Config.Name, "Service");
                                    worker.Interrupt = true;
                                }
                            }
                            foreach (Worker worker in Workers)
                            {
                                if (worker.Running)
                                {
                                    Logging.Log("Waiting for " + worker.Config.Name + " to finish", "Service");
                                    while (worker.Running)
                                        Thread.Sleep(100);
                                }
                            }
                            Workers.Clear();
                        }
                    }
                }
                catch (Exception err)
                {
                    Logging.Log("Error loading configuration: " + err.Message, "Service");
                    Logging.Write(err.ToString());
                    // The error is logged and mailed if configured, then written to the event log
                    // unless DisableEventLog is "1"; a failure of that write is ignored.
                    MailError(err.ToString());
                    if (INI["DisableEventLog"] != "1")
                        try { EventLog.WriteEntry("Loading configuration from \"" + Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.dat") + "\" failed: " + err.ToString(), EventLogEntryType.FailureAudit); }
                        catch { }
                }
                finally
                {
                    // Cleared on every path so later reloads are not blocked.
                    Reloading = false;
                }
            }
        }

        /// <summary>
        /// Sends an E-Mail.
        /// </summary>
        /// <param name="error">Contents of the E-Mail</param>
        public static void MailError(string error)
        {
            // Nothing is sent unless INI is loaded and ErrorMail is exactly "1"; if sending fails,
            // a warning goes to the event log unless DisableEventLog is "1".
            if (INI != null && INI["ErrorMail"] == "1")
                if (!MailTools.SendMail(INI["SMTPSender"], INI["SMTPRecipient"], INI["SMTPSubject"], error))
                    if (INI["DisableEventLog"] != "1")
                        try { LOG.WriteEntry("Could not send error per mail: " + error, EventLogEntryType.Warning); }
                        catch { }
        }
    }
}
