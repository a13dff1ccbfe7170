namespace cydavia.PortalClient
{
    partial class PortalSettingsEditor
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Sekunden = new System.Windows.Forms.Label();
            this.iInterval = new System.Windows.Forms.NumericUpDown();
            this.iName = new System.Windows.Forms.TextBox();
            this.iEnabled = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.iPwd = new System.Windows.Forms.TextBox();
            this.iUser = new System.Windows.Forms.TextBox();
            this.iPortal = new System.Windows.Forms.TextBox();
            this.iServer = new System.Windows.Forms.TextBox();
            this.rSent = new System.Windows.Forms.RadioButton();
            this.rReceived = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.iSSL = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.iSave = new System.Windows.Forms.Button();
            this.iCancel = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.bChoosefile = new System.Windows.Forms.Button();
            this.iLogfile = new System.Windows.Forms.TextBox();
            this.iOtherlogfile = new System.Windows.Forms.CheckBox();
            this.iEnablelogging = new System.Windows.Forms.CheckBox();
            this.sfd = new System.Windows.Forms.SaveFileDialog();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.iDownloadall = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.bRegister = new System.Windows.Forms.LinkLabel();
            this.iImport = new System.Windows.Forms.LinkLabel();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.iNeedCheck = new System.Windows.Forms.CheckBox();
            this.iNeedSign = new System.Windows.Forms.CheckBox();
            this.iNeedCsv = new System.Windows.Forms.CheckBox();
            this.iNeedXml = new System.Windows.Forms.CheckBox();
            this.iNeedTiff = new System.Windows.Forms.CheckBox();
            this.iNeedPdf = new System.Windows.Forms.CheckBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.bEdit = new System.Windows.Forms.Button();
            this.bAdd = new System.Windows.Forms.Button();
            this.bDelete = new System.Windows.Forms.Button();
            this.lActions = new System.Windows.Forms.ListView();
            this.cAction = new System.Windows.Forms.ColumnHeader();
            this.cDirectory = new System.Windows.Forms.ColumnHeader();
            this.ofd = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iInterval)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Sekunden);
            this.groupBox1.Controls.Add(this.iInterval);
            this.groupBox1.Controls.Add(this.iName);
            this.groupBox1.Controls.Add(this.iEnabled);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(351, 96);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Service";
            // 
            // Sekunden
            // 
            this.Sekunden.AutoSize = true;
            this.Sekunden.Location = new System.Drawing.Point(257, 47);
            this.Sekunden.Name = "Sekunden";
            this.Sekunden.Size = new System.Drawing.Size(56, 13);
            this.Sekunden.TabIndex = 5;
            this.Sekunden.Text = "Sekunden";
            // 
            // iInterval
            // 
            this.iInterval.Increment = new decimal(new int[] { 60, 0, 0, 0 });
            this.iInterval.Location = new System.Drawing.Point(131, 45);
            this.iInterval.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.iInterval.Minimum = new decimal(new int[] { 60, 0, 0, 0 });
            this.iInterval.Name = "iInterval";
            this.iInterval.Size = new System.Drawing.Size(120, 20);
            this.iInterval.TabIndex = 4;
            this.iInterval.Value = new decimal(new int[] { 360, 0, 0, 0 });
            // 
            // iName
            // 
            this.iName.Location = new System.Drawing.Point(131, 19);
            this.iName.MaxLength = 255;
            this.iName.Name = "iName";
            this.iName.Size = new System.Drawing.Size(214, 20);
            this.iName.TabIndex = 3;
            this.iName.TextChanged += new System.EventHandler(this.iName_TextChanged);
            // 
            // iEnabled
            // 
            this.iEnabled.AutoSize = true;
            this.iEnabled.Checked = true;
            this.iEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.iEnabled.Location = new System.Drawing.Point(131, 71);
            this.iEnabled.Name = "iEnabled";
            this.iEnabled.Size = new System.Drawing.Size(82, 17);
            this.iEnabled.TabIndex = 2;
            this.iEnabled.Text = "Dienst aktiv";
            this.iEnabled.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 47);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Aktualisierungsintervall";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            // 
            // iPwd
            // 
            this.iPwd.Location = new System.Drawing.Point(131, 87);
            this.iPwd.Name = "iPwd";
            this.iPwd.Size = new System.Drawing.Size(161, 20);
            this.iPwd.TabIndex = 11;
            this.iPwd.UseSystemPasswordChar = true;
            this.iPwd.TextChanged += new System.EventHandler(this.iPwd_TextChanged);
            // 
            // iUser
            // 
            this.iUser.Location = new System.Drawing.Point(131, 61);
            this.iUser.MaxLength = 255;
            this.iUser.Name = "iUser";
            this.iUser.Size = new System.Drawing.Size(223, 20);
            this.iUser.TabIndex = 10;
            this.iUser.TextChanged += new System.EventHandler(this.iUser_TextChanged);
            // 
            // iPortal
            // 
            this.iPortal.Location = new System.Drawing.Point(131, 35);
            this.iPortal.MaxLength = 255;
            this.iPortal.Name = "iPortal";
            this.iPortal.Size = new System.Drawing.Size(223, 20);
            this.iPortal.TabIndex = 9;
            this.iPortal.TextChanged += new System.EventHandler(this.iPortal_TextChanged);
            // 
            // iServer
            // 
            this.iServer.Location = new System.Drawing.Point(131, 9);
            this.iServer.MaxLength = 64;
            this.iServer.Name = "iServer";
            this.iServer.Size = new System.Drawing.Size(223, 20);
            this.iServer.TabIndex = 8;
            this.iServer.Text = "portal.cydavia.example";
            this.iServer.TextChanged += new System.EventHandler(this.iServer_TextChanged);
            // 
            // rSent
            // 
            this.rSent.AutoSize = true;
            this.rSent.Location = new System.Drawing.Point(131, 183);
            this.rSent.Name = "rSent";
            this.rSent.Size = new System.Drawing.Size(113, 17);
            this.rSent.TabIndex = 7;
            this.rSent.Text = "Gesendete Belege";
            this.rSent.UseVisualStyleBackColor = true;
            // 
            // rReceived
            // 
            this.rReceived.AutoSize = true;
            this.rReceived.Checked = true;
            this.rReceived.Location = new System.Drawing.Point(131, 160);
            this.rReceived.Name = "rReceived";
            this.rReceived.Size = new System.Drawing.Size(90, 17);
            this.rReceived.TabIndex = 6;
            this.rReceived.TabStop = true;
            this.rReceived.Text = "Belegeingang";
            this.rReceived.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 162);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(54, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "Zielordner";
            // 
            // iSSL
            // 
            this.iSSL.AutoSize = true;
            this.iSSL.Checked = true;
            this.iSSL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.iSSL.Location = new System.Drawing.Point(131, 139);
            this.iSSL.Name = "iSSL";
            this.iSSL.Size = new System.Drawing.Size(102, 17);
            this.iSSL.TabIndex = 4;
            this.iSSL.Text = "SSL verwenden";
            this.iSSL.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 90);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(50, 13);
            this.label6.TabIndex = 3;
            this.label6.Text = "Passwort";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Benutzername";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 38);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Portalname";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Servername";
            // 
            // iSave
            // 
            this.iSave.Enabled = false;
            this.iSave.Location = new System.Drawing.Point(224, 247);
            this.iSave.Name = "iSave";
            this.iSave.Size = new System.Drawing.Size(75, 23);
            this.iSave.TabIndex = 3;
            this.iSave.Text = "Speichern";
            this.iSave.UseVisualStyleBackColor = true;
            this.iSave.Click += new System.EventHandler(this.iSave_Click);
            // 
            // iCancel
            // 
            this.iCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.iCancel.Location = new System.Drawing.Point(305, 247);
            this.iCancel.Name = "iCancel";
            this.iCancel.Size = new System.Drawing.Size(75, 23);
            this.iCancel.TabIndex = 4;
            this.iCancel.Text = "Abbrechen";
            this.iCancel.UseVisualStyleBackColor = true;
            this.iCancel.Click += new System.EventHandler(this.iCancel_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.bChoosefile);
            this.groupBox4.Controls.Add(this.iLogfile);
            this.groupBox4.Controls.Add(this.iOtherlogfile);
            this.groupBox4.Controls.Add(this.iEnablelogging);
            this.groupBox4.Location = new System.Drawing.Point(3, 105);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(351, 71);
            this.groupBox4.TabIndex = 5;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Protokoll";
            // 
            // bChoosefile
            // 
            this.bChoosefile.Image = global::cydavia.PortalClient.Properties.Resources.folder;
            this.bChoosefile.Location = new System.Drawing.Point(322, 39);
            this.bChoosefile.Name = "bChoosefile";
            this.bChoosefile.Size = new System.Drawing.Size(23, 23);
            this.bChoosefile.TabIndex = 3;
            this.bChoosefile.UseVisualStyleBackColor = true;
            this.bChoosefile.Click += new System.EventHandler(this.bChoosefile_Click);
            // 
            // iLogfile
            // 
            this.iLogfile.Location = new System.Drawing.Point(130, 42);
            this.iLogfile.Name = "iLogfile";
            this.iLogfile.ReadOnly = true;
            this.iLogfile.Size = new System.Drawing.Size(186, 20);
            this.iLogfile.TabIndex = 2;
            this.iLogfile.TextChanged += new System.EventHandler(this.iLogfile_TextChanged);
            // 
            // iOtherlogfile
            // 
            this.iOtherlogfile.AutoSize = true;
            this.iOtherlogfile.Location = new System.Drawing.Point(9, 44);
            this.iOtherlogfile.Name = "iOtherlogfile";
            this.iOtherlogfile.Size = new System.Drawing.Size(90, 17);
            this.iOtherlogfile.TabIndex = 1;
            this.iOtherlogfile.Text = "Protokolldatei";
            this.iOtherlogfile.UseVisualStyleBackColor = true;
            this.iOtherlogfile.CheckedChanged += new System.EventHandler(this.iOtherlogfile_CheckedChanged);
            // 
            // iEnablelogging
            // 
            this.iEnablelogging.AutoSize = true;
            this.iEnablelogging.Checked = true;
            this.iEnablelogging.CheckState = System.Windows.Forms.CheckState.Checked;
            this.iEnablelogging.Location = new System.Drawing.Point(9, 19);
            this.iEnablelogging.Name = "iEnablelogging";
            this.iEnablelogging.Size = new System.Drawing.Size(154, 17);
            this.iEnablelogging.TabIndex = 0;
            this.iEnablelogging.Text = "Alle Aktionen protokollieren";
            this.iEnablelogging.UseVisualStyleBackColor = true;
            this.iEnablelogging.CheckedChanged += new System.EventHandler(this.iEnablelogging_CheckedChanged);
            // 
            // sfd
            // 
            this.sfd.OverwritePrompt = false;
            this.sfd.RestoreDirectory = true;
            this.sfd.Title = "Protokolldatei festlegen";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(368, 229);
            this.tabControl1.TabIndex = 6;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.iDownloadall);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(360, 203);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Allgemein";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // iDownloadall
            // 
            this.iDownloadall.AutoSize = true;
            this.iDownloadall.Checked = true;
            this.iDownloadall.CheckState = System.Windows.Forms.CheckState.Checked;
            this.iDownloadall.Location = new System.Drawing.Point(3, 182);
            this.iDownloadall.Name = "iDownloadall";
            this.iDownloadall.Size = new System.Drawing.Size(239, 17);
            this.iDownloadall.TabIndex = 8;
            this.iDownloadall.Text = "Beim ersten Start einmalig alles herunterladen";
            this.iDownloadall.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.bRegister);
            this.tabPage2.Controls.Add(this.iImport);
            this.tabPage2.Controls.Add(this.iPwd);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.iUser);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.iPortal);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.iServer);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.rSent);
            this.tabPage2.Controls.Add(this.iSSL);
            this.tabPage2.Controls.Add(this.rReceived);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(360, 203);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Login";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // bRegister
            // 
            this.bRegister.AutoSize = true;
            this.bRegister.Location = new System.Drawing.Point(128, 123);
            this.bRegister.Name = "bRegister";
            this.bRegister.Size = new System.Drawing.Size(138, 13);
            this.bRegister.TabIndex = 13;
            this.bRegister.TabStop = true;
            this.bRegister.Text = "Ein neues Portal registrieren";
            this.bRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.bRegister_LinkClicked);
            // 
            // iImport
            // 
            this.iImport.AutoSize = true;
            this.iImport.Location = new System.Drawing.Point(128, 110);
            this.iImport.Name = "iImport";
            this.iImport.Size = new System.Drawing.Size(123, 13);
            this.iImport.TabIndex = 12;
            this.iImport.TabStop = true;
            this.iImport.Text = "Konfiguration importieren";
            this.iImport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.iImport_LinkClicked);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.iNeedCheck);
            this.tabPage4.Controls.Add(this.iNeedSign);
            this.tabPage4.Controls.Add(this.iNeedCsv);
            this.tabPage4.Controls.Add(this.iNeedXml);
            this.tabPage4.Controls.Add(this.iNeedTiff);
            this.tabPage4.Controls.Add(this.iNeedPdf);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(360, 203);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Download Voraussetzungen";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // iNeedCheck
            // 
            this.iNeedCheck.AutoSize = true;
            this.iNeedCheck.Enabled = false;
            this.iNeedCheck.Location = new System.Drawing.Point(3, 118);
            this.iNeedCheck.Name = "iNeedCheck";
            this.iNeedCheck.Size = new System.Drawing.Size(156, 17);
            this.iNeedCheck.TabIndex = 5;
            this.iNeedCheck.Text = "Signaturprüfung erforderlich";
            this.iNeedCheck.UseVisualStyleBackColor = true;
            // 
            // iNeedSign
            // 
            this.iNeedSign.AutoSize = true;
            this.iNeedSign.Location = new System.Drawing.Point(3, 95);
            this.iNeedSign.Name = "iNeedSign";
            this.iNeedSign.Size = new System.Drawing.Size(120, 17);
            this.iNeedSign.TabIndex = 4;
            this.iNeedSign.Text = "Signatur erforderlich";
            this.iNeedSign.UseVisualStyleBackColor = true;
            this.iNeedSign.CheckedChanged += new System.EventHandler(this.iNeedSign_CheckedChanged);
            // 
            // iNeedCsv
            // 
            this.iNeedCsv.AutoSize = true;
            this.iNeedCsv.Location = new System.Drawing.Point(3, 72);
            this.iNeedCsv.Name = "iNeedCsv";
            this.iNeedCsv.Size = new System.Drawing.Size(134, 17);
            this.iNeedCsv.TabIndex = 3;
            this.iNeedCsv.Text = "CSV Daten erforderlich";
            this.iNeedCsv.UseVisualStyleBackColor = true;
            // 
            // iNeedXml
            // 
            this.iNeedXml.AutoSize = true;
            this.iNeedXml.Location = new System.Drawing.Point(3, 49);
            this.iNeedXml.Name = "iNeedXml";
            this.iNeedXml.Size = new System.Drawing.Size(135, 17);
            this.iNeedXml.TabIndex = 2;
            this.iNeedXml.Text = "XML Daten erforderlich";
            this.iNeedXml.UseVisualStyleBackColor = true;
            // 
            // iNeedTiff
            // 
            this.iNeedTiff.AutoSize = true;
            this.iNeedTiff.Location = new System.Drawing.Point(3, 26);
            this.iNeedTiff.Name = "iNeedTiff";
            this.iNeedTiff.Size = new System.Drawing.Size(138, 17);
            this.iNeedTiff.TabIndex = 1;
            this.iNeedTiff.Text = "TIFF Format erforderlich";
            this.iNeedTiff.UseVisualStyleBackColor = true;
            // 
            // iNeedPdf
            // 
            this.iNeedPdf.AutoSize = true;
            this.iNeedPdf.Location = new System.Drawing.Point(3, 3);
            this.iNeedPdf.Name = "iNeedPdf";
            this.iNeedPdf.Size = new System.Drawing.Size(137, 17);
            this.iNeedPdf.TabIndex = 0;
            this.iNeedPdf.Text = "PDF Format erforderlich";
            this.iNeedPdf.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.bEdit);
            this.tabPage3.Controls.Add(this.bAdd);
            this.tabPage3.Controls.Add(this.bDelete);
            this.tabPage3.Controls.Add(this.lActions);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(360, 203);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Aktionen";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // bEdit
            // 
            this.bEdit.Enabled = false;
            this.bEdit.Location = new System.Drawing.Point(282, 177);
            this.bEdit.Name = "bEdit";
            this.bEdit.Size = new System.Drawing.Size(75, 23);
            this.bEdit.TabIndex = 6;
            this.bEdit.Text = "Bearbeiten";
            this.bEdit.UseVisualStyleBackColor = true;
            this.bEdit.Click += new System.EventHandler(this.bEdit_Click);
            // 
            // bAdd
            // 
            this.bAdd.Enabled = false;
            this.bAdd.Location = new System.Drawing.Point(201, 177);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(75, 23);
            this.bAdd.TabIndex = 5;
            this.bAdd.Text = "Neu";
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bDelete
            // 
            this.bDelete.Enabled = false;
            this.bDelete.Location = new System.Drawing.Point(3, 177);
            this.bDelete.Name = "bDelete";
            this.bDelete.Size = new System.Drawing.Size(75, 23);
            this.bDelete.TabIndex = 4;
            this.bDelete.Text = "Löschen";
            this.bDelete.UseVisualStyleBackColor = true;
            this.bDelete.Click += new System.EventHandler(this.bDelete_Click);
            // 
            // lActions
            // 
            this.lActions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cAction,
            this.cDirectory});
            this.lActions.FullRowSelect = true;
            this.lActions.GridLines = true;
            this.lActions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lActions.HideSelection = false;
            this.lActions.LabelWrap = false;
            this.lActions.Location = new System.Drawing.Point(3, 3);
            this.lActions.MultiSelect = false;
            this.lActions.Name = "lActions";
            this.lActions.Size = new System.Drawing.Size(354, 168);
            this.lActions.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lActions.TabIndex = 0;
            this.lActions.UseCompatibleStateImageBehavior = false;
            this.lActions.View = System.Windows.Forms.View.Details;
            this.lActions.SelectedIndexChanged += new System.EventHandler(this.lActions_SelectedIndexChanged);
            this.lActions.DoubleClick += new System.EventHandler(this.lActions_DoubleClick);
            // 
            // cAction
            // 
            this.cAction.Text = "Aktion";
            this.cAction.Width = 100;
            // 
            // cDirectory
            // 
            this.cDirectory.Text = "Zielverzeichnis";
            this.cDirectory.Width = 220;
            // 
            // ofd
            // 
            this.ofd.DefaultExt = "cfg";
            this.ofd.FileName = "account.cfg";
            this.ofd.Filter = "Konfigurationen (*.cfg)|*.cfg";
            this.ofd.RestoreDirectory = true;
            this.ofd.Title = "Account-Konfiguration wählen";
            // 
            // PortalSettingsEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 288);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.iCancel);
            this.Controls.Add(this.iSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PortalSettingsEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Konfigurationseditor";
            this.Load += new System.EventHandler(this.PortalSettingsEditor_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iInterval)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label Sekunden;
        private System.Windows.Forms.NumericUpDown iInterval;
        private System.Windows.Forms.TextBox iName;
        private System.Windows.Forms.CheckBox iEnabled;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox iSSL;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox iPwd;
        private System.Windows.Forms.TextBox iUser;
        private System.Windows.Forms.TextBox iPortal;
        private System.Windows.Forms.TextBox iServer;
        private System.Windows.Forms.RadioButton rSent;
        private System.Windows.Forms.RadioButton rReceived;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button iSave;
        private System.Windows.Forms.Button iCancel;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button bChoosefile;
        private System.Windows.Forms.TextBox iLogfile;
        private System.Windows.Forms.CheckBox iOtherlogfile;
        private System.Windows.Forms.CheckBox iEnablelogging;
        private System.Windows.Forms.SaveFileDialog sfd;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.ListView lActions;
        private System.Windows.Forms.ColumnHeader cAction;
        private System.Windows.Forms.ColumnHeader cDirectory;
        private System.Windows.Forms.Button bEdit;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.Button bDelete;
        private System.Windows.Forms.CheckBox iDownloadall;
        private System.Windows.Forms.LinkLabel iImport;
        private System.Windows.Forms.OpenFileDialog ofd;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.CheckBox iNeedCheck;
        private System.Windows.Forms.CheckBox iNeedSign;
        private System.Windows.Forms.CheckBox iNeedCsv;
        private System.Windows.Forms.CheckBox iNeedXml;
        private System.Windows.Forms.CheckBox iNeedTiff;
        private System.Windows.Forms.CheckBox iNeedPdf;
        private System.Windows.Forms.LinkLabel bRegister;
    }
}
