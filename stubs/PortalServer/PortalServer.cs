// Stand-in for the document portal's server, which cannot be had here. It answers the Portal
// Client's requests to intern/belegdownload.php on 127.0.0.1, directly or as its HTTP proxy, with
// the documents of a folder:
//   FOLDER/account.cfg             server=, portal=, user=, pwd= (the only account)
//   FOLDER/received/ID.zip, ID.ini  a document received, and its informations
//   FOLDER/sent/ID.zip, ID.ini      a document sent
// ID.ini holds date=, number=, biller=, type=, amount=, customer=, signature= and signaturevalid=
// (0/1), usemapping= (0/1) and the name mapping: att= (the zip), xml=, csv=, pdf=, tif=, add=
// (the zip of additional data) for each file the document has.
// "new" lists what was not downloaded since the stand-in started, "all" pages from filecounter.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Web;

namespace PortalServerStandIn
{
    public class PortalServer
    {
        static readonly string[] MAPPING = { "att", "xml", "csv", "pdf", "tif", "add" };

        readonly TcpListener Listener;
        readonly string Folder;
        readonly int PageSize;
        readonly HashSet<string> Downloaded = new HashSet<string>();

        public PortalServer(int port, string folder, int pageSize)
        {
            Folder = folder;
            PageSize = pageSize;
            Listener = new TcpListener(IPAddress.Loopback, port);
        }

        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("PortalServer.exe PORT FOLDER [PAGESIZE]");
                return;
            }
            new PortalServer(int.Parse(args[0]), args[1], args.Length > 2 ? int.Parse(args[2]) : 50).Start();
            Console.WriteLine("Portal stand-in on 127.0.0.1:" + args[0] + " serving " + Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            Listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            Listener.Stop();
        }

        /// <summary>
        /// Answers one HTTP request a connection, one connection after the other. A request through a proxy names the whole URL,
        /// so the stand-in serves as the proxy that PortalClient.ini names too.
        /// </summary>
        void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = Listener.AcceptTcpClient();
                }
                catch
                {
                    return;
                }
                // Each connection is served to its end before the next is accepted, and it is
                // closed after one reply, unlike a web server, which serves connections side by
                // side and can keep one open for further requests.
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    string[] request = ReadLine(stream).Split(' ');
                    int length = 0;
                    string header;
                    while ((header = ReadLine(stream)) != "")
                    {
                        if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(header.Substring(15).Trim());
                        if (header.Equals("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                            Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }
                    // The body is read only by its Content-Length header, so a chunked request
                    // body reads as empty in this stub, unlike an HTTP/1.1 web server, which
                    // decodes chunked bodies.
                    byte[] body = new byte[length];
                    for (int read = 0; read < length; )
                        read += stream.Read(body, read, length - read);

                    Uri url = new Uri(new Uri("http://127.0.0.1/"), request[1]);
                    byte[] reply;
                    try
                    {
                        reply = Answer(url.AbsolutePath, HttpUtility.ParseQueryString(Encoding.ASCII.GetString(body)));
                    }
                    catch (Exception ex)
                    {
                        reply = Encoding.UTF8.GetBytes("9\n" + ex.Message + "\n");
                    }
                    Console.WriteLine(request[0] + " " + url + ": " + reply.Length + " bytes");
                    Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n"));
                    Write(stream, reply);
                }
            }
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int c;
            while ((c = stream.ReadByte()) >= 0 && c != '\n')
                if (c != '\r')
                    line.Append((char)c);
            return line.ToString();
        }

        static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        byte[] Answer(string path, NameValueCollection form)
        {
            if (path != "/intern/belegdownload.php")
                return Encoding.UTF8.GetBytes("9\nUnbekannte Seite " + path + "\n");
            Dictionary<string, string> account = ReadKeys(Path.Combine(Folder, "account.cfg"));
            if (form["username"] != account["user"] || form["pass"] != Sha1(account["pwd"]) || form["pid"] != account["portal"])
                return Encoding.UTF8.GetBytes("1\nAnmeldung fehlgeschlagen\n");

            string target = form["target"] == "sent" ? "sent" : "received";
            string dir = Path.Combine(Folder, target);
            if (form["action"] == "download")
            {
                string zip = Path.Combine(dir, Path.GetFileName(form["file"]) + ".zip");
                if (!File.Exists(zip))
                    return new byte[0];
                Downloaded.Add(target + "/" + form["file"]);
                return File.ReadAllBytes(zip);
            }

            List<string> ids = new List<string>();
            foreach (string zip in Directory.GetFiles(dir, "*.zip"))
                ids.Add(Path.GetFileNameWithoutExtension(zip));
            ids.Sort(StringComparer.Ordinal);
            if (form["request"] == "all")
                ids.RemoveRange(0, Math.Min(ids.Count, int.Parse(form["filecounter"] ?? "0")));
            else
                ids.RemoveAll(id => Downloaded.Contains(target + "/" + id));

            StringBuilder reply = new StringBuilder("0\n" + ids.Count + "\n");
            for (int i = 0; i < ids.Count && i < PageSize; i++)
                reply.Append(Base64(Describe(dir, ids[i])) + "\n");
            return Encoding.UTF8.GetBytes(reply.ToString());
        }

        static string Describe(string dir, string id)
        {
            Dictionary<string, string> info = ReadKeys(Path.Combine(dir, id + ".ini"));
            StringBuilder mapping = new StringBuilder();
            foreach (string type in MAPPING)
                if (info[type] != "")
                    mapping.Append(type + "=" + info[type] + "\n");
            return String.Join("\n", new string[] {
                id, info["date"], info["number"], info["biller"], info["type"], info["amount"], info["customer"],
                Has(info["xml"]), Has(info["csv"]), Flag(info["signature"]), Flag(info["signaturevalid"]),
                Has(info["pdf"]), Has(info["tif"]), Base64(mapping.ToString()), Flag(info["usemapping"]) });
        }

        static string Has(string value)
        {
            return value != "" ? "1" : "0";
        }

        static string Flag(string value)
        {
            return value == "1" ? "1" : "0";
        }

        static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        static string Sha1(string password)
        {
            StringBuilder hash = new StringBuilder();
            foreach (byte b in SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(password)))
                hash.Append(b.ToString("X2"));
            return hash.ToString();
        }

        /// <summary>
        /// Reads the key=value lines of a file; a missing key reads as ""
        /// </summary>
        static Dictionary<string, string> ReadKeys(string file)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>();
            foreach (string key in new string[] { "server", "portal", "user", "pwd", "date", "number", "biller", "type", "amount", "customer", "signature", "signaturevalid", "usemapping" })
                keys[key] = "";
            foreach (string type in MAPPING)
                keys[type] = "";
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                    if (line.Contains("="))
                        keys[line.Split('=')[0].Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            return keys;
        }
    }
}
