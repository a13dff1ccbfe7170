/*
 * Implements a plug-in output provider whose settings object is a directory path string. Provide
 * writes the file's bytes there as <ID>.zip, has the tools extract it into a folder named by the
 * ID, and records the ID together with the transformation stylesheet of the extracted XML in a
 * shared list. Serialize and Deserialize turn that path into UTF-8 bytes and back.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using cydavia.PortalClient.PortalClientInterfaces;

namespace cydavia.PortalClient.Tests
{
    /// <summary>
    /// An output provider plug-in as the tests hand it in; its settings are a string.
    /// </summary>
    public class TestProvider : IOutputProvider, IOutputProviderSettings
    {
        /// <summary>
        /// Static so tests can read what was provided after a run; it outlives each test, so
        /// callers clear it first.
        /// </summary>
        public static List<string> Provided = new List<string>();

        /// <summary>
        /// Looks through Shared.Provider first, so repeated calls across tests add only one
        /// instance.
        /// </summary>
        public static TestProvider Register()
        {
            foreach (IOutputProvider p in Shared.Provider)
                if (p is TestProvider)
                    return (TestProvider)p;
            TestProvider provider = new TestProvider();
            Shared.Provider.Add(provider);
            return provider;
        }

        public string ProviderGUID { get { return "{7E57-0001}"; } }
        public string DisplayName { get { return "Testausgabe"; } }
        public IOutputProviderSettings Settings { get { return this; } }

        public void Provide(PortalFile file, object settings, IOutputProviderTools tools)
        {
            string zip = Path.Combine((string)settings, file.ID + ".zip");
            File.WriteAllBytes(zip, file.Data);
            string target = Path.Combine((string)settings, file.ID);
            tools.ExtractFiles(zip, target);
            // The cast needs a tools object that also implements IOutputProviderTools2; otherwise
            // it throws InvalidCastException.
            Provided.Add(file.ID + ":" + ((IOutputProviderTools2)tools).GetDataTransformationXSL(Path.Combine(target, file.NameMapping["xml"]), true));
        }

        public Stream Serialize(object settings)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes((string)settings));
        }

        public object Deserialize(Stream stream)
        {
            return new StreamReader(stream).ReadToEnd();
        }
    }
}
