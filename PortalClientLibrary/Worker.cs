/*
 * Runs one download configuration against the portal server. It fetches the list of new (or all)
 * documents, downloads each one and passes it through every configured output action in turn. Work
 * starts a one-shot 100 ms timer whose handler calls DoAction on a timer thread; DoAction pages
 * through the list while the server reports more files, then starts Timer, whose handler raises
 * OnDone once no run is in progress. The action handlers share the document's Files list, which
 * each save or extract step fills and which is cleared after every action, so full paths resolve
 * only to files written for the current action. Errors are logged, mailed and written to the event
 * log rather than thrown, and the class also serves output providers as their tools object.
 */
using System;
using System.Text;
using System.Timers;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Xsl;
using Xceed.FileSystem;
using Xceed.Zip;
using cydavia.PortalClient;
using cydavia.PortalClient.Properties;
using cydavia.PortalClient.PortalClientInterfaces;

namespace cydavia.PortalClient
{
    /// <summary>
    /// The tools interfaces are implemented explicitly, so providers reach those members only
    /// through the interface types.
    /// </summary>
    public class Worker : IOutputProviderTools2, IOutputProviderTools
    {
        private PortalSettings _Config;
		/// <summary>
		/// _StartTimer fires once shortly after Work to run DoAction; _Timer ends the run after
		/// Config.Interval seconds.
		/// </summary>
		private System.Timers.Timer _StartTimer = new System.Timers.Timer();
		private System.Timers.Timer _Timer = new System.Timers.Timer();
		private bool _Running = false;
		private bool _Interrupt = false;
		private PortalService PortalService;
		private System.Diagnostics.EventLog LOG;
		private PortalSettingsFile DAT;
		private IniFile INI;
		/// <summary>
		/// Set from the X-MD5-Hash response header by the GET variant of WebRequest, and cleared
		/// before each such request, so a failed request leaves it null.
		/// </summary>
		private string LASTDOWNLOADHASH = null;
		/// <summary>
		/// _MoreAvailable tells DoAction to request another page. _FileCounter counts list entries
		/// received and is sent back as filecounter while downloading everything.
		/// </summary>
		private bool _MoreAvailable = false;
		private int _FileCounter = 0;

		public delegate void DoneDelegate(Worker worker);

		public Worker(PortalSettings config, PortalService portalService, System.Diagnostics.EventLog log, PortalSettingsFile dat, IniFile ini)
		{
			DAT = dat;
			LOG = log;
			INI = ini;
			this.PortalService = portalService;
			this._Config = config;
			this.Log("Instance created");
			// Interval is in seconds: 300 gives 300000 ms before Timer_Elapsed ends the run.
			Timer.Interval = this.Config.Interval * 1000;
		}

