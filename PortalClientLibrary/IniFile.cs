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
            set { _FileName = (value == null ? "" : value); }
        }

        public string this[string key]
        {
            get
            {
                string badkey = GetKey(key);
                if (!ContainsKey(badkey))
                    return "";
                else
                    return Data[badkey];
            }
            set
            {
                string badkey = GetKey(key);
                if (value == null || value == "")
                {
                    if (ContainsKey(badkey))
                        Data.Remove(badkey);
                }
                else
                    Data[badkey] = value;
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
                FileName = fileName;
                _Data = new NameValueCollection();
                if (!File.Exists(FileName))
                    return false;

                StreamReader sr = new StreamReader(FileName);
                string[] lines = sr.ReadToEnd().Replace("\r", "").Split("\n".ToCharArray());
                foreach (string line in lines)

                    if (line.Contains("="))
                    {
                        string[] line2 = line.Split("=".ToCharArray(), 2);
                        if (line2.Length == 2)
                            this[line2[0]] = line2[1];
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
            string[] lines = data.Replace("\r", "").Split("\n".ToCharArray());
            foreach (string line in lines)

                if (line.Contains("="))
                {
                    string[] line2 = line.Split("=".ToCharArray(), 2);
                    if (line2.Length == 2)
                        this[line2[0]] = line2[1];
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
            string key1 = key.ToLower();
            foreach (string key2 in Data.Keys)
                if (key2.ToLower() == key1)
                    return key2;
            return key;
        }

        public bool ContainsKey(string key)
        {
            foreach (string key2 in Data.Keys)
                if (key2 == key)
                    return true;
            return false;
        }
    }
}
