/*
 * Keeps string settings as key=value pairs in a NameValueCollection, loaded from a file or a
 * string and written back to a file. Every read and write of a value goes through the indexer. It
 * first maps a key to the spelling already stored, using the case-insensitive GetKey, and then
 * checks it with ContainsKey, so "SMTPServer" and "smtpserver" address the same entry. A missing
 * value reads as "", and assigning "" or null deletes the entry, so an empty value is never
 * stored. FileName remembers the last path given to Load or Save, for use by the parameterless
 * overloads.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace cydavia.PortalClient
{
    public class IniFile
    {
        NameValueCollection _Data = new NameValueCollection();
        string _FileName = "";

        public IniFile()
        {
        }

        /// <summary>
        /// With load true the file is read at once, and a missing or unreadable file just leaves
        /// the data empty; with false only the name is kept for a later Load or Save.
        /// </summary>
        public IniFile(string fileName, bool load)
        {
            if (load)
                Load(fileName);
            else
                FileName = fileName;
        }

        public NameValueCollection Data
        {
            get { return _Data; }
        }

        public string FileName
        {
            get { return _FileName; }
            // Null becomes "", so FileName is never null.
            set { _FileName = (value == null ? "" : value); }
        }

        public string this[string key]
        {
            get
            {
                // GetKey turns e.g. "smtpserver" into a stored "SMTPServer", so the exact-match
                // ContainsKey below finds it.
                string datakey = GetKey(key);
                if (!ContainsKey(datakey))
                    return "";
                else
                    return Data[datakey];
            }
            set
            {
                string datakey = GetKey(key);
                // Deleting on empty keeps the rule that no stored value is "", which is why the
                // getter can report "" for a missing key.
                if (value == null || value == "")
                {
                    if (ContainsKey(datakey))
                        Data.Remove(datakey);
                }
                else
                    Data[datakey] = value;
            }
        }

        public bool Load()
        {
            return Load(FileName);
        }

        public bool Load(string fileName)
        {
            try
            {
                // The name and the data are reset before the existence check, so a failed load
                // still clears old values and leaves the new name for a later Save.
                FileName = fileName;
                _Data = new NameValueCollection();
                if (!File.Exists(FileName))
                    return false;

                StreamReader sr = new StreamReader(FileName);
                // Carriage returns are dropped so CRLF and LF files split alike; lines without "="
                // are skipped.
                string[] lines = sr.ReadToEnd().Replace("\r", "").Split("\n".ToCharArray());
                foreach (string line in lines)

                    if (line.Contains("="))
                    {
                        // Splitting into at most two parts keeps any later "=" in the value:
                        // "Path=a=b" gives key "Path" and value "a=b". Keys and values are not
                        // trimmed, and a later duplicate key in any case overwrites the value
                        // under the first spelling.
                        string[] pair = line.Split("=".ToCharArray(), 2);
                        if (pair.Length == 2)
                            this[pair[0]] = pair[1];
                    }

                sr.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void LoadFromString(string data)
        {
            FileName = "";
            _Data = new NameValueCollection();
            // Same parsing as Load but without a try block, so a null string throws instead of
            // returning false.
            string[] lines = data.Replace("\r", "").Split("\n".ToCharArray());
            foreach (string line in lines)

                if (line.Contains("="))
                {
                    string[] pair = line.Split("=".ToCharArray(), 2);
                    if (pair.Length == 2)
                        this[pair[0]] = pair[1];
                }
        }

        public bool Save()
        {
            return Save(FileName);
        }

        public bool Save(string fileName)
        {
            try
            {
                FileName = fileName;
                // The old file is removed before writing; any exception returns false, and the
                // file may then be absent or partly written.
                if (File.Exists(FileName))
                    File.Delete(FileName);
            
                StreamWriter sw = new StreamWriter(FileName, false); 
                foreach (string key in Data.Keys)
                    sw.WriteLine(key + "=" + this[key]);
                sw.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetKey(string key)
        {
            // Linear, case-insensitive scan; with no match the key comes back unchanged, so a
            // setter creates it with the caller's spelling.
            string lowerkey = key.ToLower();
            foreach (string datakey in Data.Keys)
                if (datakey.ToLower() == lowerkey)
                    return datakey;
            return key;
        }

        public bool ContainsKey(string key)
        {
            // Exact, case-sensitive comparison; callers pass keys already normalised by GetKey.
            foreach (string datakey in Data.Keys)
                if (datakey == key)
                    return true;
            return false;
        }
    }
}
