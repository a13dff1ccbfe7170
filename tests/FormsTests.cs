/*
 * Runs the configuration program's forms through reflection: tests reach private controls with Get
 * and fire private click handlers with Call. WithForms hands each newly shown form to the next
 * step, so modal dialogs that Main or a handler opens can be filled in and closed. Each test
 * instance gets its own temporary folder and an empty configuration list in the program's static
 * DAT field. pc.dat and PortalClient.ini next to the assembly are shared between tests and are
 * deleted in Dispose, together with the editors that Editor showed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace cydavia.PortalClient.Tests
{
    /// <summary>
    /// Drives the configuration program's forms under Xvfb: each step handles the next form that opens.
    /// </summary>
    public class FormsTests : IDisposable
    {
        /// <summary>
        /// Controls and handlers of the forms are private fields and methods, so every lookup
        /// includes non-public, instance and static members.
        /// </summary>
        const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// The program class is looked up by name in the editor's assembly; its static DAT field
        /// and its Main method are reached only through reflection.
        /// </summary>
        static readonly Type Program = typeof(PortalSettingsEditor).Assembly.GetType("cydavia.PortalClient.Program");
        readonly string DatFile = Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.dat");
        readonly string IniFile = Path.Combine(IsolatedFileSystem.AssemblyPath, "PortalClient.ini");
        /// <summary>
        /// A fresh folder for each test class instance (xUnit builds one per test); Dispose removes
        /// it with its content.
        /// </summary>
        readonly string Root = Path.Combine(Path.GetTempPath(), "pcforms" + Guid.NewGuid().ToString("N"));

        public FormsTests()
        {
            Directory.CreateDirectory(Root);
            TestProvider.Register();
            // Replaces the program's configuration list with an empty one, so the editor's name
            // check sees only what a test adds, as the Save test does with Ausgang.
            Program.GetField("DAT").SetValue(null, new PortalSettingsFile());
        }

        /// <summary>
        /// Holds only the editors opened by Editor, which Dispose closes; forms that WithForms
        /// steps handle are closed by the steps themselves.
        /// </summary>
        readonly List<Form> Shown = new List<Form>();

        public void Dispose()
        {
            foreach (Form form in Shown)
                form.Close();
            // File.Delete does nothing for a missing file, so tests that never wrote pc.dat or the
            // ini still get through Dispose.
            File.Delete(DatFile);
            File.Delete(IniFile);
            Directory.Delete(Root, true);
        }

        static T Get<T>(object form, string field)
        {
            Type type = form.GetType();
            // Walks up the base types because the wanted field may be declared on a base class, as
            // with the dialog fields that Choose reads; a name that no type declares ends in a
            // NullReferenceException once BaseType gives null.
            while (type.GetField(field, ALL) == null)
                type = type.BaseType;
            return (T)type.GetField(field, ALL).GetValue(form);
        }

        static void Call(object form, string handler)
        {
            // Handlers get null for both sender and event args, so a handler called this way must
            // not read them.
            form.GetType().GetMethod(handler, ALL).Invoke(form, new object[] { null, null });
        }

        static void Main(params string[] args)
        {
            // params turns Main() into an empty argument array, the same as starting the program
            // with no arguments.
            Program.GetMethod("Main", ALL).Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Runs the action; each form that opens meanwhile goes to the next step
        /// </summary>
        static void WithForms(Action action, params Action<Form>[] steps)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            // Forms that were open before the action, such as an editor a test showed, are never
            // handed to a step.
            HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            // A Windows Forms timer ticks only while the thread pumps messages, so the steps run
            // while the action sits in a modal dialog's or Main's message loop; without such a
            // loop no step would ever run.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += (sender, e) =>
                {
                    // Takes the first visible form not yet handed out; once the queue is empty,
                    // later forms are left alone.
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !seen.Contains(f));
                    if (form != null && queue.Count > 0)
                    {
                        // Marking the form before its step runs keeps a later tick from handing it
                        // out again while the step pumps messages. Dequeuing also happens before
                        // the step runs, so during a nested WithForms inside the step the outer
                        // queue is already empty and the outer timer ignores the nested form.
                        seen.Add(form);
                        queue.Dequeue()(form);
                    }
                };
                timer.Start();
                action();
            }
            // Fails when fewer forms opened than steps were given, for example when the register
            // form's message never appeared.
            Assert.Empty(queue);
        }

        static void Choose(FileDialog dialog, string file)
        {
            // Types the path into the dialog's private file name box and clicks its open or save
            // button, as a user would.
            Get<ComboBox>(dialog, "fileNameComboBox").Text = file;
            Get<Button>(dialog, "openSaveButton").PerformClick();
        }

        static void EditAction(Form form, string label, string directory)
        {
            ComboBox choice = Get<ComboBox>(form, "iAction");
            // IndexOf gives -1 for a label that is not in the list, and that clears the selection
            // instead of failing.
            choice.SelectedIndex = choice.Items.IndexOf(label);
            Get<TextBox>(form, "iTargetDirectory").Text = directory;
            Call(form, "bOk_Click");
        }

        /// <summary>
        /// An editor on the screen at its actions, so that its list selects
        /// </summary>
        PortalSettingsEditor Editor(PortalSettings settings)
        {
            // false is the flag that, when true, disables saving and adding while the service
            // runs, as the Save test shows.
            PortalSettingsEditor editor = new PortalSettingsEditor(settings, false);
            editor.Show();
            Get<TabControl>(editor, "tabControl1").SelectedIndex = 3;
            Shown.Add(editor);
            return editor;
        }

        static PortalSettings Settings(string name)
        {
            // Adds three actions at indices 0 to 2: Save, Extract and BW, with targets /ziel/Save,
            // /ziel/Extract and /ziel/BW. The editor's list keys its items by these indices.
            PortalSettings settings = WorkerTests.Account(name, "portal.example");
            foreach (FileAction.ActionType type in new FileAction.ActionType[] { FileAction.ActionType.Save, FileAction.ActionType.Extract, FileAction.ActionType.BW })
            {
                FileAction action = new FileAction();
                action.Action = type;
                action.TargetDirectory = "/ziel/" + type;
                settings.Actions.Add(action);
            }
            return settings;
        }

        [Fact]
        public void NewConfigurationIsSavedIntoPcDat()
        {
            // Main without arguments opens an editor for a new configuration. The step fills it
            // in, adds one action through the nested action editor and saves, after which Main
            // returns and pc.dat can be read back.
            WithForms(() => Main(), editor =>
            {
                Get<TextBox>(editor, "iName").Text = "Eingang";
                Get<TextBox>(editor, "iPortal").Text = "4711";
                Get<TextBox>(editor, "iUser").Text = "kunde";
                Get<TextBox>(editor, "iPwd").Text = "geheim";
                Get<RadioButton>(editor, "rSent").Checked = true;
                WithForms(() => Call(editor, "bAdd_Click"), actionEditor => EditAction(actionEditor, "Testausgabe", ""));
                Get<Button>(editor, "iSave").PerformClick();
            });
            // The test never sets the server box or the interval, so portal.cydavia.example and
            // 360 are values the program fills in itself; the GUID belongs to the Testausgabe
            // provider that TestProvider.Register added.
            PortalSettings saved = ((PortalSettingsFile)PortalSettingsFile.Load(DatFile)).GetSettingsByName("Eingang");
            Assert.Equal("portal.cydavia.example", saved.ServerName);
            Assert.Equal("geheim", saved.Password);
            Assert.Equal(360, saved.Interval);
            Assert.Equal(PortalSettings.UploadTargetType.Sent, saved.Target);
            Assert.Equal("{7E57-0001}", saved.Actions.Single().ProviderGUID);
        }

        [Fact]
        public void ConfigurationOpenedByNameIsChangedOnSaveOnly()
        {
            PortalSettingsFile dat = new PortalSettingsFile();
            dat.Settings.Add(Settings("Eingang"));
            dat.Settings.Add(Settings("Ausgang"));
            dat.Save(DatFile);
            // Main with a configuration name opens that configuration: the first run saves a
            // changed user, and the second changes it again but cancels.
            WithForms(() => Main("Ausgang"), editor =>
            {
                Assert.Equal("kunde", Get<TextBox>(editor, "iUser").Text);
                Get<TextBox>(editor, "iUser").Text = "neu";
                Get<Button>(editor, "iSave").PerformClick();
            });
            WithForms(() => Main("Ausgang"), editor =>
            {
                Get<TextBox>(editor, "iUser").Text = "verworfen";
                Get<Button>(editor, "iCancel").PerformClick();
            });
            // A count of 2 shows that saving replaced Ausgang rather than adding a second copy.
            dat = (PortalSettingsFile)PortalSettingsFile.Load(DatFile);
            Assert.Equal(2, dat.Settings.Count);
            Assert.Equal("neu", dat.GetSettingsByName("Ausgang").User);
            Assert.Equal("kunde", dat.GetSettingsByName("Eingang").User);
        }

        [Fact]
        public void ActionsAreAddedEditedAndDeletedThroughTheActionEditor()
        {
            PortalSettingsEditor editor = Editor(Settings("Eingang"));
            ListView list = Get<ListView>(editor, "lActions");
            List<FileAction> actions = Get<List<FileAction>>(editor, "Actions");

            // Adds a fourth action, at index 3.
            WithForms(() => Call(editor, "bAdd_Click"), form => EditAction(form, "Inoxision ARCHIV Import", "/archiv"));
            list.Items[list.Items.IndexOfKey("1")].Selected = true;
            // Abbrechen keeps the action, OK replaces it
            WithForms(() => Call(editor, "bEdit_Click"), form => Call(form, "bCancel_Click"));
            Assert.Equal(FileAction.ActionType.Extract, actions[1].Action);
            // A double click edits the selected item the way bEdit does, so index 1 becomes the
            // XML action and the count stays at 4.
            WithForms(() => Call(editor, "lActions_DoubleClick"), form => EditAction(form, "XML Transformieren", "/xml"));
            Assert.Equal(4, actions.Count);
            // Item names are the action indices; sorting them shows that each index from 0 to 3
            // appears once, whatever order the list shows them in.
            Assert.Equal(new int[] { 0, 1, 2, 3 }, list.Items.Cast<ListViewItem>().Select(i => int.Parse(i.Name)).OrderBy(n => n));

            list.Items[list.Items.IndexOfKey("0")].Selected = true;
            // Deletes Save at index 0. The loop then checks that the remaining items were
            // renumbered, so each name still points at the action whose text and target it shows.
            Call(editor, "bDelete_Click");
            Assert.Equal(3, actions.Count);
            foreach (ListViewItem item in list.Items)
            {
                FileAction action = actions[int.Parse(item.Name)];
                Assert.Equal(typeof(PortalSettingsEditor).GetMethod("ActionName", ALL).Invoke(null, new object[] { action }), item.Text);
                Assert.Equal(action.TargetDirectory, item.SubItems[1].Text);
            }
            // The expected order is alphabetical by text, not the order in which the actions were
            // added, which is why the checks above go through item names.
            Assert.Equal(new string[] { "BüroWARE Import", "Inoxision ARCHIV Import", "XML Transformieren" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void ImportReadsServerPortalUserAndPassword()
        {
            // With null settings the editor starts empty and is never shown; the import still
            // fills its boxes.
            PortalSettingsEditor editor = new PortalSettingsEditor(null, false);
            string account = Path.Combine(Root, "account.cfg");
            // The file holds a comment line, a capitalised User key ahead of the lower-case one,
            // and a password that contains '='. The expected ge=heim shows that a line is split
            // only at its first '='.
            File.WriteAllText(account, "server=127.0.0.1:8089\r\nportal=4711\r\n# Kommentar\r\nUser=falsch\r\nuser=kunde\r\npwd=ge=heim\r\n");
            // The step ignores the form it is handed and drives the dialog through the editor's
            // ofd component instead.
            WithForms(() => Call(editor, "iImport_LinkClicked"), form => Choose(Get<OpenFileDialog>(editor, "ofd"), account));
            Assert.Equal(new string[] { "127.0.0.1:8089", "4711", "kunde", "ge=heim" }, new string[] { "iServer", "iPortal", "iUser", "iPwd" }.Select(box => Get<TextBox>(editor, box).Text));

            // A second file with no known key leaves the previously imported values in place.
            File.WriteAllText(account, "host=anders\nname=x\n");
            WithForms(() => Call(editor, "iImport_LinkClicked"), form => Choose(Get<OpenFileDialog>(editor, "ofd"), account));
            Assert.Equal("127.0.0.1:8089", Get<TextBox>(editor, "iServer").Text);
            Assert.Equal("kunde", Get<TextBox>(editor, "iUser").Text);
        }

        [Fact]
        public void RegisterTakesServerAndPortalFromTheUrl()
        {
            PortalSettingsEditor editor = new PortalSettingsEditor(null, false);
            // Two forms open in turn: the register form, then a message after OK, which the second
            // step closes. The expected server and portal are the URL's host and its last path
            // segment.
            WithForms(() => Call(editor, "bRegister_LinkClicked"), register =>
            {
                Get<TextBox>(register, "iUrl").Text = "https://portal.example/anmeldung/4711";
                Get<TextBox>(register, "iUser").Text = "kunde";
                Get<TextBox>(register, "iPwd").Text = "geheim";
                Get<Button>(register, "bOk").PerformClick();
            }, message => message.Close());
            Assert.Equal(new string[] { "portal.example", "4711", "kunde", "geheim" }, new string[] { "iServer", "iPortal", "iUser", "iPwd" }.Select(box => Get<TextBox>(editor, box).Text));
        }

        [Fact]
        public void SaveNeedsEveryFieldAnActionAFreeNameAndAStoppedService()
        {
            ((PortalSettingsFile)Program.GetField("DAT").GetValue(null)).Settings.Add(Settings("Ausgang"));
            // Ausgang was added to the program's configuration list first, so that the name check
            // has another configuration to collide with.
            PortalSettingsEditor editor = Editor(Settings("Eingang"));
            Button save = Get<Button>(editor, "iSave");
            Assert.True(save.Enabled);
            foreach (string box in new string[] { "iName", "iServer", "iPortal", "iUser", "iPwd" })
            {
                TextBox text = Get<TextBox>(editor, box);
                string value = text.Text;
                // Each box is emptied on its own, which must disable Save, and is then restored,
                // which must enable it again.
                text.Text = "";
                Assert.False(save.Enabled, box);
                text.Text = value;
                Assert.True(save.Enabled, box);
            }

            // a name of another configuration
            Get<TextBox>(editor, "iName").Text = "Ausgang";
            Assert.False(save.Enabled);
            Assert.Equal(System.Drawing.Color.Red, Get<TextBox>(editor, "iName").BackColor);
            Get<TextBox>(editor, "iName").Text = "Eingang";
            Assert.NotEqual(System.Drawing.Color.Red, Get<TextBox>(editor, "iName").BackColor);

            // a log file of its own needs a name, which the ... button chooses
            Get<CheckBox>(editor, "iOtherlogfile").Checked = true;
            Assert.False(save.Enabled);
            // The chosen path lands in iLogfile, and that lifts the block set by checking
            // iOtherlogfile.
            WithForms(() => Call(editor, "bChoosefile_Click"), form => Choose(Get<SaveFileDialog>(editor, "sfd"), Path.Combine(Root, "eingang.log")));
            Assert.Equal(Path.Combine(Root, "eingang.log"), Get<TextBox>(editor, "iLogfile").Text);
            Assert.True(save.Enabled);

            // no action
            for (int i = 0; i < 3; i++)
            {
                // Item 0 is selected each time, so three deletions remove all three actions
                // whatever the list order.
                Get<ListView>(editor, "lActions").Items[0].Selected = true;
                Call(editor, "bDelete_Click");
            }
            Assert.False(save.Enabled);

            // while the service runs
            editor = new PortalSettingsEditor(Settings("Eingang"), true);
            // Passing true builds an editor whose save and add buttons start disabled; this editor
            // is never shown.
            Assert.False(Get<Button>(editor, "iSave").Enabled);
            Assert.False(Get<Button>(editor, "bAdd").Enabled);
        }

        [Fact]
        public void ProxySettingsAreSavedToPortalClientIni()
        {
            // A key that the proxy form does not edit, so the test can show that saving keeps
            // other ini entries.
            File.WriteAllText(IniFile, "SMTPServer=127.0.0.1\n");
            WithForms(() => Main("/proxy"), proxy =>
            {
                Get<CheckBox>(proxy, "iUseHttpProxy").Checked = true;
                Get<CheckBox>(proxy, "iHttpProxy").Checked = true;
                Get<TextBox>(proxy, "iHttpAddr").Text = "127.0.0.1";
                Get<NumericUpDown>(proxy, "iHttpPort").Value = 8089;
                Get<CheckBox>(proxy, "iHttpAuth").Checked = true;
                Get<TextBox>(proxy, "iHttpUser").Text = "proxy";
                Get<TextBox>(proxy, "iHttpPwd").Text = "geheim";
                Get<Button>(proxy, "bSave").PerformClick();
            });
            // Reads the ini again so that ProxySettings reflects what the form wrote to disk.
            ProxySettings.INI = new IniFile(IniFile, true);
            Assert.Equal("127.0.0.1", ProxySettings.INI["SMTPServer"]);
            // The stored password is not the plain text, yet the WebProxy's credentials give back
            // geheim, so ProxySettings turns the stored form back into the password.
            Assert.NotEqual("geheim", ProxySettings.INI["HttpProxyPwd"]);
            System.Net.WebProxy proxySettings = (System.Net.WebProxy)ProxySettings.HttpProxy;
            Assert.Equal(new Uri("http://127.0.0.1:8089/"), proxySettings.Address);
            Assert.Equal("geheim", ((System.Net.NetworkCredential)proxySettings.Credentials).Password);

            // an FTP password that cannot be read; FTP through the HTTP proxy, then without a proxy
            File.AppendAllText(IniFile, "UseFtpProxy=true\nFtpAuth=true\nFtpProxyPwd=kaputt\n");
            // A stored FTP password that cannot be turned back appears as an empty box, not as the
            // stored text.
            WithForms(() => Main("/proxy"), proxy =>
            {
                Assert.Equal("", Get<TextBox>(proxy, "iFtpPwd").Text);
                Get<CheckBox>(proxy, "iCopyHttp").Checked = true;
                Get<Button>(proxy, "bSave").PerformClick();
            });
            // Checking iCopyHttp makes the FTP proxy use the HTTP proxy's address.
            Assert.Equal(proxySettings.Address, ((System.Net.WebProxy)ProxySettings.FtpProxy).Address);
            WithForms(() => Main("/proxy"), proxy =>
            {
                Get<CheckBox>(proxy, "iUseFtpProxy").Checked = false;
                Get<Button>(proxy, "bSave").PerformClick();
            });
            // Reloaded before the last check; with iUseFtpProxy off, no FTP proxy is built at all.
            ProxySettings.INI = new IniFile(IniFile, true);
            Assert.Null(ProxySettings.FtpProxy);
        }
    }
}
