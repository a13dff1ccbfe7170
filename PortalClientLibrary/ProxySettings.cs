/*
 * Shows a dialog for editing HTTP and FTP proxy settings kept as strings in the shared static INI
 * object, and turns those strings into IWebProxy instances for callers. The constructor copies INI
 * values into the controls. SetOptions keeps each control's Enabled state in step with the
 * checkboxes above it. bSave_Click writes the controls back, clears keys that no longer apply and
 * saves. The static HttpProxy and FtpProxy properties read the same keys without a form and pass
 * them to GetProxy, so INI must be assigned before either the form or these properties are used.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.IO.Xceed;
using System.Windows.Forms;
using Microsoft.Win32;

namespace cydavia.PortalClient
{
    public class ProxySettings : Form
    {
        /// <summary>
        /// Key handed to Crypting.DESEncrypt and DESDecrypt for the stored proxy passwords; if it
        /// changes, values saved under the old key will not decrypt back to the saved passwords.
        /// </summary>
        public const string ENCPWD = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Settings store shared by the form and the static properties; the code treats the value
        /// "true" as on and "" as unset.
        /// </summary>
        public static IniFile INI;
        /// <summary>
        /// Stays true unless bSave_Click completes, so a caller can tell a saved dialog from one
        /// closed by Cancel, Escape or the window's close box.
        /// </summary>
        public bool Canceled = true;

        public ProxySettings()
        {
            this.InitializeComponent();

            // Removes the second tab page, the FTP page built in InitializeComponent; its controls
            // are still filled below and written by bSave_Click, but the user cannot reach them.
            this.tabControl1.TabPages.Remove(tabControl1.TabPages[1]);

            // Each condition both sets a checkbox from its INI flag and tests it, so nested values
            // load only when their parent flag is "true"; each assignment may raise CheckedChanged
            // and call SetOptions early.
            if (this.iUseHttpProxy.Checked = INI["UseHttpProxy"] == "true")
            {
                if (this.iHttpProxy.Checked = INI["HttpProxy"] == "true")
                {
                    this.iHttpAddr.Text = INI["HttpProxyAddr"];
                    // The port is parsed only when present, so an empty key leaves the designer
                    // default of 8080.
                    if (INI["HttpProxyPort"] != "")
                        this.iHttpPort.Value = decimal.Parse(INI["HttpProxyPort"]);
                }

                if (this.iHttpAuth.Checked = INI["HttpAuth"] == "true")
                {
                    this.iHttpUser.Text = INI["HttpProxyUser"];
                    // A password that fails to decrypt is dropped and the field stays empty,
                    // instead of keeping the dialog from opening.
                    try
                    {
                        this.iHttpPwd.Text = Crypting.DESDecrypt(INI["HttpProxyPwd"], ENCPWD);
                    }
                    catch { }
                    this.iHttpDomain.Text = INI["HttpProxyDomain"];
                }
            }

            if (this.iUseFtpProxy.Checked = INI["UseFtpProxy"] == "true")
            {
                // When CopyHttpProxy is "true" the FTP fields are not loaded, because FtpProxy
                // then reuses the HTTP settings.
                if (!(this.iCopyHttp.Checked = INI["CopyHttpProxy"] == "true"))
                {
                    if (this.iFtpProxy.Checked = INI["FtpProxy"] == "true")
                    {
                        this.iFtpAddr.Text = INI["FtpProxyAddr"];

                        if (INI["FtpProxyPort"] != "")
                            this.iFtpPort.Value = decimal.Parse(INI["FtpProxyPort"]);
                    }

                    if (this.iFtpAuth.Checked = INI["FtpAuth"] == "true")
                    {
                        this.iFtpUser.Text = INI["FtpProxyUser"];
                        try
                        {
                            this.iFtpPwd.Text = Crypting.DESDecrypt(INI["FtpProxyPwd"], ENCPWD);
                        }
                        catch { }
                        this.iFtpDomain.Text = INI["FtpProxyDomain"];
                    }
                }
            }

            // Needed after loading because a checkbox already in its loaded state raised no
            // CheckedChanged, and the designer starts the dependent controls disabled.
            this.SetOptions();
        }

        /// <summary>
        /// Builds the HTTP proxy from INI alone, without opening the form; a password that fails to
        /// decrypt is passed as empty, and the result is null when UseHttpProxy is not "true".
        /// </summary>
        public static IWebProxy HttpProxy
        {
            get
            {
                string defPwd = "";
                try
                {
                    defPwd = Crypting.DESDecrypt(INI["HttpProxyPwd"], ENCPWD);
                }
                catch { }

                return GetProxy(INI["UseHttpProxy"], INI["HttpProxy"], INI["HttpProxyAddr"], INI["HttpProxyPort"], INI["HttpAuth"], INI["HttpProxyUser"], defPwd, INI["HttpProxyDomain"]);
            }
        }

        public static IWebProxy FtpProxy
        {
            get
            {
                // With CopyHttpProxy "true" the FTP keys are ignored and FTP follows UseHttpProxy;
                // for example UseFtpProxy "true", CopyHttpProxy "true" and UseHttpProxy "false"
                // yield null.
                if (INI["CopyHttpProxy"] == "true")
                    return HttpProxy;

                string defPwd = "";
                try
                {
                    defPwd = Crypting.DESDecrypt(INI["FtpProxyPwd"], ENCPWD);
                }
                catch { }

                return GetProxy(INI["UseFtpProxy"], INI["FtpProxy"], INI["FtpProxyAddr"], INI["FtpProxyPort"], INI["FtpAuth"], INI["FtpProxyUser"], defPwd, INI["FtpProxyDomain"]);
            }
        }

        #region Eventhandler
        /// <summary>
        /// Each CheckedChanged handler recomputes the whole enabled state through SetOptions, not
        /// only the controls below the changed box.
        /// </summary>
        private void iUseHttpProxy_CheckedChanged(object sender, EventArgs e)
        {
            this.SetOptions();
        }

        private void iHttpProxy_CheckedChanged(object sender, EventArgs e)
        {
            this.SetOptions();
        }

        private void iHttpAuth_CheckedChanged(object sender, EventArgs e)
        {
            this.SetOptions();
        }

        private void iUseFtpProxy_CheckedChanged(object sender, EventArgs e)
        {
            this.SetOptions();
        }

        private void iCopyHttp_CheckedChanged(object sender, EventArgs e)
        {
            this.SetOptions();
        }

        private void iFtpProxy_CheckedChanged(object sender, EventArgs e)
        {
            this.SetOptions();
        }

        private void iFtpAuth_CheckedChanged(object sender, EventArgs e)
        {
            this.SetOptions();
        }

        /// <summary>
        /// Derives every control's Enabled flag from the checkbox chain: a master box enables the
        /// proxy and auth boxes, and each of those enables its own fields only while it is both
        /// enabled and checked. For example, UseHttpProxy checked and HttpProxy unchecked leaves
        /// address and port disabled while the auth box stays usable.
        /// </summary>
        private void SetOptions()
        {
            this.iHttpProxy.Enabled = this.iHttpAuth.Enabled = this.iUseHttpProxy.Checked;
            this.iHttpAddr.Enabled = this.iHttpPort.Enabled = this.iHttpProxy.Enabled && this.iHttpProxy.Checked;
            this.iHttpUser.Enabled = this.iHttpPwd.Enabled = this.iHttpDomain.Enabled = this.iHttpAuth.Enabled && this.iHttpAuth.Checked;

            // Copying HTTP settings is offered only when both proxies are in use; otherwise the
            // box is also unchecked, which raises CheckedChanged and runs SetOptions once more
            // before this call continues.
            if (!(this.iCopyHttp.Enabled = this.iUseFtpProxy.Checked && this.iUseHttpProxy.Checked))
                this.iCopyHttp.Checked = false;

            // While copying, the FTP proxy and auth boxes are disabled, and through them all FTP
            // fields.
            this.iFtpProxy.Enabled = this.iFtpAuth.Enabled = !this.iCopyHttp.Checked && this.iUseFtpProxy.Checked;
            this.iFtpAddr.Enabled = this.iFtpPort.Enabled = this.iFtpProxy.Enabled && this.iFtpProxy.Checked;
            this.iFtpUser.Enabled = this.iFtpPwd.Enabled = this.iFtpDomain.Enabled = this.iFtpAuth.Enabled && this.iFtpAuth.Checked;
        }

        /// <summary>
        /// Writes each flag as the lower-cased text of the checkbox (Checked.ToString() gives
        /// "True" or "False"), so the "true" tests here, in the constructor and in GetProxy match.
        /// Keys under a flag that is off are set to "", so stale addresses or passwords do not
        /// survive; the Use flags themselves are stored as "false" while their sub-flags become "".
        /// </summary>
        private void bSave_Click(object sender, EventArgs e)
        {
            if ((INI["UseHttpProxy"] = this.iUseHttpProxy.Checked.ToString().ToLower()) == "true")
            {
                if ((INI["HttpProxy"] = this.iHttpProxy.Checked.ToString().ToLower()) == "true")
                {
                    INI["HttpProxyAddr"] = this.iHttpAddr.Text;
                    // The NumericUpDown value is written as whole-number text such as "8080",
                    // which int.Parse in GetProxy reads back.
                    INI["HttpProxyPort"] = this.iHttpPort.Value.ToString();
                }
                else
                {
                    INI["HttpProxyAddr"] = "";
                    INI["HttpProxyPort"] = "";
                }

                if ((INI["HttpAuth"] = this.iHttpAuth.Checked.ToString().ToLower()) == "true")
                {
                    INI["HttpProxyUser"] = this.iHttpUser.Text;
                    // Only the encrypted password is stored; the constructor and the static
                    // properties decrypt it with the same ENCPWD.
                    INI["HttpProxyPwd"] = Crypting.DESEncrypt(this.iHttpPwd.Text, ENCPWD);
                    INI["HttpProxyDomain"] = this.iHttpDomain.Text;
                }
                else
                {
                    INI["HttpProxyUser"] = "";
                    INI["HttpProxyPwd"] = "";
                    INI["HttpProxyDomain"] = "";
                }
            }
            else
            {
                INI["HttpProxyAddr"] = "";
                INI["HttpProxyPort"] = "";
                INI["HttpProxyUser"] = "";
                INI["HttpProxyPwd"] = "";
                INI["HttpProxyDomain"] = "";
                INI["HttpProxy"] = "";
                INI["HttpAuth"] = "";
            }

            if ((INI["UseFtpProxy"] = this.iUseFtpProxy.Checked.ToString().ToLower()) == "true")
            {
                // With HTTP settings copied, every FTP-specific key is cleared, because FtpProxy
                // will not read them.
                if ((INI["CopyHttpProxy"] = this.iCopyHttp.Checked.ToString().ToLower()) != "true")
                {
                    if ((INI["FtpProxy"] = this.iFtpProxy.Checked.ToString().ToLower()) == "true")
                    {
                        INI["FtpProxyAddr"] = this.iFtpAddr.Text;
                        INI["FtpProxyPort"] = this.iFtpPort.Value.ToString();
                    }
                    else
                    {
                        INI["FtpProxyAddr"] = "";
                        INI["FtpProxyPort"] = "";
                    }

                    if ((INI["FtpAuth"] = this.iFtpAuth.Checked.ToString().ToLower()) == "true")
                    {
                        INI["FtpProxyUser"] = this.iFtpUser.Text;
                        INI["FtpProxyPwd"] = Crypting.DESEncrypt(this.iFtpPwd.Text, ENCPWD);
                        INI["FtpProxyDomain"] = this.iFtpDomain.Text;
                    }
                    else
                    {
                        INI["FtpProxyUser"] = "";
                        INI["FtpProxyPwd"] = "";
                        INI["FtpProxyDomain"] = "";
                    }
                }
                else
                {
                    INI["FtpProxyAddr"] = "";
                    INI["FtpProxyPort"] = "";
                    INI["FtpProxyUser"] = "";
                    INI["FtpProxyPwd"] = "";
                    INI["FtpProxyDomain"] = "";
                    INI["FtpProxy"] = "";
                    INI["FtpAuth"] = "";
                }
            }
            else
            {
                INI["CopyHttpProxy"] = "";
                INI["FtpProxyAddr"] = "";
                INI["FtpProxyPort"] = "";
                INI["FtpProxyUser"] = "";
                INI["FtpProxyPwd"] = "";
                INI["FtpProxyDomain"] = "";
                INI["FtpProxy"] = "";
                INI["FtpAuth"] = "";
            }

            // Canceled is cleared only after INI.Save returns, so an exception while saving leaves
            // the dialog open and Canceled true.
            INI.Save();
            Canceled = false;
            this.Close();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            // Closes without touching INI; Canceled keeps its initial true.
            this.Close();
        }
        #endregion

        /// <summary>
        /// Returns null unless useProxy is "true". With proxyDef "true" it builds a WebProxy for
        /// addr and port. The port must then parse as an int, so an empty port throws
        /// FormatException. Otherwise it takes the system default from WebRequest.DefaultWebProxy.
        /// Credentials from user, pwd and domain are set only when proxyAuth is "true". Example:
        /// useProxy "true", proxyDef "true", port "3128", proxyAuth "false" gives a WebProxy on
        /// port 3128 with no explicit credentials.
        /// </summary>
        public static IWebProxy GetProxy(string useProxy, string proxyDef, string addr, string port, string proxyAuth, string user, string pwd, string domain)
        {
            if (useProxy != "true")
                return null;

            IWebProxy proxy = null;
            if (proxyDef == "true")
            {
                proxy = new WebProxy(addr, int.Parse(port));
            }
            else
            {
                proxy = WebRequest.DefaultWebProxy;
                proxy.Credentials = WebRequest.DefaultWebProxy.Credentials;
            }

            if (proxyAuth == "true")
                proxy.Credentials = new NetworkCredential(user, pwd, domain);

            return proxy;
        }

        #region Von Windows generierter Code

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.iHttpDomain = new System.Windows.Forms.TextBox();
            this.iHttpPwd = new System.Windows.Forms.TextBox();
            this.iHttpUser = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.iHttpAuth = new System.Windows.Forms.CheckBox();
            this.iHttpPort = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.iHttpAddr = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.iHttpProxy = new System.Windows.Forms.CheckBox();
            this.iUseHttpProxy = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.iCopyHttp = new System.Windows.Forms.CheckBox();
            this.iFtpDomain = new System.Windows.Forms.TextBox();
            this.iFtpPwd = new System.Windows.Forms.TextBox();
            this.iFtpUser = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.iFtpAuth = new System.Windows.Forms.CheckBox();
            this.iFtpPort = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.iFtpAddr = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.iFtpProxy = new System.Windows.Forms.CheckBox();
            this.iUseFtpProxy = new System.Windows.Forms.CheckBox();
            this.bSave = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iHttpPort)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iFtpPort)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(368, 256);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.iHttpDomain);
            this.tabPage1.Controls.Add(this.iHttpPwd);
            this.tabPage1.Controls.Add(this.iHttpUser);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.iHttpAuth);
            this.tabPage1.Controls.Add(this.iHttpPort);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.iHttpAddr);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.iHttpProxy);
            this.tabPage1.Controls.Add(this.iUseHttpProxy);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(360, 230);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "HTTP";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // iHttpDomain
            // 
            this.iHttpDomain.Enabled = false;
            this.iHttpDomain.Location = new System.Drawing.Point(86, 179);
            this.iHttpDomain.MaxLength = 256;
            this.iHttpDomain.Name = "iHttpDomain";
            this.iHttpDomain.Size = new System.Drawing.Size(268, 20);
            this.iHttpDomain.TabIndex = 12;
            // 
            // iHttpPwd
            // 
            this.iHttpPwd.Enabled = false;
            this.iHttpPwd.Location = new System.Drawing.Point(86, 153);
            this.iHttpPwd.MaxLength = 256;
            this.iHttpPwd.Name = "iHttpPwd";
            this.iHttpPwd.Size = new System.Drawing.Size(268, 20);
            this.iHttpPwd.TabIndex = 11;
            this.iHttpPwd.UseSystemPasswordChar = true;
            // 
            // iHttpUser
            // 
            this.iHttpUser.Enabled = false;
            this.iHttpUser.Location = new System.Drawing.Point(86, 127);
            this.iHttpUser.MaxLength = 256;
            this.iHttpUser.Name = "iHttpUser";
            this.iHttpUser.Size = new System.Drawing.Size(268, 20);
            this.iHttpUser.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 182);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(43, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Domain";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 156);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Passwort";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 130);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Benutzer";
            // 
            // iHttpAuth
            // 
            this.iHttpAuth.AutoSize = true;
            this.iHttpAuth.Enabled = false;
            this.iHttpAuth.Location = new System.Drawing.Point(6, 104);
            this.iHttpAuth.Name = "iHttpAuth";
            this.iHttpAuth.Size = new System.Drawing.Size(231, 17);
            this.iHttpAuth.TabIndex = 6;
            this.iHttpAuth.Text = "Folgende Daten zur Anmeldung verwenden";
            this.iHttpAuth.UseVisualStyleBackColor = true;
            this.iHttpAuth.CheckedChanged += new System.EventHandler(this.iHttpAuth_CheckedChanged);
            // 
            // iHttpPort
            // 
            this.iHttpPort.Enabled = false;
            this.iHttpPort.Location = new System.Drawing.Point(86, 78);
            this.iHttpPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.iHttpPort.Name = "iHttpPort";
            this.iHttpPort.Size = new System.Drawing.Size(82, 20);
            this.iHttpPort.TabIndex = 5;
            this.iHttpPort.Value = new decimal(new int[] {
            8080,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Port";
            // 
            // iHttpAddr
            // 
            this.iHttpAddr.Enabled = false;
            this.iHttpAddr.Location = new System.Drawing.Point(86, 52);
            this.iHttpAddr.MaxLength = 256;
            this.iHttpAddr.Name = "iHttpAddr";
            this.iHttpAddr.Size = new System.Drawing.Size(268, 20);
            this.iHttpAddr.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Adresse";
            // 
            // iHttpProxy
            // 
            this.iHttpProxy.AutoSize = true;
            this.iHttpProxy.Enabled = false;
            this.iHttpProxy.Location = new System.Drawing.Point(6, 29);
            this.iHttpProxy.Name = "iHttpProxy";
            this.iHttpProxy.Size = new System.Drawing.Size(195, 17);
            this.iHttpProxy.TabIndex = 1;
            this.iHttpProxy.Text = "Folgenden Proxy Server verwenden";
            this.iHttpProxy.UseVisualStyleBackColor = true;
            this.iHttpProxy.CheckedChanged += new System.EventHandler(this.iHttpProxy_CheckedChanged);
            // 
            // iUseHttpProxy
            // 
            this.iUseHttpProxy.AutoSize = true;
            this.iUseHttpProxy.Location = new System.Drawing.Point(6, 6);
            this.iUseHttpProxy.Name = "iUseHttpProxy";
            this.iUseHttpProxy.Size = new System.Drawing.Size(142, 17);
            this.iUseHttpProxy.TabIndex = 0;
            this.iUseHttpProxy.Text = "Proxy Server verwenden";
            this.iUseHttpProxy.UseVisualStyleBackColor = true;
            this.iUseHttpProxy.CheckedChanged += new System.EventHandler(this.iUseHttpProxy_CheckedChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.iCopyHttp);
            this.tabPage2.Controls.Add(this.iFtpDomain);
            this.tabPage2.Controls.Add(this.iFtpPwd);
            this.tabPage2.Controls.Add(this.iFtpUser);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.iFtpAuth);
            this.tabPage2.Controls.Add(this.iFtpPort);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.iFtpAddr);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.iFtpProxy);
            this.tabPage2.Controls.Add(this.iUseFtpProxy);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(360, 230);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "FTP";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // iCopyHttp
            // 
            this.iCopyHttp.AutoSize = true;
            this.iCopyHttp.Enabled = false;
            this.iCopyHttp.Location = new System.Drawing.Point(6, 29);
            this.iCopyHttp.Name = "iCopyHttp";
            this.iCopyHttp.Size = new System.Drawing.Size(263, 17);
            this.iCopyHttp.TabIndex = 26;
            this.iCopyHttp.Text = "Einstellungen vom HTTP Proxy Server verwenden";
            this.iCopyHttp.UseVisualStyleBackColor = true;
            this.iCopyHttp.CheckedChanged += new System.EventHandler(this.iCopyHttp_CheckedChanged);
            // 
            // iFtpDomain
            // 
            this.iFtpDomain.Enabled = false;
            this.iFtpDomain.Location = new System.Drawing.Point(86, 202);
            this.iFtpDomain.MaxLength = 256;
            this.iFtpDomain.Name = "iFtpDomain";
            this.iFtpDomain.Size = new System.Drawing.Size(268, 20);
            this.iFtpDomain.TabIndex = 25;
            // 
            // iFtpPwd
            // 
            this.iFtpPwd.Enabled = false;
            this.iFtpPwd.Location = new System.Drawing.Point(86, 176);
            this.iFtpPwd.MaxLength = 256;
            this.iFtpPwd.Name = "iFtpPwd";
            this.iFtpPwd.Size = new System.Drawing.Size(268, 20);
            this.iFtpPwd.TabIndex = 24;
            this.iFtpPwd.UseSystemPasswordChar = true;
            // 
            // iFtpUser
            // 
            this.iFtpUser.Enabled = false;
            this.iFtpUser.Location = new System.Drawing.Point(86, 150);
            this.iFtpUser.MaxLength = 256;
            this.iFtpUser.Name = "iFtpUser";
            this.iFtpUser.Size = new System.Drawing.Size(268, 20);
            this.iFtpUser.TabIndex = 23;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 205);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(43, 13);
            this.label6.TabIndex = 22;
            this.label6.Text = "Domain";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 179);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(50, 13);
            this.label7.TabIndex = 21;
            this.label7.Text = "Passwort";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 153);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(49, 13);
            this.label8.TabIndex = 20;
            this.label8.Text = "Benutzer";
            // 
            // iFtpAuth
            // 
            this.iFtpAuth.AutoSize = true;
            this.iFtpAuth.Enabled = false;
            this.iFtpAuth.Location = new System.Drawing.Point(6, 127);
            this.iFtpAuth.Name = "iFtpAuth";
            this.iFtpAuth.Size = new System.Drawing.Size(231, 17);
            this.iFtpAuth.TabIndex = 19;
            this.iFtpAuth.Text = "Folgende Daten zur Anmeldung verwenden";
            this.iFtpAuth.UseVisualStyleBackColor = true;
            this.iFtpAuth.CheckedChanged += new System.EventHandler(this.iFtpAuth_CheckedChanged);
            // 
            // iFtpPort
            // 
            this.iFtpPort.Enabled = false;
            this.iFtpPort.Location = new System.Drawing.Point(86, 101);
            this.iFtpPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.iFtpPort.Name = "iFtpPort";
            this.iFtpPort.Size = new System.Drawing.Size(82, 20);
            this.iFtpPort.TabIndex = 18;
            this.iFtpPort.Value = new decimal(new int[] {
            8080,
            0,
            0,
            0});
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 103);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(26, 13);
            this.label9.TabIndex = 17;
            this.label9.Text = "Port";
            // 
            // iFtpAddr
            // 
            this.iFtpAddr.Enabled = false;
            this.iFtpAddr.Location = new System.Drawing.Point(86, 75);
            this.iFtpAddr.MaxLength = 256;
            this.iFtpAddr.Name = "iFtpAddr";
            this.iFtpAddr.Size = new System.Drawing.Size(268, 20);
            this.iFtpAddr.TabIndex = 16;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 78);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(45, 13);
            this.label10.TabIndex = 15;
            this.label10.Text = "Adresse";
            // 
            // iFtpProxy
            // 
            this.iFtpProxy.AutoSize = true;
            this.iFtpProxy.Enabled = false;
            this.iFtpProxy.Location = new System.Drawing.Point(6, 52);
            this.iFtpProxy.Name = "iFtpProxy";
            this.iFtpProxy.Size = new System.Drawing.Size(195, 17);
            this.iFtpProxy.TabIndex = 14;
            this.iFtpProxy.Text = "Folgenden Proxy Server verwenden";
            this.iFtpProxy.UseVisualStyleBackColor = true;
            this.iFtpProxy.CheckedChanged += new System.EventHandler(this.iFtpProxy_CheckedChanged);
            // 
            // iUseFtpProxy
            // 
            this.iUseFtpProxy.AutoSize = true;
            this.iUseFtpProxy.Location = new System.Drawing.Point(6, 6);
            this.iUseFtpProxy.Name = "iUseFtpProxy";
            this.iUseFtpProxy.Size = new System.Drawing.Size(142, 17);
            this.iUseFtpProxy.TabIndex = 13;
            this.iUseFtpProxy.Text = "Proxy Server verwenden";
            this.iUseFtpProxy.UseVisualStyleBackColor = true;
            this.iUseFtpProxy.CheckedChanged += new System.EventHandler(this.iUseFtpProxy_CheckedChanged);
            // 
            // bSave
            // 
            this.bSave.Location = new System.Drawing.Point(224, 274);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(75, 23);
            this.bSave.TabIndex = 1;
            this.bSave.Text = "Speichern";
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(305, 274);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Abbrechen";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // ProxySettings
            // 
            this.AcceptButton = this.bSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(392, 311);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bSave);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProxySettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Verbindungseinstellungen";
            this.TopMost = true;
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iHttpPort)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iFtpPort)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TextBox iHttpDomain;
        private System.Windows.Forms.TextBox iHttpPwd;
        private System.Windows.Forms.TextBox iHttpUser;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox iHttpAuth;
        /// <summary>
        /// Port controls allow 0 to 65535 and start at 8080 per InitializeComponent; the
        /// constructor overrides that only from a non-empty INI port.
        /// </summary>
        private System.Windows.Forms.NumericUpDown iHttpPort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox iHttpAddr;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox iHttpProxy;
        private System.Windows.Forms.CheckBox iUseHttpProxy;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button bSave;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.CheckBox iCopyHttp;
        private System.Windows.Forms.TextBox iFtpDomain;
        private System.Windows.Forms.TextBox iFtpPwd;
        private System.Windows.Forms.TextBox iFtpUser;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox iFtpAuth;
        private System.Windows.Forms.NumericUpDown iFtpPort;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox iFtpAddr;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox iFtpProxy;
        private System.Windows.Forms.CheckBox iUseFtpProxy;
        #endregion
    }
}
