/*
 * Integration tests that run the worker once per action type against a local portal server, which
 * is fed from a per-test copy of the sample folder, then check the files, logs and settings the
 * worker leaves behind. Config gives each action its own folder under Root. Run executes one
 * DoAction on a background thread with a time limit. The server restarts on a fresh free port
 * whenever a test needs the documents offered again or a different page size. Parallel runs are
 * disabled because the tests share static state: ProxySettings.INI, the provider list,
 * TestProvider.Provided and files written next to the assembly.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using PortalServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cydavia.PortalClient.Tests
{
    /// <summary>
    /// Runs the worker against the portal stand-in, which serves a copy of stubs/PortalServer/sample:
    /// received 4711 (named by its mapping: xml with a transformation, pdf, csv, additional data, signature),
    /// received 4712 (unmapped names: xml, tif), sent 5001 (pdf).
    /// </summary>
    public class WorkerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own folder and never sees
        /// another's output; Dispose deletes it.
        /// </summary>
        readonly string Root = Path.Combine(Path.GetTempPath(), "pctest" + Guid.NewGuid().ToString("N"));
        readonly string Portal;
        /// <summary>
        /// Empty unless a test loads settings into it; the same object is the proxy configuration
        /// and the ini handed to each worker.
        /// </summary>
        readonly IniFile Ini = new IniFile();
        PortalServer Server;
        int Port;

        public WorkerTests()
        {
            Portal = Path.Combine(Root, "portal");
            foreach (string file in Directory.GetFiles("sample", "*", SearchOption.AllDirectories))
            {
                // Substring(7) drops the leading "sample" plus separator, so
                // sample/received/4711.zip becomes received/4711.zip under Portal.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Portal, file.Substring(7))));
                File.Copy(file, Path.Combine(Portal, file.Substring(7)));
            }
            ProxySettings.INI = Ini;
            // A page size of 50 is more than the sample holds, so lists fit on one page unless a
            // test restarts with a smaller size.
            StartPortal(50);
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Root, true);
        }

        void StartPortal(int pageSize)
        {
            // The old server is stopped first, so after a restart only the new port answers.
            if (Server != null)
                Server.Stop();
            Port = FreePort();
            Server = new PortalServer(Port, Portal, pageSize);
            Server.Start();
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port; the listener is closed at once so the
            // server can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>
        /// Settings with the login of the sample's account
        /// </summary>
        public static PortalSettings Account(string name, string server)
        {
            PortalSettings settings = new PortalSettings();
            settings.Name = name;
            settings.ServerName = server;
            settings.PortalName = "4711";
            settings.User = "kunde";
            settings.Password = "geheim";
            return settings;
        }

        PortalSettings Config(params FileAction.ActionType[] types)
        {
            // Every run logs to worker.log under Root, which Log reads back.
            PortalSettings config = Account("Test", "127.0.0.1:" + Port);
            config.EnableLogging = true;
            config.LogFile = Path.Combine(Root, "worker.log");
            foreach (FileAction.ActionType type in types)
            {
                FileAction action = new FileAction();
                action.Action = type;
                // The folder is named after the enum value, e.g. Root/Save, which is the same path
                // Target builds.
                action.TargetDirectory = Path.Combine(Root, type.ToString());
                Directory.CreateDirectory(action.TargetDirectory);
                config.Actions.Add(action);
            }
            return config;
        }

        Worker Run(PortalSettings config)
        {
            PortalSettingsFile dat = new PortalSettingsFile();
            dat.Settings.Add(config);
            Worker worker = new Worker(config, null, null, dat, Ini);
            bool done = false;
            // A background thread lets a hanging worker fail the test after 30 seconds instead of
            // blocking it, and keeps it from holding the test process open.
            Thread thread = new Thread(() => done = worker.DoAction());
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(30000), "the worker did not finish");
            // DoAction must return true even in runs whose list fails, as
            // ListErrorsAreLoggedAndSkipped relies on.
            Assert.True(done);
            worker.Timer.Stop();
            return worker;
        }

        string Target(FileAction.ActionType type, string file)
        {
            return Path.Combine(Path.Combine(Root, type.ToString()), file);
        }

        string Log()
        {
            return File.ReadAllText(Path.Combine(Root, "worker.log"));
        }

        [Fact]
        public void SaveStoresEachDocumentOfTheTarget()
        {
            Run(Config(FileAction.ActionType.Save));
            // Received documents are saved as <ID>.att, holding the portal's zip bytes unchanged.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Portal, "received/4711.zip")), File.ReadAllBytes(Target(FileAction.ActionType.Save, "4711.att")));
            Assert.True(File.Exists(Target(FileAction.ActionType.Save, "4712.att")));

            // Switching Target to Sent fetches 5001 into the same folder, hence three files in
            // all.
            PortalSettings sent = Config(FileAction.ActionType.Save);
            sent.Target = PortalSettings.UploadTargetType.Sent;
            Run(sent);
            Assert.True(File.Exists(Target(FileAction.ActionType.Save, "5001.att")));
            Assert.Equal(3, Directory.GetFiles(Path.Combine(Root, "Save")).Length);
        }

        [Fact]
        public void ExtractUnpacksTransformsAndUnpacksAdditionalData()
        {
            Run(Config(FileAction.ActionType.Extract));
            // 4711's files take their names from its mapping, and its additional data is unpacked
            // into a subfolder of its own.
            Assert.True(File.Exists(Target(FileAction.ActionType.Extract, "4711/Rechnung_4711.pdf")));
            Assert.Equal("Rechnung R-4711 ueber 119.00 EUR", File.ReadAllText(Target(FileAction.ActionType.Extract, "4711/4711.transxml")));
            Assert.True(File.Exists(Target(FileAction.ActionType.Extract, "4711/Anlagen_4711/Lieferschein_4711.txt")));
            // an empty transformation gives no transformed file
            Assert.True(File.Exists(Target(FileAction.ActionType.Extract, "4712/4712.tif")));
            Assert.False(File.Exists(Target(FileAction.ActionType.Extract, "4712/4712.transxml")));
        }

        [Fact]
        public void TransformAppliesTransformXsl()
        {
            PortalSettings config = Config(FileAction.ActionType.Transform);
            // The worker takes Transform.xsl from the action's own folder, and 4712, which has no
            // transformation of its own, is turned into text with it.
            File.Copy(Path.Combine(Portal, "Transform.xsl"), Target(FileAction.ActionType.Transform, "Transform.xsl"));
            Run(config);
            Assert.Equal("Rechnung R-4712 ueber 59.50 EUR", File.ReadAllText(Target(FileAction.ActionType.Transform, "4712.transxml")));
        }

        [Fact]
        public void ExecuteRunsExecBatWithIdAndZip()
        {
            PortalSettings config = Config(FileAction.ActionType.Execute);
            string exec = Target(FileAction.ActionType.Execute, "Exec.bat");
            // more output than a pipe holds
            File.WriteAllText(exec, "#!/bin/sh\necho \"$1 $2 $(ls $2)\" >> exec.log\nseq 1 40000\n");
            // The script has to be executable, so it is marked with chmod; the test needs sh and
            // chmod to be available.
            System.Diagnostics.Process.Start("chmod", "+x " + exec).WaitForExit();
            Run(config);
            // Each call gets the ID and the zip name as arguments. Because ls finds the zip and
            // exec.log lands in the target folder, the script runs in that folder with the zip
            // already there.
            Assert.Equal("4711 4711.att 4711.att\n4712 4712.att 4712.att\n", File.ReadAllText(Target(FileAction.ActionType.Execute, "exec.log")));
            // The last lines of the 40000-line output must appear in the log, followed by a quote,
            // so the output has to be read through to its end.
            Assert.Contains("\n39999\n40000\n\"", Log());
        }

        [Fact]
        public void B2BPutsAMailIntoThePickupFolderThroughTheProxy()
        {
            PortalSettings config = Config(FileAction.ActionType.B2B);
            // This server name doesn't point at the local server, so the run only succeeds when
            // its requests go through the proxy configured next.
            config.ServerName = "portal.example";
            // Loaded into the same IniFile that ProxySettings.INI refers to, so the proxy is the
            // local server on Port.
            Ini.LoadFromString("UseHttpProxy=true\nHttpProxy=true\nHttpProxyAddr=127.0.0.1\nHttpProxyPort=" + Port);
            Run(config);
            string[] mails = Directory.GetFiles(Path.Combine(Root, "B2B"), "*.eml");
            // One mail per received document, 4711 and 4712.
            Assert.Equal(2, mails.Length);
            string mail = File.ReadAllText(mails[0]) + File.ReadAllText(mails[1]);
            Assert.Contains("From: 4711@portal.example", mail);
            Assert.Contains("4711.zip", mail);
            Assert.Contains("4712.zip", mail);
        }

        [Fact]
        public void BWAppendsStandardXslOutputToStandardDta()
        {
            PortalSettings config = Config(FileAction.ActionType.BW);
            File.Copy(Path.Combine(Portal, "Transform.xsl"), Target(FileAction.ActionType.BW, "Standard.xsl"));
            // Existing content must be kept, because the output is appended.
            File.WriteAllText(Target(FileAction.ActionType.BW, "Standard.dta"), "alt;");
            Run(config);
            Assert.Equal("alt;\uFEFFRechnung R-4711 ueber 119.00 EUR\uFEFFRechnung R-4712 ueber 59.50 EUR", File.ReadAllText(Target(FileAction.ActionType.BW, "Standard.dta"), new UTF8Encoding(false)));
            // Working copies placed in the temp folder must be gone after the run.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "4711.att")));
        }

        [Fact]
        public void ArchivWritesPdfTxtAndInfWithTheSerial()
        {
            string ini = Path.Combine(IsolatedFileSystem.AssemblyPath, "maxxARCHIV.ini");
            // The ini is written next to the assembly, where the worker reads the serial; finally
            // deletes it so other tests don't pick it up.
            File.WriteAllText(ini, "ABCDE-12345-FGHIJ-67890\n");
            try
            {
                Run(Config(FileAction.ActionType.Archiv));
            }
            finally
            {
                File.Delete(ini);
            }
            string bw = "bwB52340B4DE4566B804C9880AA0B4AF5F"; // MD5 of 4711
            Assert.StartsWith("%PDF", File.ReadAllText(Target(FileAction.ActionType.Archiv, bw + ".pdf")));
            Assert.Equal("119.00\nLieferant GmbH\n2026-12-01\n4711\nR-4711\nK-100\nRechnung\nSchrauben M4\nMuttern M4", File.ReadAllText(Target(FileAction.ActionType.Archiv, bw + ".txt")));
            string inf = File.ReadAllText(Target(FileAction.ActionType.Archiv, bw + ".inf"));
            // The serial appears without its dashes.
            Assert.Contains("õscõABCDE12345FGHIJ67890õ", inf);
            // The CSV is referenced by its path in the temp folder, inside square brackets.
            Assert.Contains("õ04õ[" + Path.Combine(Path.GetTempPath(), "Rechnung_4711.csv") + "]", inf);
            // The temporary extraction folder is removed after the run.
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "Rechnung_4711.zip")));

            // without a valid serial the demo serial is used
            StartPortal(50);
            // A restarted server offers the documents as new again, which a running server doesn't
            // once they are fetched (see the paging test). The second run therefore writes the
            // files again, this time with "kurz", which is too short to be a valid serial.
            File.WriteAllText(ini, "kurz\n");
            try
            {
                Run(Config(FileAction.ActionType.Archiv));
            }
            finally
            {
                File.Delete(ini);
            }
            Assert.Contains("õscõ11111111111111111111õ", File.ReadAllText(Target(FileAction.ActionType.Archiv, bw + ".inf")));
        }

        [Fact]
        public void InoxisionWritesThePlaceholderWhenThereIsNoPdf()
        {
            Run(Config(FileAction.ActionType.Inoxision));
            string bw = "bwBD294168A234D75851D6F26F02723AB1"; // MD5 of 4712
            byte[] pdf = File.ReadAllBytes(Target(FileAction.ActionType.Inoxision, bw + ".pdf"));
            // 4712 has only a TIFF, so the .pdf file starts with II*, the little-endian TIFF
            // signature, rather than %PDF.
            Assert.Equal("II*", Encoding.ASCII.GetString(pdf, 0, 3));
            string inf = File.ReadAllText(Target(FileAction.ActionType.Inoxision, bw + ".inf"));
            Assert.Contains("õdnõBeleg 4712õ", inf);
            // No serial entry is written for this action.
            Assert.DoesNotContain("õscõ", inf);
        }

        [Fact]
        public void ExternalHandsEachFileToItsProvider()
        {
            // Register adds the provider only once across tests, and Provided is static, so it is
            // emptied before this run.
            TestProvider.Register();
            TestProvider.Provided.Clear();
            PortalSettings config = Config();
            FileAction action = new FileAction();
            action.Action = FileAction.ActionType.External;
            action.ProviderGUID = "{7E57-0001}";
            // With Root as the settings, the provider writes 4711.zip and the 4711 folder directly
            // under Root.
            action.ProviderSettings = Root;
            config.Actions.Add(action);
            // An action naming an unregistered provider is logged and skipped, and the run still
            // finishes.
            FileAction unknown = new FileAction();
            unknown.Action = FileAction.ActionType.External;
            unknown.ProviderGUID = "{UNBEKANNT}";
            config.Actions.Add(unknown);
            Run(config);
            Assert.True(File.Exists(Path.Combine(Root, "4711/Rechnung_4711.pdf")));
            // The first entry is 4711's ID followed by the stylesheet taken from its XML.
            Assert.StartsWith("4711:<xsl:stylesheet", TestProvider.Provided[0]);
            Assert.Contains("Unknown provider: {UNBEKANNT}", Log());
        }

        string Saved(PortalSettings config)
        {
            // Each call restarts the server so that all documents are offered again, and clears
            // Save so that only this run's files are counted.
            StartPortal(50);
            config.ServerName = "127.0.0.1:" + Port;
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "Save")))
                File.Delete(file);
            Run(config);
            string[] saved = Directory.GetFiles(Path.Combine(Root, "Save"));
            for (int i = 0; i < saved.Length; i++)
                saved[i] = Path.GetFileNameWithoutExtension(saved[i]);
            Array.Sort(saved);
            // Sorted names joined by commas, e.g. "4711,4712,4713".
            return String.Join(",", saved);
        }

        [Fact]
        public void NeedSettingsFilterTheDocuments()
        {
            // 4713: a TIFF with an invalid signature and no XML
            File.Copy(Path.Combine(Portal, "received/4712.zip"), Path.Combine(Portal, "received/4713.zip"));
            // 4713 reuses 4712's zip, but its ini declares a signature that isn't valid and lists
            // only a TIFF.
            File.WriteAllText(Path.Combine(Portal, "received/4713.ini"), "signature=1\nsignaturevalid=0\natt=4713.zip\ntif=4713.tif\n");
            PortalSettings config = Config(FileAction.ActionType.Save);
            Assert.Equal("4711,4712,4713", Saved(config));
            config.NeedSignatureCheck = true;
            // Checking signatures on its own removes nothing.
            Assert.Equal("4711,4712,4713", Saved(config));
            config.NeedSignature = true;
            // Requiring a signature together with the check keeps only 4711, the one with a valid
            // signature.
            Assert.Equal("4711", Saved(config));
            config.NeedSignatureCheck = false;
            // Without the check, 4713's invalid signature still counts as a signature.
            Assert.Equal("4711,4713", Saved(config));
            config.NeedSignature = false;
            config.NeedTIFF = true;
            // Requiring TIFF keeps 4712 and 4713; also requiring XML then drops 4713, which has
            // none.
            Assert.Equal("4712,4713", Saved(config));
            config.NeedXML = true;
            Assert.Equal("4712", Saved(config));
            config.NeedTIFF = config.NeedXML = false;
            config.NeedPDF = true;
            Assert.Equal("4711", Saved(config));
            config.NeedPDF = false;
            config.NeedCSV = true;
            Assert.Equal("4711", Saved(config));
        }

        [Fact]
        public void ListsArePagedAndDownloadEverythingIsSavedOffAfterTheLastPage()
        {
            // With a page size of 1, the worker has to fetch the two received documents over
            // several list requests.
            StartPortal(1);
            Worker worker = Run(Config(FileAction.ActionType.Save));
            // MoreAvailable is false once the last page has been read.
            Assert.False(worker.MoreAvailable);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Root, "Save")).Length);
            // nothing new is left
            Directory.Delete(Path.Combine(Root, "Save"), true);
            // The same server now offers nothing new, so nothing is saved.
            Run(Config(FileAction.ActionType.Save));
            Assert.Empty(Directory.GetFiles(Path.Combine(Root, "Save")));

            // everything, page by page
            string datfile = Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.dat");
            // DownloadEverything fetches the already downloaded documents again. It is then
            // switched off both in the settings object and in pc.dat next to the assembly, and
            // pc.dat is deleted so other tests start without it.
            PortalSettings config = Config(FileAction.ActionType.Save);
            config.DownloadEverything = true;
            worker = Run(config);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Root, "Save")).Length);
            Assert.False(config.DownloadEverything);
            Assert.Equal(0, worker.FileCounter);
            Assert.False(((PortalSettingsFile)PortalSettingsFile.Load(datfile)).Settings[0].DownloadEverything);
            File.Delete(datfile);
        }

        [Fact]
        public void ListErrorsAreLoggedAndSkipped()
        {
            PortalSettings config = Config(FileAction.ActionType.Save);
            // A wrong password makes the login fail; the error goes to the log and the run still
            // returns true.
            config.Password = "falsch";
            Run(config);
            Assert.Contains("Error receiving file list: Anmeldung fehlgeschlagen", Log());

            // a reply of one line, then a list with a line that is no base64 and one of an old version,
            // then a list that announces more, after which none are left or the list fails (null: an HTTP error)
            string old = Convert.ToBase64String(Encoding.UTF8.GetBytes("4711\n2026-12-01\nR-4711"));
            // A list holding one record of exactly 15 lines, the last but one being the base64 of
            // its ini.
            string more = "0\n2\n" + Convert.ToBase64String(Encoding.UTF8.GetBytes("4711\n2026-12-01\nR-4711\nLieferant GmbH\nRechnung\n119.00\nK-100\n0\n0\n0\n0\n0\n0\n" + Convert.ToBase64String(Encoding.UTF8.GetBytes("att=4711.zip")) + "\n0")) + "\n";
            foreach (string[] replies in new string[][] { new string[] { "kaputt" }, new string[] { "0\n2\n!kein base64!\n" + old + "\n" }, new string[] { more, "", "0\n0\n" }, new string[] { more, "", null } })
            {
                // The server is stopped so that an HttpListener can take its port and answer with
                // the scripted replies.
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                Server.Stop();
                listener.Start();
                // each request gets the next reply, the last one again and again
                Queue<string> queue = new Queue<string>(replies);
                AsyncCallback answer = null;
                answer = result =>
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.EndGetContext(result);
                    }
                    catch (ObjectDisposedException)
                    {
                        // EndGetContext throws once the listener is closed after the run, and the
                        // callback then stops instead of waiting again.
                        return;
                    }
                    // Takes the next reply until only one remains, then repeats that one, e.g.
                    // more, "", and then "0\n0\n" for every later request.
                    string reply = queue.Count > 1 ? queue.Dequeue() : queue.Peek();
                    if (reply == null)
                        context.Response.StatusCode = 500;
                    else
                    {
                        byte[] data = Encoding.UTF8.GetBytes(reply);
                        context.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    context.Response.Close();
                    // Waits for the next request, so the listener keeps answering for the whole
                    // run.
                    listener.BeginGetContext(answer, null);
                };
                listener.BeginGetContext(answer, null);
                Worker worker = Run(Config(FileAction.ActionType.Save));
                listener.Close();
                // Whatever the replies, the worker ends with no more pages pending.
                Assert.False(worker.MoreAvailable);
            }
            Assert.Contains("Invalid server response format", Log());
            Assert.Contains("WARNING: Could not decode file informations: !kein base64!", Log());
            // The old-style record has 3 lines against the 15 required.
            Assert.Contains("Awaiting a minimum of 15 properties, 3 received", Log());
            // None of these runs saves a document.
            Assert.Empty(Directory.GetFiles(Path.Combine(Root, "Save")));
        }
    }
}
