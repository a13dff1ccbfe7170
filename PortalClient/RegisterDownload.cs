/*
 * Collects a portal address, user name and password. The caller reads the three properties after
 * the form closes and should ignore them while Canceled is still true.
 */
using System;
using System.Windows.Forms;

namespace cydavia.PortalClient
{
    /// <summary>
    /// Asks for the address of a new portal and the login to it
    /// </summary>
    public class RegisterDownload : Form
    {
        /// <summary>
        /// Only the OK handler clears this, so closing by Cancel, Escape or the close box leaves it
        /// true.
        /// </summary>
        public bool Canceled = true;

        public RegisterDownload()
        {
            InitializeComponent();
        }

        public string Url
        {
            get { return iUrl.Text; }
        }

        public string User
        {
            get { return iUser.Text; }
        }

        /// <summary>
        /// Returns the password as typed; the box only masks it on screen.
        /// </summary>
        public string Pwd
        {
            get { return iPwd.Text; }
        }

        private void bOk_Click(object sender, EventArgs e)
        {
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
            this.iUrl = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.iUser = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.iPwd = new System.Windows.Forms.TextBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.AutoSize = true;
            this.label1.Text = "Adresse";
            this.iUrl.Location = new System.Drawing.Point(108, 12);
            this.iUrl.Name = "iUrl";
            this.iUrl.Size = new System.Drawing.Size(240, 20);
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.AutoSize = true;
            this.label2.Text = "Benutzername";
            this.iUser.Location = new System.Drawing.Point(108, 38);
            this.iUser.MaxLength = 255;
            this.iUser.Name = "iUser";
            this.iUser.Size = new System.Drawing.Size(240, 20);
            this.label3.Location = new System.Drawing.Point(12, 67);
            this.label3.AutoSize = true;
            this.label3.Text = "Passwort";
            this.iPwd.Location = new System.Drawing.Point(108, 64);
            this.iPwd.Name = "iPwd";
            this.iPwd.Size = new System.Drawing.Size(240, 20);
            this.iPwd.UseSystemPasswordChar = true;
            this.bOk.Location = new System.Drawing.Point(192, 96);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.Text = "OK";
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(273, 96);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.Text = "Abbrechen";
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            this.AcceptButton = this.bOk;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(360, 131);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.iUrl, this.label2, this.iUser, this.label3, this.iPwd, this.bOk, this.bCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ein neues Portal registrieren";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox iUrl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox iUser;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox iPwd;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;
    }
}