		public int FileCounter
		{
			get
			{
				return _FileCounter;
			}
		}
		public bool MoreAvailable
		{
			get
			{
				return _MoreAvailable;
			}
		}
        public PortalSettings Config
        {
            get
            {
                return _Config;
            }
        }
		public System.Timers.Timer Timer
		{
			get
			{
				return _Timer;
			}
		}
		public bool Running
		{
			get
			{
				return _Running;
			}
		}
		public bool Interrupt
		{
			get
			{
				return _Interrupt;
			}
			set
			{
				_Interrupt = value;
			}
        }
        public string RequestURL
        {
            get
            {
                // Builds the base address from the scheme and the server name with a trailing
                // slash; the script path is appended to it.
                string requrl = "http";
                if (this.Config.UseSSL)
                    requrl += "s";
                requrl += "://" + this.Config.ServerName + "/";
                return requrl;
            }
        }
		public NameValueCollection RequestParam
		{
			get
			{
				// A fresh collection on each access, so callers can add their own keys without
				// affecting later requests.
				NameValueCollection collection = new NameValueCollection();
				collection["username"] = this.Config.User;
				StringBuilder password = new StringBuilder();
				// The password is not sent as typed: it is the SHA-1 of its bytes in the system
				// default code page, written as 40 uppercase hex digits.
				foreach (byte hashpart in SHA1.Create().ComputeHash(Encoding.Default.GetBytes(this.Config.Password)))
					password.Append(String.Format("{0:X2}", hashpart));
				collection["pass"] = password.ToString();
				collection["pid"] = this.Config.PortalName;
				collection["version"] = "1";
				return collection;
			}
        }
        public void Work()
        {
            Log("Start to work");
            // Running DoAction from a timer handler returns control to the caller at once; the
            // handler stops the timer so it fires only once.
            _StartTimer.Interval = 100;
            _StartTimer.Elapsed += new ElapsedEventHandler(_StartTimer_Elapsed);
            _StartTimer.Start();
        }
        private void _StartTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _StartTimer.Stop();
            // DoAction returns true after a complete run and has then started Timer itself. On
            // false the timer is started here unless an interrupt was requested, in which case
            // OnDone is raised at once.
            if (!DoAction() && !Interrupt)
            {
                Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
                Timer.Start();
            }
            else if (Interrupt)
            {
                Log("Work done (interrupted)");
                if (OnDone != null)
                    OnDone(this);
            }
        }
		private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Fires once per run. If DoAction is still working, the handler waits in 100 ms steps
			// so that OnDone is raised only after Running clears.
			Timer.Stop();
			if (Running)
			{
				this.Log("Still running, but forced to tell that work has been done!");
				while (Running)
					Thread.Sleep(100);
			}
			Log("Work done");
			if(OnDone != null)
				OnDone(this);
		}

		/// <summary>
		/// Runs one complete pass and returns true when it finishes. False means it was interrupted
		/// before starting or an exception escaped the loop. Running stays set for the duration so
		/// Timer_Elapsed can wait for it.
		/// </summary>
		public bool DoAction()
		{
			if (Interrupt)
			{
				this.Log("Interrupted");
				return false;
			}
			this.Log("Doing actions");
			_Running = true;

			bool first = true;

			try
			{
				// There is always one list request, and further ones only while the last list
				// reported more files than it delivered. For example, a header of 50 with 20
				// entries sets MoreAvailable and requests the next page.
				while (MoreAvailable || first)
				{
					first = false;
					List<PortalFile> filelist = GetFileList();
					if (filelist != null)
					{
						// In download-everything mode, the first list that reports no further
						// files switches the configuration back to new documents only. It also
						// resets the counter and saves the settings file so the switch survives a
						// restart.
						if (Config.DownloadEverything && !MoreAvailable)
						{
							Log("Disable DownloadEverything");
							Config.DownloadEverything = false;
							_FileCounter = 0;
							DAT.Save(Path.Combine(IsolatedFileSystem.AssemblyPath, "pc.dat"));
						}
						int i = 0;
						foreach (PortalFile file in filelist)
						{
							// Checked before each document. The break leaves the rest of this page
							// undownloaded, and the event log entry is skipped when
							// DisableEventLog is 1.
							if (Interrupt)
							{
								Log("Interrupted");
								if (INI["DisableEventLog"] == "1")
									break;
								try
								{
									LOG.WriteEntry(this.Config.Name + ": Progress interrupted", EventLogEntryType.Information);
								}
								catch { }
								break;
							}
							i++;
							Log("File " + i + "/" + filelist.Count + " is #" + file.ID);
							// GetFile stores the downloaded bytes, or null on failure, in
							// file.Data. Null and empty downloads are reported by mail, and no
							// action runs for them.
							GetFile(file);
							if (file.Data == null)
							{
								Log("File data is null");
								PortalService.MailError("File " + file.ID + " was null");
							}
							else if (file.Data.Length == 0)
							{
								Log("File is empty");
								PortalService.MailError("File " + file.ID + " was empty");
							}
							else
							{
								string zip = "";
								// Actions run in their configured order on the same downloaded
								// bytes; each writes its own copies.
								foreach (FileAction action in Config.Actions)
								{
									switch (action.Action)
									{
										case FileAction.ActionType.Archiv:
										case FileAction.ActionType.Inoxision:
											if (action.Action == FileAction.ActionType.Archiv)
												Log("Output file to cydavia ARCHIV");
											else
												Log("Output file to Inoxision ARCHIV");
											// The archive actions save the zip in the temp folder
											// under its unmapped name and extract it into a temp
											// folder named after the mapped att name. PutArchiv
											// then moves the results to the target directory and
											// deletes both temp items.
											zip = Path.Combine(Path.GetTempPath(), file.GetFileByType("att", action, false, false));
											SaveFile(file, action, zip);
											ExtractFiles(file, action, zip, Path.Combine(Path.GetTempPath(), file.FileName));
											PutArchiv(file, action);
											break;
										case FileAction.ActionType.B2B:
											Log("Output file to cydavia B2B");
											PutB2B(file, action);
											break;
										case FileAction.ActionType.BW:
											Log("Output file to BüroWARE");
											// BW keeps the zip in the temp folder but extracts
											// straight into the target directory, where PutBW
											// reads the XML.
											zip = Path.Combine(Path.GetTempPath(), file.GetFileByType("att", action, false, false));
											SaveFile(file, action, zip);
											ExtractFiles(file, action, zip, action.TargetDirectory);
											PutBW(file, action);
											break;
										case FileAction.ActionType.Extract:
											Log("Extracting file");
											// SaveFile without a name writes to the target
											// directory. The one-argument ExtractFiles then finds
											// that saved path through Files and extracts into a
											// subfolder named after it.
											SaveFile(file, action);
											ExtractFiles(file, action);
											break;
										case FileAction.ActionType.Save:
											Log("Saving file");
											SaveFile(file, action);
											break;
										case FileAction.ActionType.Transform:
											Log("Transforming XML");
											SaveFile(file, action);
											ExtractFiles(file, action);
											// The transformation uses Transform.xsl from the
											// target directory.
											TransformXml(file, action);
											break;
										case FileAction.ActionType.Execute:
											Log("Executing batch");
											SaveFile(file, action);
											ExtractFiles(file, action);
											// The batch runs after extraction, so it can use the
											// extracted files.
											ExecuteBatch(file, action);
											break;
										case FileAction.ActionType.External:
											try
											{
												IOutputProvider provider = null;
												// The provider is looked up by GUID among those
												// loaded; its exceptions are caught here so the
												// remaining actions still run.
												foreach (var p in Shared.Provider)
												{
													if (p.ProviderGUID == action.ProviderGUID)
													{
														provider = p;
														break;
													}
												}
												if (provider != null)
												{
													Log("Giving file to provider \"" + provider.DisplayName + "\"");
													// The worker passes itself as the tools object, so
													// the provider can log, mail, extract or set
													// Interrupt.
													provider.Provide(file, action.ProviderSettings, this);
												}
												else
													Log("Unknown provider: " + action.ProviderGUID);
											}
											catch (Exception ex)
											{
												this.Log("OutputProvider error: " + ex.Message);
												Logging.Write(ex.ToString());
												PortalService.MailError(ex.ToString());
												if (INI["DisableEventLog"] != "1")
													try
													{
														LOG.WriteEntry(this.Config.Name + ": OutputProvider " + action.ProviderGUID + " error: " + ex.ToString(), EventLogEntryType.FailureAudit);
													}
													catch { }
											}
											break;
										default:
											this.Log("Unknown action " + action.Action.ToString());
											if (INI["DisableEventLog"] != "1")
												try
												{
													LOG.WriteEntry(this.Config.Name + ": Unknown action type " + action.Action.ToString(), EventLogEntryType.Warning);
												}
												catch { }
											break;
									}
									// Clears the paths written by this action, so the next
									// action's full-path lookups fall back to its own target
									// directory.
									file.Files.Clear();
								}
							}
						}
					}
				}

				this.Log("Actions done");
				// After a complete pass Timer is started, so Timer_Elapsed raises OnDone after the
				// configured interval.
				_Running = false;
				Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
				Timer.Start();
				return true;
			}
			catch (Exception ex)
			{
				// Any exception not caught by the handlers ends the whole pass; the remaining
				// documents wait for the next run.
				this.Log("Error: " + ex.Message);
				Logging.Write(ex.ToString());
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error doing action: " + ex.ToString(), EventLogEntryType.Error);
					}
					catch { }
				this.Log("Actions done");
				_Running = false;
				return false;
			}
		}
		private List<PortalFile> GetFileList()
		{
			string listtext = "";
			// Cleared first, so every failure path returns with MoreAvailable false and ends
			// DoAction's paging loop.
			_MoreAvailable = false;

			try
			{
                NameValueCollection param = this.RequestParam;
                if (this.Config.DownloadEverything)
				{
                    param["request"] = "all";
					// Omitted while the counter is 0.
					if (FileCounter > 0)
                        param["filecounter"] = FileCounter.ToString();
				}
				else
                    param["request"] = "new";
                param["target"] = (this.Config.Target == PortalSettings.UploadTargetType.Received) ? "received" : "sent";
				byte[] bytes = this.WebRequest(this.RequestURL + "intern/belegdownload.php", param);
				if (bytes == null)
					return null;
				listtext = Encoding.UTF8.GetString(bytes);
				string[] lines = listtext.Split("\n".ToCharArray());
				// A reply with fewer than two lines lacks the status or the count and is treated
				// as malformed.
				if (lines.Length < 2)
				{
					this.Log("Invalid server response format");
					PortalService.MailError("Invalid server response format: " + listtext);
					if (INI["DisableEventLog"] != "1")
						try
						{
							LOG.WriteEntry(this.Config.Name + ": Invalid server response format: " + listtext, EventLogEntryType.FailureAudit);
						}
						catch { }
					return null;
				}
				else if(lines[0] != "0")
				{
					Log("Error receiving file list: " + lines[1]);
					PortalService.MailError("Error receiving file list: " + listtext);
					if (INI["DisableEventLog"] != "1")
						try
						{
							LOG.WriteEntry(this.Config.Name + ": Error receiving file list: " + listtext, EventLogEntryType.FailureAudit);
						}
						catch { }
					return null;
				}
				else
				{
                    if (lines[1] == "0")
                        return new List<PortalFile>();
					this.Log("Parsing informations for " + lines[1] + " files");
					List<PortalFile> list = new List<PortalFile>();
					_MoreAvailable = true;
					int filecount = 0;
					for (int i = 2; i < lines.Length; i++)
					{
						if (lines[i].Trim() == "")
							break;
						// Counted before decoding, so entries skipped below for bad Base64, too
						// few fields or failed requirements still count toward both totals.
						filecount++;
						_FileCounter++;
						this.Log("Extracting informations for file #" + (i-1));
						string[] fields;
						try
						{
							fields = Encoding.UTF8.GetString(Convert.FromBase64String(lines[i])).Split("\n".ToCharArray());
						}
						catch
						{
							Log("WARNING: Could not decode file informations: " + lines[i]);
							Logging.Write("LINE: " + lines[i]);
							continue;
						}
						// Fields 0 to 6 are the document's properties, 7 to 12 flags compared to
						// 1, 13 the Base64 name mapping and 14 the mapping switch, so 15 fields
						// are needed.
						if (fields.Length < 15)
						{
							Log("Seems to come from an old version: Awaiting a minimum of 15 properties, " + fields.Length + " received");
							PortalService.MailError("It seems we're receiving data in an old format");
							if (INI["DisableEventLog"] != "1")
								try
								{
									LOG.WriteEntry(this.Config.Name + ": Data seems to come from an old version: Awaiting a minimum of 15 properties, " + fields.Length + " received\n" + lines[i], EventLogEntryType.Warning);
								}
								catch { }
							continue;
						}
						PortalFile file = new PortalFile();
						file.ID = fields[0];
						file.Date = fields[1];
						file.Number = fields[2];
						file.Biller = fields[3];
						file.Type = fields[4];
						file.Amount = fields[5];
						file.Customer = fields[6];
						// Each Need setting that is on requires its flag field to be 1. The
						// signature check flag is tested only when a signature is both required
						// and present. A document that fails any test is counted but left out of
						// the list.
						if (!this.Config.NeedXML || fields[7] == "1")
						{
							if (!this.Config.NeedCSV || fields[8] == "1")
							{
								if (!this.Config.NeedSignature || fields[9] == "1")
								{
									if (!this.Config.NeedSignatureCheck || !this.Config.NeedSignature || fields[9] != "1" || fields[10] == "1")
									{
										if (!this.Config.NeedPDF || fields[11] == "1")
										{
											if (!this.Config.NeedTIFF || fields[12] == "1")
											{
												try
												{
													// The mapping text is decoded with the system
													// default code page, unlike the UTF-8 list.
													file.NameMapping.LoadFromString(Encoding.Default.GetString(Convert.FromBase64String(fields[13])));
												}
												catch
												{
													Log("WARNING: Could not decode file mapping informations: " + fields[13]);
													Logging.Write("LINE: " + lines[i]);
													continue;
												}
												// FileName is the mapped name of the zip; the
												// archive actions use it as their temp extraction
												// folder.
												file.FileName = file.NameMapping["att"];
												file.UseNameMapping = fields[14] == "1";
												this.Log("Forced to load " + file.ID);
												list.Add(file);
											}
										}
									}
								}
							}
						}
					}
					// The header count is compared with the non-blank lines counted: a header of
					// 50 with 20 entries means more pages. A count that is not a number throws and
					// ends in the catch block.
					if (int.Parse(lines[1]) != filecount)
					{
						Log("More files are available from server");
						_MoreAvailable = true;
					}
					else
						_MoreAvailable = false;
					return list;
				}
			}
			catch (Exception ex)
			{
				_MoreAvailable = false;
				Log("Error getting file list: " + ex.Message);
				Logging.Write(ex.ToString() + "\n" + listtext);
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error receiving file list: " + ex.ToString() + "\n" + listtext, EventLogEntryType.FailureAudit);
					}
					catch { }
				return null;
			}
		}

		/// <summary>
		/// Downloads one document's zip by POST with action download. file.Data ends up null when
		/// the request fails or throws; an empty reply is logged here and reported by DoAction.
		/// </summary>
		private void GetFile(PortalFile file)
		{
			byte[] bytes = null;
			try
			{
                this.Log("Receiving file " + file.ID);
                NameValueCollection param = this.RequestParam;
                param["action"] = "download";
                param["file"] = file.ID;
                param["target"] = (this.Config.Target == PortalSettings.UploadTargetType.Received) ? "received" : "sent";
                bytes = this.WebRequest(this.RequestURL + "intern/belegdownload.php", param);
				if (bytes.Length == 0)
				{
					this.Log("Server didn't send any file contents!");
					if (INI["DisableEventLog"] != "1")
						try
						{
							LOG.WriteEntry(this.Config.Name + ": Server didn't send any file contents for file " + file.ID, EventLogEntryType.Warning);
						}
						catch { }
				}
			}
			catch (Exception ex)
			{
				this.Log("Error receiving file data: " + ex.Message);
				Logging.Write(ex.ToString());
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error receiving file \"" + file.ID + "\": " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
			file.Data = bytes;
		}
		private void ExtractFiles(PortalFile file, FileAction action)
		{
			ExtractFiles(file, action, file.GetFileByType("att", action, true));
		}
		private void ExtractFiles(PortalFile file, FileAction action, string filename)
		{
			// The zip is found through Files: a saved 123.att in the target directory is extracted
			// into the folder 123 there.
			ExtractFiles(file, action, filename, Path.Combine(action.TargetDirectory, Path.GetFileNameWithoutExtension(filename)));
		}
		/// <summary>
		/// Extracts every entry of the zip into targetdirectory and records each written path in
		/// Files. It then handles two special entries: the XML, whose embedded transformation is
		/// applied, and the additional-data zip, which is unpacked into its own subfolder. Errors
		/// are reported, not thrown.
		/// </summary>
		private void ExtractFiles(PortalFile file, FileAction action, string filename, string targetdirectory)
		{
			this.Log("Extracting files from \"" + filename + "\" to \"" + targetdirectory + "\"");

			try
			{
				if (!Directory.Exists(targetdirectory))
					Directory.CreateDirectory(targetdirectory);

				ZipArchive zip = new ZipArchive(new DiskFile(filename));
				AbstractFile[] files = zip.GetFiles(true, "*.*");
				string addzip = null;
				string xml = null;
				foreach (AbstractFile zippedfile in files)
				{
					Log("Extracting \"" + zippedfile.Name + "\"");
					// Entries are recognised by the names GetFileByType gives for xml and add,
					// mapped or not as the document says.
					if (zippedfile.Name == file.GetFileByType("xml", action, false))
						xml = zippedfile.Name;
					if (zippedfile.Name == file.GetFileByType("add", action, false))
						addzip = zippedfile.Name;
					string diskfile = Path.Combine(targetdirectory, zippedfile.Name);
					zippedfile.CopyTo(new DiskFile(diskfile), true);
					file.Files.Add(diskfile);
				}

				if (xml != null)
				{
					// The full XML path is found in Files, because it was just added above.
					string trans = ParseXSL(file.GetFileByType("xml", action, true), true);
					if (trans != null)
					{
						// The transformed file gets the unmapped name built from the ID and
						// transxml, whatever the document's name mapping says.
						string transfile = Path.Combine(targetdirectory, file.GetFileByType("transxml", null, false, false));
						// GetTempFileName creates an empty file; deleting it first lets
						// FileMode.CreateNew take the unique name.
						string pfile = Path.GetTempFileName();
						File.Delete(pfile);
						using (StreamWriter sw = new StreamWriter(new FileStream(pfile, FileMode.CreateNew, FileAccess.Write, FileShare.None)))
						{
							sw.Write(trans);
							sw.Close();
						}
						TransformXml(file, action, file.GetFileByType("xml", action, true), pfile, transfile);
						file.Files.Add(transfile);
						File.Delete(pfile);
					}
				}

				if (addzip != null)
				{
					// The subfolder is named after the add zip without its extension, so extra.zip
					// gives extra. It is recorded in Files only when this call created it.
					string additionalpath = Path.Combine(targetdirectory, Path.GetFileNameWithoutExtension(addzip));
					if (!Directory.Exists(additionalpath))
					{
						Directory.CreateDirectory(additionalpath);
						file.Files.Add(additionalpath);
					}

					this.Log("Extracting additional data to \"" + additionalpath + "\"");
					// The add zip is read from the copy extracted above, not from inside the outer
					// archive.
					zip = new ZipArchive(new DiskFile(Path.Combine(targetdirectory, addzip)));
					files = zip.GetFiles(true, "*.*");
					foreach (AbstractFile zippedfile in files)
					{
						Log("Extracting \"" + zippedfile.Name + "\"");
						string diskfile = Path.Combine(additionalpath, zippedfile.Name);
						zippedfile.CopyTo(new DiskFile(diskfile), true);
						file.Files.Add(diskfile);
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Write(ex.ToString());
				this.Log("Error extracting files: " + ex.Message);
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error extracting file \"" + filename + "\" to \"" + targetdirectory + "\": " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
		}

		/// <summary>
		/// Returns the XSL held in the CDATA section of a DataTransformation element. It returns
		/// null when there is none, when it is empty or blank, or when reading fails. With loadFile
		/// the argument is a path; otherwise it is the XML text itself.
		/// </summary>
		private string ParseXSL(string xml, bool loadFile)
		{
			try
			{
				if (loadFile)
					using (StreamReader sr = new StreamReader(new FileStream(xml, FileMode.Open, FileAccess.Read, FileShare.Read)))
					{
						xml = sr.ReadToEnd();
						sr.Close();
					}
				if (xml.Contains("<DataTransformation><![CDATA[") && !xml.Contains("<DataTransformation><![CDATA[]]></DataTransformation>"))
				{
					// Singleline lets the dot match line breaks, so the pattern spans the whole
					// text and the replacement leaves only the captured CDATA content.
					string t = new System.Text.RegularExpressions.Regex(@"^.*<DataTransformation><!\[CDATA\[(.*)\]\]><\/DataTransformation>.*$", System.Text.RegularExpressions.RegexOptions.Singleline).Replace(xml, "$1");
					if (t.Trim() == "")
						return null;
					return t;
				}
				return null;
			}
			catch (Exception ex)
			{
				Logging.Write(ex.ToString());
				this.Log("Error parsing XSL: " + ex.Message);
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error parsing XSL: " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
				return null;
			}
		}
		/// <summary>
		/// Applies Transform.xsl from the target directory to the document's XML and writes the
		/// result there under the ID-based transxml name.
		/// </summary>
		private Stream TransformXml(PortalFile file, FileAction action)
		{
			return TransformXml(file, action, file.GetFileByType("xml", action, true), Path.Combine(action.TargetDirectory, "Transform.xsl"), Path.Combine(action.TargetDirectory, file.GetFileByType("transxml", action, false, false)));
		}
		/// <summary>
		/// Runs an XSLT file over the XML file. With a target file, the result replaces any
		/// existing file there and an empty MemoryStream is returned; with a null target, the
		/// result is in the returned stream. Returns null when the XML file is missing or anything
		/// fails.
		/// </summary>
		private Stream TransformXml(PortalFile file, FileAction action, string xmlfile, string xslfile, string targetfile)
		{
			try
            {
                if (xmlfile == null)
                    throw new Exception("XML source is strictly required for this operation");
                if (!File.Exists(xmlfile))
                    throw new Exception("XML source is strictly required for this operation");

                this.Log("Transforming XML \"" + xmlfile + "\" to \"" + targetfile + "\"");

                if (File.Exists(targetfile))
				{
					this.Log("Deleting existing file \"" + targetfile + "\"");
					File.Delete(targetfile);
				}

				XslCompiledTransform transformer = new XslCompiledTransform();
				transformer.Load(xslfile);
				MemoryStream ms = new MemoryStream();
				if (targetfile != null)
					transformer.Transform(xmlfile, targetfile);
				else
					transformer.Transform(xmlfile, null, ms);
				return ms;
			}
			catch (Exception ex)
			{
				Logging.Write(ex.ToString());
				this.Log("Error transforming XML: " + ex.Message);
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error transforming XML: " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
				return null;
			}
		}
		/// <summary>
		/// Hands a document to the two archive action types. It writes three files, named bw plus
		/// the MD5 of the ID, into the target directory: the document as pdf, a text file of its
		/// properties, and an inf file that lists both with metadata and attachments. It expects
		/// the extracted files in the temp folder under FileName, as DoAction prepares them.
		/// </summary>
		private void PutArchiv(PortalFile file, FileAction action)
		{
			try
			{
				string serial = "";
				// The mapping must name a pdf or a tif; otherwise nothing is written.
				if (file.GetFileByType("pdf", action, false) == null && file.GetFileByType("tif", action, false) == null)
					throw new Exception("PDF or TIFF format is strictly required!");
				if(action.Action.ToString() == "Archiv")
				{
					// The serial stays at this default unless the ini file beside the assembly
					// exists and its first line is exactly 20 characters. Before that check,
					// everything but letters, digits and the pipe sign is removed from the line.
					serial = "11111111111111111111";
					if (File.Exists(Path.Combine(IsolatedFileSystem.AssemblyPath, "maxxARCHIV.ini")))
					{
						using (StreamReader sr = new StreamReader(Path.Combine(IsolatedFileSystem.AssemblyPath, "maxxARCHIV.ini")))
						{
							serial = sr.ReadLine().Trim();
							sr.Close();
						}
						System.Text.RegularExpressions.Regex replacer = new System.Text.RegularExpressions.Regex(@"[^a-z|A-Z|0-9]");
						serial = replacer.Replace(serial, "");
						if (serial.Length != 20)
						{
							Log("Invalid cydavia ARCHIV serial in maxxARCHIV.ini: \"" + serial + "\" Using demo mode.");
							serial = "11111111111111111111";
						}
					}
				}
				StringBuilder id = new StringBuilder();
				// The MD5 of the ID as 32 uppercase hex digits gives a file name that stays the
				// same on every run for the same document.
				foreach (byte hashpart in MD5.Create().ComputeHash(Encoding.Default.GetBytes(file.ID)))
					id.Append(String.Format("{0:X2}", hashpart));

				string bwsource = id.ToString();
				List<string> attachments = new List<string>();
				// Every extracted file except the pdf is moved up into the temp folder itself,
				// replacing any file of the same name there, and listed as an attachment of the
				// inf file.
				foreach (string f in Directory.GetFiles(Path.Combine(Path.GetTempPath(), file.FileName)))
				{
					if (f != file.GetFileByType("pdf", action, true))
					{
						string t = Path.Combine(Path.GetTempPath(), Path.GetFileName(f));
						if (File.Exists(t))
							File.Delete(t);
						File.Move(f, t);
						attachments.Add(t);
					}
				}
				if(File.Exists(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".pdf")))
				{
					this.Log("Deleting existing file \"" + Path.Combine(action.TargetDirectory, "bw" + bwsource + ".pdf") + "\"");
					File.Delete(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".pdf"));
				}
				if(file.GetFileByType("pdf", action, true) != null)
					File.Move(file.GetFileByType("pdf", action, true), Path.Combine(action.TargetDirectory, "bw" + bwsource + ".pdf"));
				else
				{
					// Without a pdf, the embedded tiff image is written under the pdf name.
					using (FileStream fs = new FileStream(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".pdf"), FileMode.CreateNew, FileAccess.Write))
					{
						fs.Write(cydavia.PortalClient.Properties.Resources.tiff, 0, cydavia.PortalClient.Properties.Resources.tiff.Length);
						fs.Close();
					}
				}
				// Removes the temp zip and the extraction folder along with anything left in it.
				File.Delete(Path.Combine(Path.GetTempPath(), file.GetFileByType("att", action, false)));
				Directory.Delete(Path.Combine(Path.GetTempPath(), file.FileName), true);
				if(File.Exists(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".txt")))
				{
					this.Log("Deleting existing file \"" + Path.Combine(action.TargetDirectory, "bw" + bwsource + ".txt") + "\"");
					File.Delete(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".txt"));
				}
				using (StreamWriter sw = new StreamWriter(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".txt"), false))
				{
					// Seven lines of properties in a fixed order: amount, biller, date, ID,
					// number, customer, type.
					string content = String.Join("\n", new string[] {
						file.Amount,
						file.Biller,
						file.Date,
						file.ID,
						file.Number,
						file.Customer,
						file.Type,
					});
					// The csv was moved to the temp folder with the attachments, so it is read
					// there. Each row is split on semicolons into at most five parts, and the
					// fifth part, with any further semicolons, is appended as another line. Rows
					// with fewer parts are skipped.
					if (file.GetFileByType("csv", action, true) != null)
					{
                        using (StreamReader sr = new StreamReader(Path.Combine(Path.GetTempPath(), file.GetFileByType("csv", action, false))))
                        {
						    foreach (string row in sr.ReadToEnd().Split("\n".ToCharArray()))
						    {
							    string[] a = row.Trim().Split(";".ToCharArray(), 5);
							    if(a.Length == 5)
								    content += "\n" + a[4];
						    }
						    sr.Close();
                        }
					}
					sw.Write(content);
					sw.Close();
				}
				if(File.Exists(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".inf")))
				{
					this.Log("Deleting existing file \"" + Path.Combine(action.TargetDirectory, "bw" + bwsource + ".inf") + "\"");
					File.Delete(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".inf"));
				}
				// The inf file is one line in the system default code page: a run of spaces, then
				// key and value pairs each preceded by this separator, ending with the separator
				// and a line break. The sc key with the serial is written only for Archiv.
				string del = "õ";
				using (FileStream fs = new FileStream(Path.Combine(action.TargetDirectory, "bw" + bwsource + ".inf"), FileMode.CreateNew, FileAccess.Write))
				{
					StreamWriter sw = new StreamWriter(fs, Encoding.Default);
					sw.Write("                     ");
					sw.Write(del + "ao" + del + Path.Combine(action.TargetDirectory, "bw" + bwsource + ".pdf"));
					sw.Write(del + "dt" + del + Path.Combine(action.TargetDirectory, "bw" + bwsource + ".txt"));
					sw.Write(del + "dn" + del + "Beleg " + file.ID);
                    if (action.Action.ToString() == "Archiv")
						sw.Write(del + "sc" + del + serial);
					sw.Write(del + "dm" + del + Environment.MachineName);
					sw.Write(del + "du" + del + Environment.UserName);
					sw.Write(del + "ae" + del + "0");
					sw.Write(del + "02" + del + "[PORTAL.Belegart=" + file.Type + "]");
					sw.Write(del + "02" + del + "[PORTAL.Belegnummer=" + file.Number + "]");
					sw.Write(del + "02" + del + "[PORTAL.Lieferant=" + file.Biller + "]");
					sw.Write(del + "02" + del + "[PORTAL.Belegdatum=" + file.Date + "]");
					sw.Write(del + "02" + del + "[PORTAL.Bruttobetrag=" + file.Amount + "]");
					sw.Write(del + "02" + del + "[PORTAL.Kundennummer=" + file.Customer + "]");
					// Each attachment path becomes a 04 entry in brackets.
					foreach (string add in attachments)
						sw.Write(del + "04" + del + "[" + add + "]");
					sw.WriteLine(del);
					sw.Close();
				}
			}
			catch (Exception ex)
			{
				Logging.Write(ex.ToString());
                this.Log("Error giving files to " + action.Action.ToString() + ": " + ex.Message);
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
                        LOG.WriteEntry(this.Config.Name + ": Error giving files to " + action.Action.ToString() + ": " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
		}
		/// <summary>
		/// Drops a mail with the downloaded zip attached, named after the ID, into the target
		/// directory as a pickup file. With SpecifiedPickupDirectory, SmtpClient writes the message
		/// there instead of sending it. Sender and recipient are both the portal name at the server
		/// name.
		/// </summary>
		private void PutB2B(PortalFile file, FileAction action)
        {
            try
            {
                System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage(new MailAddress(Config.PortalName + "@" + Config.ServerName), new MailAddress(Config.PortalName + "@" + Config.ServerName));
				msg.Body = "Die Nachricht wurde am " + DateTime.Now.ToShortDateString() + " um " + DateTime.Now.ToShortTimeString() + " erfolgreich von '" + Config.User + "' heruntergeladen.";
                Attachment att = new Attachment(new MemoryStream(file.Data), file.ID + ".zip");
                msg.Attachments.Add(att);
                System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = action.TargetDirectory;
                client.Send(msg);
            }
            catch (Exception ex)
            {
                Logging.Write(ex.ToString());
                this.Log("Error giving files to cydavia B2B: " + ex.Message);
                PortalService.MailError(ex.ToString());
                if (INI["DisableEventLog"] != "1")
                    try
                    {
                        LOG.WriteEntry(this.Config.Name + ": Error giving files to cydavia B2B: " + ex.ToString(), EventLogEntryType.FailureAudit);
                    }
                    catch { }
            }
		}
		/// <summary>
		/// Transforms the extracted XML in memory with Standard.xsl from the target directory and
		/// appends the result to Standard.dta there, so each document adds to the same file. It
		/// then deletes the temp zip, which Files resolves as the att path.
		/// </summary>
		private void PutBW(PortalFile file, FileAction action)
		{
            try
            {
                string transxmlfile = Path.Combine(Path.GetTempPath(), file.GetFileByType("xml", action, true));
                if (transxmlfile == null)
                    throw new Exception("XML source is strictly required for this operation");
                using (MemoryStream ms = (MemoryStream)TransformXml(file, action, transxmlfile, Path.Combine(action.TargetDirectory, "Standard.xsl"), null))
                {
                    using (FileStream dtastream = new FileStream(Path.Combine(action.TargetDirectory, "Standard.dta"), FileMode.Append, FileAccess.Write))
                    {
                        dtastream.Write(ms.ToArray(), 0, (int)ms.Length);
                        dtastream.Close();
                    }
                }
                File.Delete(file.GetFileByType("att", action, true));
            }
			catch (Exception ex)
			{
				Logging.Write(ex.ToString());
				this.Log("Error giving files to BüroWARE: " + ex.Message);
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error giving files to BüroWARE: " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
		}
		/// <summary>
		/// Runs Exec.bat from the target directory, which is also its working folder, with two
		/// arguments: the ID escaped for cmd and the unmapped zip name in quotes. Output is only
		/// logged, and the exit code does not affect later actions.
		/// </summary>
		private void ExecuteBatch(PortalFile file, FileAction action)
		{
			try
			{
				string exec = Path.Combine(action.TargetDirectory, "Exec.bat");
                if (!File.Exists(exec))
                    throw new Exception("Could not find batch \"" + exec + "\"!");
                using (Process p = new Process())
				{
					p.StartInfo.WorkingDirectory = action.TargetDirectory;
					string attfile = file.GetFileByType("att", action, false);
					// A quote in the name would end the quoted argument early, so such a name is
					// rejected.
					if (attfile != null && attfile.IndexOf('"') >= 0)
						throw new Exception("Invalid file name \"" + attfile + "\"");
					p.StartInfo.Arguments = EscapeBatchArgument(file.ID) + " \"" + attfile + "\"";
					p.StartInfo.FileName = exec;
					p.StartInfo.CreateNoWindow = true;
					p.StartInfo.ErrorDialog = false;
					p.StartInfo.RedirectStandardError = true;
					p.StartInfo.RedirectStandardOutput = true;
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					
					Log("Executing \"" + exec + "\"");
					p.Start();
					// Both pipes are read asynchronously before WaitForExit, so a batch that fills
					// one pipe cannot block while the worker waits for it to exit.
					Task<string> error = p.StandardError.ReadToEndAsync();
					Task<string> output = p.StandardOutput.ReadToEndAsync();
					p.WaitForExit();
					Log("Exit code: " + p.ExitCode);

					string stderr;
					if (p.StandardError.BaseStream.CanRead)
					{
						stderr = error.Result;
						if (stderr != "")
							Log("Error: \"" + stderr + "\"");
					}
					string stdout;
					if (p.StandardOutput.BaseStream.CanRead)
					{
						stdout = output.Result;
						if (stdout != "")
							Log("Output: \"" + stdout + "\"");
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Write(ex.ToString());
				Log("Error executing batch: " + ex.Message);
				PortalService.MailError(ex.ToString());
				if(INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error executing batch: " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
		}
		/// <summary>
		/// Puts a caret before each character that cmd treats specially, so an ID like A&amp;B
		/// reaches the batch as A^&amp;B and is not split into two commands.
		/// </summary>
		private static string EscapeBatchArgument(string value)
		{
			if (value == null)
				return null;
			StringBuilder escaped = new StringBuilder();
			foreach (char c in value)
			{
				if ("^&|<>()\"".IndexOf(c) >= 0)
					escaped.Append('^');
				escaped.Append(c);
			}
			return escaped.ToString();
		}
		/// <summary>
		/// Writes to the full att path, which lies in the target directory unless Files already
		/// holds a file of that name.
		/// </summary>
		private void SaveFile(PortalFile file, FileAction action)
		{
			SaveFile(file, action, file.GetFileByType("att", action, true));
		}
		private void SaveFile(PortalFile file, FileAction action, string filename)
		{
			this.Log("Saving file " + file.ID + " to \"" + filename + "\"");

			try
			{
				if (File.Exists(filename))
				{
					Log("Deleting existing file");
					File.Delete(filename);
				}

				using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					fs.Write(file.Data, 0, file.Data.Length);
					fs.Close();
				}
				// Recorded so that later full-path lookups in this action find this copy.
				file.Files.Add(filename);
			}
			catch (Exception ex)
			{
				Log("Error saving file: " + ex.Message);
				Logging.Write(ex.ToString());
				PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Error saving file to \"" + filename + "\": " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
		}
		/// <summary>
		/// Posts the parameters as a form and returns the reply, or returns null after logging the
		/// failure. Mail about connection errors is skipped when DisableConErrMail is 1.
		/// </summary>
		public byte[] WebRequest(string url, NameValueCollection param)
		{
			byte[] bytes = null;
			try
			{
				using (WebClient client = new WebClient())
				{
					client.Headers["User-Agent"] = "cydavia PORTAL DOWNLOAD Version " + Application.ProductVersion;
					client.Headers["X-UserInfo"] = System.Environment.UserName + "." + Environment.UserDomainName + "@" + Environment.MachineName + " (Windows " + System.Environment.OSVersion + ")";
					client.Proxy = ProxySettings.HttpProxy;
					bytes = client.UploadValues(url, param);
				}
			}
			catch (Exception ex)
			{
				this.Log("http Request to \"" + url + "\" error: " + ex.Message);
				Logging.Write(ex.ToString());
				if (INI["DisableConErrMail"] != "1")
					PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Server connection to \"" + url + "\" error: " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
			return bytes;
		}

		/// <summary>
		/// Sends the parameters with GET as a URL-encoded query string and stores the reply's
		/// X-MD5-Hash header in LASTDOWNLOADHASH; the bool argument only selects this overload.
		/// </summary>
		public byte[] WebRequest(string url, NameValueCollection param, bool dummy)
		{
			byte[] bytes = null;
			try
			{
				string paramstring = "";
				foreach (string key in param.AllKeys)
					paramstring += HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(param[key]) + "&";
				// Drops the trailing ampersand; with no parameters the URL ends in a bare question
				// mark.
				if (paramstring != "")
					paramstring = paramstring.Substring(0, paramstring.Length - 1);

				LASTDOWNLOADHASH = null;
                WebRequest request = System.Net.WebRequest.Create(url + "?" + paramstring);
                request.Headers["User-Agent"] = "cydavia PORTAL DOWNLOAD Version " + Application.ProductVersion;
                request.Headers["X-UserInfo"] = System.Environment.UserName + "." + Environment.UserDomainName + "@" + Environment.MachineName + " (Windows " + System.Environment.OSVersion + ")";
				Logging.Write("http Request: " + url);
				request.Proxy = ProxySettings.HttpProxy;
				WebResponse response = request.GetResponse();
				LASTDOWNLOADHASH = response.Headers["X-MD5-Hash"];
				using (Stream responseStream = response.GetResponseStream())
				{
					List<byte> buffer = new List<byte>();
					int blocksize = 256;
					int readedBytes = 0;
					// Reads in 256-byte blocks until Read returns 0, collecting the bytes in a
					// list.
					do
					{
						byte[] block = new byte[blocksize];
						readedBytes = responseStream.Read(block, 0, block.Length);
						for (int i = 0; i < readedBytes; i++)
							buffer.Add(block[i]);
					}
					while (readedBytes > 0);

					bytes = buffer.ToArray();
				}
			}
			catch (Exception ex)
			{
				this.Log("http Request to \"" + url + "\" error: " + ex.Message);
				Logging.Write(ex.ToString());
				if (INI["DisableConErrMail"] != "1")
					PortalService.MailError(ex.ToString());
				if (INI["DisableEventLog"] != "1")
					try
					{
						LOG.WriteEntry(this.Config.Name + ": Server connection to \"" + url + "\" error: " + ex.ToString(), EventLogEntryType.FailureAudit);
					}
					catch { }
			}
			return bytes;
		}

		#region Events
		public event DoneDelegate OnDone;
		#endregion
		/// <summary>
		/// Writes only when EnableLogging is set: to the configured log file if one is named, else
		/// to the default log, tagged with the configuration name.
		/// </summary>
		private void Log(string text)
		{
			if (this.Config.EnableLogging)
			{
				if (this.Config.LogFile != "")
					Logging.Log(text, "Worker " + this.Config.Name, this.Config.LogFile);
				else
					Logging.Log(text, "Worker " + this.Config.Name);
			}
		}

		/// <summary>
		/// Debug text bypasses the EnableLogging switch and goes straight to Logging.Write.
		/// </summary>
		void IOutputProviderTools.Debug(string text)
		{
			Logging.Write(this.Config.Name + ": " + text);
		}
		EventLog IOutputProviderTools.EventLog
		{
			get { return LOG; }
		}
		/// <summary>
		/// Unpacks a provider's zip without touching Files or the special xml and add handling, and
		/// lets exceptions reach the provider.
		/// </summary>
		void IOutputProviderTools.ExtractFiles(string zipfile, string targetdirectory)
		{
			if (!Directory.Exists(targetdirectory))
				Directory.CreateDirectory(targetdirectory);

			ZipArchive zip = new ZipArchive(new DiskFile(zipfile));
			AbstractFile[] files = zip.GetFiles(true, "*.*");
			foreach (AbstractFile zippedfile in files)
			{
				Log("Extracting \"" + zippedfile.Name + "\"");
				zippedfile.CopyTo(new DiskFile(Path.Combine(targetdirectory, zippedfile.Name)), true);
			}
		}
		IWebProxy IOutputProviderTools.HttpProxy
		{
			get { return ProxySettings.HttpProxy; }
		}
		/// <summary>
		/// Sets the same flag DoAction checks before each document, so the documents after the
		/// current one are skipped.
		/// </summary>
		void IOutputProviderTools.Interrupt()
		{
			this.Interrupt = true;
		}
		void IOutputProviderTools.Log(string text)
		{
			Log(text);
		}
		/// <summary>
		/// Provider messages go out through the same error mail as the worker's own failures.
		/// </summary>
		void IOutputProviderTools.SendMail(string message)
		{
			PortalService.MailError(message);
		}

		string IOutputProviderTools2.GetDataTransformationXSL(string xml, bool loadFile)
		{
			return ParseXSL(xml, loadFile);
		}
	}
}
