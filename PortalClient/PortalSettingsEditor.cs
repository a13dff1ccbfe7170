/*
 * Edits one PortalSettings object in a modal form. The constructor copies the settings into the
 * controls and the actions into a working list, and every relevant change calls SetButtons, which
 * decides whether Save is allowed. Actions are added, edited and removed only in the working list
 * and the list view, whose item Name holds the action's index into that list. iSave_Click writes
 * all values back into Data and clears Cancel, so after the form closes the caller can check
 * Cancel and read Data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ServiceProcess;

namespace cydavia.PortalClient
{
    public partial class PortalSettingsEditor : Form
    {
        /// <summary>
        /// Stays true unless iSave_Click runs, so closing the form any other way counts as
        /// cancelled.
        /// </summary>
        public bool Cancel = true;
        /// <summary>
        /// Either the object passed in or a new one; it is changed in place on save and compared by
        /// reference in SetButtons.
        /// </summary>
        public PortalSettings Data;

        /// <summary>
        /// Working copy of the actions; Data.Actions is only replaced on save, so cancelling leaves
        /// it untouched.
        /// </summary>
        List<FileAction> Actions = new List<FileAction>();

        /// <summary>
        /// While true, saving and adding, editing or deleting actions stay disabled.
        /// </summary>
        bool ServiceRunning;

        public PortalSettingsEditor(PortalSettings data, bool running)
        {
            InitializeComponent();

            ServiceRunning = running;
            bAdd.Enabled = !ServiceRunning;

            if (data != null)
            {
                Data = data;
                // Copied in the same order, so an index into Data.Actions is also an index into
                // Actions.
                Actions.AddRange(Data.Actions);

                foreach (FileAction fa in Actions)
                {
                    ListViewItem lvi = new ListViewItem();
                    lvi.Name = Data.Actions.IndexOf(fa).ToString();
                    lvi.Text = ActionName(fa);
                    lvi.SubItems.Add(fa.TargetDirectory);
                    lActions.Items.Add(lvi);
                }

                iName.Text = Data.Name;
                // Data.Interval must lie between 60 and 99999, the range set on the control, or
                // NumericUpDown throws ArgumentOutOfRangeException.
                iInterval.Value = Data.Interval;
                iEnabled.Checked = Data.Enabled;
                iServer.Text = Data.ServerName;
                iPortal.Text = Data.PortalName;
                iUser.Text = Data.User;
                iPwd.Text = Data.Password;
                iSSL.Checked = Data.UseSSL;
                rReceived.Checked = Data.Target == PortalSettings.UploadTargetType.Received;
                rSent.Checked = !rReceived.Checked;
                iDownloadall.Checked = Data.DownloadEverything;

                iEnablelogging.Checked = Data.EnableLogging;
                // An empty LogFile means no separate log file; any other value ticks the
                // separate-file checkbox.
                iOtherlogfile.Checked = Data.LogFile != "";
                iLogfile.Text = Data.LogFile;

                iNeedPdf.Checked = Data.NeedPDF;
                iNeedTiff.Checked = Data.NeedTIFF;
                iNeedXml.Checked = Data.NeedXML;
                iNeedCsv.Checked = Data.NeedCSV;
                iNeedSign.Checked = Data.NeedSignature;
                iNeedCheck.Checked = Data.NeedSignatureCheck;
            }
            else
            {
                // Fresh settings object that Save fills in.
                Data = new PortalSettings();
            }

            // Recomputes all enable states once the values are loaded, including when data is null
            // and the controls keep their designer defaults.
            SetButtons();
        }

        private void iName_TextChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iServer_TextChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iPortal_TextChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iUser_TextChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iPwd_TextChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iTargetdirectory_TextChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iOtherlogfile_CheckedChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iEnablelogging_CheckedChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iLogfile_TextChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void iNeedSign_CheckedChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void SetButtons()
        {
            // Save needs name, server, portal, user and password filled in, a log file path when a
            // separate log file is ticked, no running service and at least one action.
            iSave.Enabled = iName.Text != "" &&
                iServer.Text != "" && iPortal.Text != "" &&
                iUser.Text != "" && iPwd.Text != "" &&
                (iLogfile.Text != "" || !iOtherlogfile.Checked) &&
                !ServiceRunning && lActions.Items.Count > 0;

            if (iName.Text != "")
            {
                // Duplicate-name check by reference: editing an existing entry finds Data itself
                // and stays allowed, while a second editor typing that same name turns the field
                // red and disables Save.
                PortalSettings other = Program.DAT.GetSettingsByName(iName.Text);
                if (other != null && other != Data)
                {
                    iSave.Enabled = false;
                    iName.BackColor = Color.Red;
                }
                else
                {
                    iName.BackColor = Color.Empty;
                }
            }
            else
            {
                iName.BackColor = Color.Empty;
            }

            // Logging options form a chain: the separate-file checkbox needs logging on, and the
            // file button needs both.
            iOtherlogfile.Enabled = iEnablelogging.Checked;
            bChoosefile.Enabled = iOtherlogfile.Enabled && iOtherlogfile.Checked;

            // A signature check only makes sense with a signature, so unticking the signature also
            // clears the check.
            iNeedCheck.Enabled = iNeedSign.Checked;
            if (!iNeedSign.Checked)
            {
                iNeedCheck.Checked = false;
            }
        }

        private void iSave_Click(object sender, EventArgs e)
        {
            Data.Name = iName.Text;
            Data.Interval = (int)iInterval.Value;
            Data.Enabled = iEnabled.Checked;
            Data.ServerName = iServer.Text;
            Data.PortalName = iPortal.Text;
            Data.User = iUser.Text;
            Data.Password = iPwd.Text;
            Data.UseSSL = iSSL.Checked;
            Data.Target = rReceived.Checked ? PortalSettings.UploadTargetType.Received : PortalSettings.UploadTargetType.Sent;
            // Replaces the actions wholesale with the working list.
            Data.Actions.Clear();
            Data.Actions.AddRange(Actions);
            Data.DownloadEverything = iDownloadall.Checked;

            Data.NeedPDF = iNeedPdf.Checked;
            Data.NeedTIFF = iNeedTiff.Checked;
            Data.NeedXML = iNeedXml.Checked;
            Data.NeedCSV = iNeedCsv.Checked;
            Data.NeedSignature = iNeedSign.Checked;
            Data.NeedSignatureCheck = iNeedCheck.Checked;

            // A log file path is stored only when logging and a separate file are both ticked;
            // otherwise it is the empty string the constructor reads as no separate file.
            if (iEnablelogging.Checked)
            {
                Data.EnableLogging = true;

                if (iOtherlogfile.Checked)
                {
                    Data.LogFile = iLogfile.Text;
                }
                else
                {
                    Data.LogFile = "";
                }
            }
            else
            {
                Data.EnableLogging = false;
                Data.LogFile = "";
            }

            // Set before Close so the caller sees a completed save.
            Cancel = false;

            this.Close();
        }

        private void iCancel_Click(object sender, EventArgs e)
        {
            // Leaves Cancel true; the button's DialogResult is Cancel as well.
            this.Close();
        }

        private void bChoosefile_Click(object sender, EventArgs e)
        {
            // Starts the dialog at the current log file, if any.
            if (iLogfile.Text != "")
            {
                sfd.FileName = iLogfile.Text;
            }

            // OverwritePrompt is off, so an existing log file can be chosen without a warning.
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                iLogfile.Text = sfd.FileName;
            }
        }

        private void PortalSettingsEditor_Load(object sender, EventArgs e)
        {
            if (ServiceRunning)
            {
                MessageBox.Show("Änderungen können nicht gespeichert werden, während der Dienst arbeitet.",
                    "Speichern nicht möglich", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void lActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit and delete need a selected row; MultiSelect is off, so at most one is selected.
            bDelete.Enabled = bEdit.Enabled = lActions.SelectedItems.Count > 0 && !ServiceRunning;
        }

        private void lActions_DoubleClick(object sender, EventArgs e)
        {
            // Double-click goes through the same check as the edit button.
            if (bEdit.Enabled)
            {
                bEdit_Click(null, null);
            }
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            FileActionEditor fae = new FileActionEditor(null);
            fae.ShowDialog();

            if (fae.Canceled) return;

            Actions.Add(fae.action);

            ListViewItem lvi = new ListViewItem();
            lvi.Name = Actions.IndexOf(fae.action).ToString();
            lvi.Text = ActionName(fae.action);
            lvi.SubItems.Add(fae.action.TargetDirectory);
            lActions.Items.Add(lvi);

            SetButtons();
        }

        private void bEdit_Click(object sender, EventArgs e)
        {
            // The selected item's Name is parsed back into its index in Actions.
            FileActionEditor fae = new FileActionEditor(Actions[int.Parse(lActions.SelectedItems[0].Name)]);
            fae.ShowDialog();

            if (fae.Canceled) return;

            // The old action is removed through bDelete_Click, which also renumbers the other
            // items; the edited action is then appended at the end, so its index changes, while
            // the list view sorts by text.
            bDelete_Click(null, null);

            // neue Action hinzufügen
            Actions.Add(fae.action);

            ListViewItem lvi = new ListViewItem();
            lvi.Name = Actions.IndexOf(fae.action).ToString();
            lvi.Text = ActionName(fae.action);
            lvi.SubItems.Add(fae.action.TargetDirectory);
            lActions.Items.Add(lvi);

            SetButtons();
        }

        private void bDelete_Click(object sender, EventArgs e)
        {
            // After removing index i, each item numbered above i moves down by one: with actions
            // a, b, c, deleting b changes c's item Name from "2" to "1".
            int index = int.Parse(lActions.SelectedItems[0].Name);
            Actions.RemoveAt(index);
            lActions.Items.Remove(lActions.SelectedItems[0]);

            foreach (ListViewItem item in lActions.Items)
            {
                int n = int.Parse(item.Name);
                if (n > index)
                {
                    item.Name = (n - 1).ToString();
                }
            }

            SetButtons();
        }

        /// <summary>
        /// Maps an action type to its display text; External actions use the display name of the
        /// provider in Shared.Provider with the same GUID, or the GUID itself if none matches, and
        /// unknown types give an empty string.
        /// </summary>
        internal static string ActionName(FileAction action)
        {
            switch (action.Action)
            {
                case FileAction.ActionType.Archiv: return "cydavia ARCHIV Import";
                case FileAction.ActionType.B2B: return "cydavia B2B Import";
                case FileAction.ActionType.BW: return "BüroWARE Import";
                case FileAction.ActionType.Extract: return "Speichern und extrahieren";
                case FileAction.ActionType.Save: return "Speichern";
                case FileAction.ActionType.Transform: return "XML Transformieren";
                case FileAction.ActionType.Execute: return "Batch ausführen";
                case FileAction.ActionType.Inoxision: return "Inoxision ARCHIV Import";

                case FileAction.ActionType.External:
                    foreach (IOutputProvider provider in Shared.Provider)
                    {
                        if (provider.ProviderGUID == action.ProviderGUID)
                        {
                            return provider.DisplayName;
                        }
                    }
                    return action.ProviderGUID;
            }

            return "";
        }

        private void iImport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Nothing changes when the file dialog is cancelled.
            if (ofd.ShowDialog() == DialogResult.Cancel) return;

            try
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(ofd.FileName))
                {
                    // Reads lines of key=value, split at the first '=' only, so "pwd=a=b" sets the
                    // password to "a=b"; trimming each line drops the '\r' of CRLF files, keys
                    // must match exactly, and unknown keys are ignored.
                    foreach (string s in sr.ReadToEnd().Trim().Split("\n".ToCharArray()))
                    {
                        if (s.Trim().IndexOf('=') > -1)
                        {
                            string[] kv = s.Trim().Split("=".ToCharArray(), 2);

                            if (kv.Length == 2)
                            {
                                switch (kv[0])
                                {
                                    case "server": iServer.Text = kv[1]; break;
                                    case "portal": iPortal.Text = kv[1]; break;
                                    case "user": iUser.Text = kv[1]; break;
                                    case "pwd": iPwd.Text = kv[1]; break;
                                }
                            }
                        }
                    }

                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                // Any read error is shown, and fields set before the error keep their new values.
                MessageBox.Show(ex.Message, "Fehler beim Importieren der Konfiguration", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void bRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (RegisterDownload rd = new RegisterDownload())
            {
                rd.ShowDialog();

                if (rd.Canceled) return;

                // A URL with host H and a path ending in digits 42 becomes "H;42", which splits
                // into server and portal; the lazy path part leaves the whole trailing digit run
                // to the second group.
                string[] parts = new System.Text.RegularExpressions.Regex(
                    @"^https?:\/\/([^\/]+)\/[^\?]+?(\d+)$",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase).Replace(rd.Url, "$1;$2")
                    .Split(";".ToCharArray(), 2);

                MessageBox.Show(string.Join(";", parts));

                // Without a match, Replace returns the URL unchanged, which usually has no ';', so
                // nothing is filled in.
                if (parts.Length != 2) return;

                iServer.Text = parts[0];
                iPortal.Text = parts[1];
                // User name and password come straight from the registration dialog.
                iUser.Text = rd.User;
                iPwd.Text = rd.Pwd;
            }
        }
    }
}
