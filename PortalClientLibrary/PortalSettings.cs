/*
 * Defines the job configuration kept in pc.dat and how it is stored: a PortalSettingsFile holds
 * PortalSettings, each with its own list of FileAction entries. FileBase.Save SOAP-serializes the
 * whole object and GZip-compresses it to disk, and FileBase.Load reverses that. Inside, each
 * PortalSettings and each FileAction is SOAP-serialized on its own into a byte array by GetObject
 * and rebuilt by SetObject, so the file holds nested SOAP documents. Provider settings of external
 * actions go through the matching provider's own serializer. Crypting supplies two pairs of string
 * encryption helpers: a byte-wise additive scheme, and one built on RijndaelManaged with a
 * password-derived key.
 */
using System;
using System.IO;
using System.IO.Xceed;
using System.Web;
using System.Net.Mail;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace cydavia.PortalClient
{
    #region Serialization

    #region FileBase
    [Serializable]
    public class FileBase : ISerializable
    {
        public FileBase()
        {
        }

        /// <summary>
        /// Base serialization constructor and GetObjectData do nothing; derived classes write and
        /// read their own fields, and through ISerializable only what they write is stored.
        /// </summary>
        protected FileBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Returns object, so callers cast it, as PortalService does to PortalSettingsFile; a
        /// missing file throws from the FileStream constructor.
        /// </summary>
        public static object Load(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open);
            // The relay handler is attached only for this call and removed in finally; removing a
            // new delegate for the same static method detaches the one that was added.
            GZip.Status += new GZip.StatusEvent(CompressingProgressChangedEventHandler);
            MemoryStream ms;
            try
            {
                // The whole file is decompressed into memory before deserializing.
                ms = new MemoryStream(GZip.Decompress(fs));
            }
            finally
            {
                GZip.Status -= new GZip.StatusEvent(CompressingProgressChangedEventHandler);
                fs.Close();
            }
            return new SoapFormatter().Deserialize(ms);
        }

        /// <summary>
        /// Saves the object to the specified file.
        /// </summary>
        /// <param name="fileName"></param>
        public virtual void Save(string fileName)
        {
            MemoryStream ms = new MemoryStream();
            // Serializing into memory before the old file is deleted means a serialization error
            // leaves the existing file in place.
            new SoapFormatter().Serialize(ms, this);

            if (File.Exists(fileName))
                File.Delete(fileName);

            // CreateNew succeeds here because any existing file was just deleted.
            FileStream fs = new FileStream(fileName, FileMode.CreateNew);
            GZip.Status += new GZip.StatusEvent(CompressingProgressChangedEventHandler);
            try
            {
                GZip.Compress(fs, ms.ToArray());
            }
            finally
            {
                GZip.Status -= new GZip.StatusEvent(CompressingProgressChangedEventHandler);
                fs.Close();
            }
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Forwards progress of the static GZip Status event as (total, current, progress); being
        /// static, it reports on whichever Load or Save is running.
        /// </summary>
        public delegate void CompressingProgressChangedDelegate(int total, int current, int progress);
        public static event CompressingProgressChangedDelegate CompressingProgressChanged;

        private static void CompressingProgressChangedEventHandler(int total, int current, int progress)
        {
            if (CompressingProgressChanged != null)
                CompressingProgressChanged(total, current, progress);
        }
    }
    #endregion

    #region PortalSettingsFile
    /// <summary>
    /// Represents a serializable array of serializable objects
    /// </summary>
    [Serializable]
    public class PortalSettingsFile : FileBase, ISerializable
    {
        /// <summary>
        /// Job list, kept in order through serialization.
        /// </summary>
        List<PortalSettings> _Settings = new List<PortalSettings>();

        public PortalSettingsFile() : base()
        {
        }

        protected PortalSettingsFile(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Each element of "data" is a byte array written by GetObject, which SetObject turns
            // back into a PortalSettings together with its actions.
            object[] idata = (object[])info.GetValue("data", typeof(object[]));
            foreach (object obj in idata)
                Settings.Add((PortalSettings)FileClassBase.SetObject(obj));
        }

        /// <summary>
        /// The live list is returned, so edits to it change what the next Save writes.
        /// </summary>
        public List<PortalSettings> Settings
        {
            get { return _Settings; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Each job is serialized separately into its own byte array inside the outer document.
            object[] odata = new object[Settings.Count];
            for (int i = 0; i < Settings.Count; i++)
                odata[i] = Settings[i].GetObject();
            info.AddValue("data", odata);
        }

        /// <summary>
        /// Returns the first job whose Name equals name exactly, case included, or null when none
        /// does.
        /// </summary>
        public PortalSettings GetSettingsByName(string name)
        {
            foreach (PortalSettings item in Settings)
            {
                if (item.Name == name)
                    return item;
            }
            return null;
        }
    }
    #endregion

    #region FileClassBase
    /// <summary>
    /// Basic class for serializeable settings, provides GetObject and SetObject methods
    /// </summary>
    [Serializable]
    public class FileClassBase : ISerializable
    {
        public FileClassBase()
        {
        }

        protected FileClassBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Deserializes an object from its serialized form.
        /// </summary>
        /// <returns>The deserialized object.</returns>
        public static object SetObject(object obj)
        {
            // obj must be a byte array as produced by GetObject; any other type fails at the cast.
            MemoryStream ms = new MemoryStream((byte[])obj);
            return new SoapFormatter().Deserialize(ms);
        }

        /// <summary>
        /// Gets the settings file in serialized form.
        /// </summary>
        /// <returns>The serialized settings file.</returns>
        public object GetObject()
        {
            MemoryStream ms = new MemoryStream();
            // Serializes the runtime type of this, so a PortalSettings or a FileAction comes back
            // as the same type.
            new SoapFormatter().Serialize(ms, this);
            return ms.ToArray();
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }
    }
    #endregion

    #endregion

    #region PortalSettings
    /// <summary>
    /// This class represents the settings of one Portal Client download job
    /// </summary>
    [Serializable]
    public class PortalSettings : FileClassBase
    {
        /// <summary>
        /// Enumerates the document lists a job can download
        /// </summary>
        public enum UploadTargetType
        {
            /// <summary>
            /// Stored as an int under "Target", so these numbers must not change.
            /// </summary>
            Received = 0,
            Sent = 1
        }

        public PortalSettings() : base()
        {
        }

        protected PortalSettings(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Each name read here must exist in the stream or SerializationInfo throws and the
            // whole file fails to load; adding a field makes files written without it unreadable.
            Name = info.GetString("Name");
            ServerName = info.GetString("ServerName");
            PortalName = info.GetString("PortalName");
            User = info.GetString("User");
            Password = info.GetString("Password");
            LogFile = info.GetString("LogFile");
            Interval = info.GetInt32("Interval");
            Enabled = info.GetBoolean("Enabled");
            UseSSL = info.GetBoolean("UseSSL");
            DownloadEverything = info.GetBoolean("DownloadEverything");
            EnableLogging = info.GetBoolean("EnableLogging");
            NeedPDF = info.GetBoolean("NeedPDF");
            NeedTIFF = info.GetBoolean("NeedTIFF");
            NeedXML = info.GetBoolean("NeedXML");
            NeedCSV = info.GetBoolean("NeedCSV");
            NeedSignature = info.GetBoolean("NeedSignature");
            NeedSignatureCheck = info.GetBoolean("NeedSignatureCheck");
            Target = (UploadTargetType)info.GetInt32("Target");
            // Actions are nested byte arrays, each restored by SetObject into a FileAction.
            object[] idata = (object[])info.GetValue("Actions", typeof(object[]));
            foreach (object obj in idata)
                Actions.Add((FileAction)FileClassBase.SetObject(obj));
        }

        #region Properties

        /// <summary>
        /// Null becomes "", so Name is never null and GetHashCode below cannot throw on it.
        /// </summary>
        string _Name = "";
        public string Name
        {
            get { return _Name; }
            set { _Name = (value == null ? "" : value); }
        }

        string _ServerName = "";
        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName = (value == null ? "" : value); }
        }

        string _PortalName = "";
        public string PortalName
        {
            get { return _PortalName; }
            set { _PortalName = (value == null ? "" : value); }
        }

        string _User = "";
        public string User
        {
            get { return _User; }
            set { _User = (value == null ? "" : value); }
        }

        string _Password = "";
        public string Password
        {
            get { return _Password; }
            set { _Password = (value == null ? "" : value); }
        }

        string _LogFile = "";
        public string LogFile
        {
            get { return _LogFile; }
            set { _LogFile = (value == null ? "" : value); }
        }

        /// <summary>
        /// Applies only to objects made in code; deserialization overwrites it.
        /// </summary>
        int _Interval = 360;
        /// <summary>
        /// Represents the time in seconds between two downloads
        /// </summary>
        public int Interval
        {
            get { return _Interval; }
            set { _Interval = value; }
        }

        /// <summary>
        /// A job with Enabled false gets no worker, and LoadConfig stops and removes a running one.
        /// </summary>
        public bool Enabled { get; set; }

        public bool UseSSL { get; set; }

        public bool DownloadEverything { get; set; }

        public bool EnableLogging { get; set; }

        public bool NeedPDF { get; set; }

        public bool NeedTIFF { get; set; }

        public bool NeedXML { get; set; }

        public bool NeedCSV { get; set; }

        public bool NeedSignature { get; set; }

        public bool NeedSignatureCheck { get; set; }

        public UploadTargetType Target { get; set; }

        List<FileAction> _Actions = new List<FileAction>();
        /// <summary>
        /// Only the reference is read-only; entries are edited in place, and GetObjectData writes
        /// whatever the list holds.
        /// </summary>
        public List<FileAction> Actions
        {
            get { return _Actions; }
        }
        #endregion

        /// <summary>
        /// Writes the same names the serialization constructor reads, so the two must be kept in
        /// step.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Name", Name);
            info.AddValue("ServerName", ServerName);
            info.AddValue("PortalName", PortalName);
            info.AddValue("User", User);
            info.AddValue("Password", Password);
            info.AddValue("LogFile", LogFile);
            info.AddValue("Interval", Interval);
            info.AddValue("Enabled", Enabled);
            info.AddValue("UseSSL", UseSSL);
            info.AddValue("DownloadEverything", DownloadEverything);
            info.AddValue("EnableLogging", EnableLogging);
            info.AddValue("NeedPDF", NeedPDF);
            info.AddValue("NeedTIFF", NeedTIFF);
            info.AddValue("NeedXML", NeedXML);
            info.AddValue("NeedCSV", NeedCSV);
            info.AddValue("NeedSignature", NeedSignature);
            info.AddValue("NeedSignatureCheck", NeedSignatureCheck);
            info.AddValue("Target", (int)Target);
            object[] odata = new object[Actions.Count];
            for (int i = 0; i < Actions.Count; i++)
                odata[i] = Actions[i].GetObject();
            info.AddValue("Actions", odata);
        }

        /// <summary>
        /// Settings are the same when their names are: a name is unique in the settings file
        /// </summary>
        public override bool Equals(object obj)
        {
            // Two jobs with the same Name are equal whatever their other settings; LoadConfig
            // relies on this to match a running worker to its job after a reload.
            PortalSettings settings = obj as PortalSettings;
            return settings != null && settings.Name == Name;
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, since both use only Name.
            return Name.GetHashCode();
        }
    }
    #endregion

    #region FileAction
    /// <summary>
    /// This class represents a Portal Client file processing action
    /// </summary>
    [Serializable]
    public class FileAction : FileClassBase
    {
        /// <summary>
        /// Enumerates the possible actions Portal Client can do for a file
        /// </summary>
        public enum ActionType
        {
            /// <summary>
            /// save plain file
            /// </summary>
            Save = 0,
            /// <summary>
            /// extract zip file
            /// </summary>
            Extract = 1,
            /// <summary>
            /// obsolete
            /// </summary>
            B2B = 2,		
            /// <summary>
            /// obsolete
            /// </summary>
            Archiv = 3,		
            /// <summary>
            /// obsolete
            /// </summary>
            BW = 4,			
            /// <summary>
            /// obsolete
            /// </summary>
            Transform = 5,
            /// <summary>
            /// obsolete
            /// </summary>
            Execute = 6,		
            /// <summary>
            /// obsolete
            /// </summary>
            Inoxision = 7,
            /// <summary>
            /// execute external provider
            /// </summary>
            External = 9
        }

        public FileAction() : base()
        {
        }

        /// <summary>
        /// The stream holds one of two layouts. When ProviderGUID is present the action is External
        /// and its provider settings are read; when it is absent, GetString throws and the catch
        /// reads the TargetDirectory and Action layout.
        /// </summary>
        protected FileAction(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                ProviderGUID = info.GetString("ProviderGUID");
                try
                {
                    // Raw bytes from the provider's own serializer, handed to the first provider
                    // whose ProviderGUID matches.
                    byte[] idata = (byte[])info.GetValue("ProviderSettings", typeof(byte[]));
                    if (idata != null)
                    {
                        // When no provider matches or reading fails in any way, ProviderSettings
                        // stays null and the action still loads as External.
                        foreach (IOutputProvider prov in Shared.Provider)
                        {
                            if (prov.ProviderGUID == ProviderGUID)
                            {
                                ProviderSettings = prov.Settings.Deserialize(new MemoryStream(idata));
                                break;
                            }
                        }
                    }
                }
                catch { 
                }
                // Action is not stored for external actions; it follows from the presence of
                // ProviderGUID.
                this.Action = ActionType.External;
            }
            catch
            {
                // Layout with a target directory and an ActionType number.
                TargetDirectory = info.GetString("TargetDirectory");
                this.Action = (ActionType)info.GetInt32("Action");
            }
        }

        #region Properties

        string _TargetDirectory = "";
        /// <summary>
        /// Represents the current target directory [currently only relative paths are supported]
        /// </summary>
        public string TargetDirectory
        {
            get { return _TargetDirectory; }
            set { _TargetDirectory = (value == null ? "" : value); }
        }

        /// <summary>
        /// Defaults to Save (0) when never set.
        /// </summary>
        ActionType _Action;
        /// <summary>
        /// Represents the processing action to do [Extract recommended]
        /// </summary>
        public ActionType Action
        {
            get { return _Action; }
            set { _Action = value; }
        }

        string _ProviderGUID = "";
        public string ProviderGUID
        {
            get { return _ProviderGUID; }
            // Null becomes "", so comparisons with provider GUIDs never see null.
            set { _ProviderGUID = (value != null ? value : ""); }
        }

        /// <summary>
        /// Object defined by a provider; only the provider named by ProviderGUID serializes and
        /// deserializes it.
        /// </summary>
        object _ProviderSettings;
        public object ProviderSettings
        {
            get { return _ProviderSettings; }
            set { _ProviderSettings = value; }
        }
        #endregion
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Only one layout is written: a non-external action drops ProviderGUID and
            // ProviderSettings, and an external one drops TargetDirectory.
            if (Action != ActionType.External)
            {
                info.AddValue("TargetDirectory", TargetDirectory);
                info.AddValue("Action", (int)Action);
            }
            else
            {
                info.AddValue("ProviderGUID", ProviderGUID);
                // ProviderSettings is left out when null or when no listed provider has this GUID.
                if (ProviderSettings != null)
                {
                    foreach (IOutputProvider provider in Shared.Provider)
                    {
                        if (provider.ProviderGUID == ProviderGUID)
                        {
                            using (Stream s = provider.Settings.Serialize(ProviderSettings))
                            {
                                // Rewound first so the whole stream is copied into the byte array.
                                s.Position = 0;

                                byte[] data = new byte[s.Length];
                                s.Read(data, 0, data.Length);
                                s.Close();
                                info.AddValue("ProviderSettings", data);
                            }
                            break;
                        }
                    }
                }
            }
        }

    }
    #endregion

    #region Crypting
    /// <summary>
    /// Turns a string into Base64 text and back using a password; Encrypt pairs with Decrypt and
    /// DESEncrypt with DESDecrypt, and the two pairs are not interchangeable.
    /// </summary>
    public class Crypting
    {
        public Crypting()
        {
        }

        public static string Encrypt(string Text, string Password)
        {
            // Text and password are taken as UTF-16 bytes, two per character.
            byte[] bText = Encoding.Unicode.GetBytes(Text);
            byte[] bPassword = Encoding.Unicode.GetBytes(Password);

            int Position = -1;
            for (int i = 0; i <= bText.Length - 1; i++)
            {
                Position += 1;
                // Password bytes repeat cyclically: with a 6-byte password, text byte 6 uses
                // password byte 0 again.
                if (Position > bPassword.Length - 1)
                {
                    Position = 0;
                }

                int cText = bText[i];
                int cPassword = bPassword[Position];
                cText += cPassword;

                // Sums above 255 wrap by subtracting 255: 200 + 100 = 300 becomes 45, and Decrypt
                // turns 45 − 100 = −55 back into 200.
                if (cText > 255)
                {
                    cText -= 255;
                }

                bText[i] = (byte)cText;
            }

            // The shifted bytes are read as a UTF-16 string, and that string's bytes are
            // Base64-encoded.
            return String2base64(Encoding.Unicode.GetString(bText));
        }

        public static string String2base64(string Text)
        {
            // Base64 of the UTF-16 bytes of Text; base642String is the inverse.
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(Text));
        }

        /// <summary>
        /// Generates an encrypted string based on the specified text and password.
        /// </summary>
        public static string DESEncrypt(string InputText, string Password)
        {
            // Create the Rijndael encryptor with our salt and hashing
            RijndaelManaged RM = new RijndaelManaged();
            // Plaintext is UTF-16, as DESDecrypt decodes it. The salt is the ASCII digits of the
            // password length, e.g. "10" for ten characters. The key is the first 32 derived bytes
            // and the IV the next 16, so DESDecrypt must ask for them in the same order to get the
            // same pair.
            byte[] PlainText = Encoding.Unicode.GetBytes(InputText);

            // Use the Length of the password as our salt
            byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());

            // Create a PasswordDeriveBytes object
            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);

            // Create a encryptor from the key and IV
            ICryptoTransform Encryptor = RM.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

            // Create a MemoryStream used to hold our CipherText until we're ready
            MemoryStream MemStream = new MemoryStream();

            // Create a CryptoStream connecting both the encryptor and our stream together
            CryptoStream CryptStream = new CryptoStream(MemStream, Encryptor, CryptoStreamMode.Write);

            // Write out PlainText to our crypto stream
            CryptStream.Write(PlainText, 0, PlainText.Length);
            // FlushFinalBlock writes the last padded block, so MemStream holds the full ciphertext
            // before ToArray reads it.
            CryptStream.FlushFinalBlock();

            // Convert our created CipherText to a string
            byte[] CipherBytes = MemStream.ToArray();
            MemStream.Close();
            CryptStream.Close();
            // The result is Base64 of the ciphertext, the form MailTools passes to DESDecrypt for
            // the SMTP password.
            string CipherText = Convert.ToBase64String(CipherBytes);

            // Free up any variables
            RM = null;
            PlainText = null;
            Salt = null;
            SecretKey = null;
            Encryptor = null;
            MemStream = null;
            CryptStream = null;
            CipherBytes = null;

            // return the CipherText
            return CipherText;
        }

        public static string Decrypt(string Text, string Password)
        {
            // Reverses Encrypt: Base64 back to a UTF-16 string, then to bytes, from which the same
            // cyclic password bytes are subtracted.
            byte[] bText = Encoding.Unicode.GetBytes(base642String(Text));
            byte[] bPassword = Encoding.Unicode.GetBytes(Password);

            int Position = -1;
            for (int i = 0; i <= bText.Length - 1; i++)
            {
                Position += 1;
                if (Position > bPassword.Length - 1)
                {
                    Position = 0;
                }

                int cText = bText[i];
                int cPassword = bPassword[Position];
                cText -= cPassword;

                // A negative result wraps by adding 255, undoing the subtraction in Encrypt.
                if (cText < 0)
                {
                    cText += 255;
                }

                bText[i] = (byte)cText;
            }

            return Encoding.Unicode.GetString(bText);
        }

        public static string base642String(string Text)
        {
            return Encoding.Unicode.GetString(Convert.FromBase64String(Text));
        }

        /// <summary>
        /// Generates an unencrypted string from the specified encrypted string and password.
        /// </summary>
        public static string DESDecrypt(string InputText, string Password)
        {
            // Create the decryptor with our salt and hashing
            RijndaelManaged RM = new RijndaelManaged();
            byte[] DecryptedData;
            // InputText must be Base64 as produced by DESEncrypt; otherwise Convert throws
            // FormatException.
            byte[] EncryptedData = Convert.FromBase64String(InputText);

            // Use the Length of the password as our salt
            byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());

            // Create a PasswordDeriveBytes object
            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);

            // Create a decryptor from the key and IV
            ICryptoTransform Decryptor = RM.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

            // Create a Memory stream from our EncryptedData and turn that into a CryptoStream
            MemoryStream MemStream = new MemoryStream(EncryptedData);
            // Salt, key and IV are derived exactly as in DESEncrypt, so only the same password
            // reproduces the plaintext; another password yields other bytes or an exception.
            CryptoStream Crypt = new CryptoStream(MemStream, Decryptor, CryptoStreamMode.Read);

            // Convert the decrypted stream data to a byte array
            DecryptedData = new byte[EncryptedData.Length];
            // The buffer has the ciphertext length, which padding makes at least as long as the
            // plaintext; length is the count actually returned, and only those bytes are decoded.
            int length = Crypt.Read(DecryptedData, 0, DecryptedData.Length);
            MemStream.Close();
            Crypt.Close();
            string DecryptedText = Encoding.Unicode.GetString(DecryptedData, 0, length);
            
            // Free up any variables
            RM = null;
            EncryptedData = null;
            Salt = null;
            SecretKey = null;
            Decryptor = null;
            MemStream = null;
            Crypt = null;

            length = 0;

            // Return the decrypted string
            return DecryptedText;
        }
    }
    #endregion
}
