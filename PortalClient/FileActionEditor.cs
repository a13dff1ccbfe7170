/*
 * Dialog that lets the user pick one output action type, or one loaded output provider, plus a
 * target directory, and hands back a new FileAction. The constructor fills a list of template
 * actions whose positions match the combo box items one to one, so the selected index picks the
 * template. OK builds a fresh action from that template, and the caller reads action and Canceled
 * after the form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace cydavia.PortalClient
{
    /// <summary>
    /// Edits one action of a download configuration
    /// </summary>
    public class FileActionEditor : Form
    {
        /// <summary>
        /// Stays true when the form is closed by Cancel, Escape or the close box; only OK clears
        /// it.
        /// </summary>
        public bool Canceled = true;
        /// <summary>
        /// Holds the action passed in, and after OK the newly built action.
        /// </summary>
        public FileAction action;

        // the action types offered, in the order of the list
        List<FileAction> Choices = new List<FileAction>();

        public FileActionEditor(FileAction data)
        {
            InitializeComponent();
            action = data;

            // Every enum value except External gets one entry with an empty provider GUID;
            // External gets one entry per loaded provider instead.
            foreach (FileAction.ActionType type in Enum.GetValues(typeof(FileAction.ActionType)))
                if (type != FileAction.ActionType.External)
                    AddChoice(type, "");
            foreach (IOutputProvider provider in Shared.Provider)
                AddChoice(FileAction.ActionType.External, provider.ProviderGUID);

            iAction.SelectedIndex = 0;
            if (data != null)
            {
                // Matches on both type and provider GUID. Index -1 means no match, and then
                // AddChoice appends the action's own type and GUID and returns the new item's
                // index.
                int index = Choices.FindIndex(c => c.Action == data.Action && c.ProviderGUID == data.ProviderGUID);
                // a provider that is not loaded stays as it is
                iAction.SelectedIndex = index >= 0 ? index : AddChoice(data.Action, data.ProviderGUID);
                iTargetDirectory.Text = data.TargetDirectory;
            }
        }

        private int AddChoice(FileAction.ActionType type, string providerGUID)
        {
            FileAction choice = new FileAction();
            choice.Action = type;
            choice.ProviderGUID = providerGUID;
            Choices.Add(choice);
            // Items.Add returns the new item's index, which equals its position in Choices because
            // both lists grow together.
            return iAction.Items.Add(PortalSettingsEditor.ActionName(choice));
        }

        private void bOk_Click(object sender, EventArgs e)
        {
            FileAction edited = new FileAction();
            edited.Action = Choices[iAction.SelectedIndex].Action;
            edited.ProviderGUID = Choices[iAction.SelectedIndex].ProviderGUID;
            edited.TargetDirectory = iTargetDirectory.Text;
            // the same provider keeps its settings
            if (action != null && action.Action == FileAction.ActionType.External && action.ProviderGUID == edited.ProviderGUID)
                edited.ProviderSettings = action.ProviderSettings;

            action = edited;
            Canceled = false;
            this.Close();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.iAction = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.iTargetDirectory = new System.Windows.Forms.TextBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.AutoSize = true;
            this.label1.Text = "Aktion";
            this.iAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.iAction.Location = new System.Drawing.Point(108, 12);
            this.iAction.Name = "iAction";
            this.iAction.Size = new System.Drawing.Size(240, 21);
            this.label2.Location = new System.Drawing.Point(12, 42);
            this.label2.AutoSize = true;
            this.label2.Text = "Zielverzeichnis";
            this.iTargetDirectory.Location = new System.Drawing.Point(108, 39);
            this.iTargetDirectory.Name = "iTargetDirectory";
            this.iTargetDirectory.Size = new System.Drawing.Size(240, 20);
            this.bOk.Location = new System.Drawing.Point(192, 72);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.Text = "OK";
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(273, 72);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.Text = "Abbrechen";
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            this.AcceptButton = this.bOk;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(360, 107);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.iAction, this.label2, this.iTargetDirectory, this.bOk, this.bCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Aktion bearbeiten";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox iAction;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox iTargetDirectory;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;
    }
}
