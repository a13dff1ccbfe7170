using System;
using System.IO;
using System.Collections.Generic;

namespace cydavia.PortalClient
{
    /// <summary>
    /// A document of the portal: its informations from the file list and its downloaded zip
    /// </summary>
    public class PortalFile
    {
        public string ID = "";
        public string Date = "";
        public string Number = "";
        public string Biller = "";
        public string Type = "";
        public string Amount = "";
        public string Customer = "";
        public string FileName = "";

        /// <summary>
        /// Maps each file type (att = the downloaded zip, xml, csv, pdf, tif, add = zip of additional data) to its file name
        /// </summary>
        public IniFile NameMapping = new IniFile();
        public bool UseNameMapping;
        public byte[] Data;
        /// <summary>
        /// The files written for the current action
        /// </summary>
        public List<string> Files = new List<string>();

        public string GetFileByType(string type, FileAction action, bool fullPath)
        {
            // the download itself keeps its unmapped name: Archiv and BW save it in the temp folder so and delete it by this name
            return GetFileByType(type, action, fullPath, UseNameMapping && type != "att");
        }

        /// <summary>
        /// Gets the name of the document's file of the specified type, null if the document has none.
        /// Unmapped names are made from the ID and the type; the full path is where the current action put the file.
        /// </summary>
        public string GetFileByType(string type, FileAction action, bool fullPath, bool mapped)
        {
            if (type != "transxml" && NameMapping[type] == "")
                return null;

            string name = mapped ? NameMapping[type] : ID + "." + type;
            // an unmapped name never equals a mapped one
            while (!mapped && Array.Exists(NameMapping.Data.AllKeys, key => NameMapping[key] == name))
                name = "_" + name;
            if (!fullPath)
                return name;

            foreach (string file in Files)
                if (Path.GetFileName(file) == name)
                    return file;
            return Path.Combine(action.TargetDirectory, name);
        }
    }
}
