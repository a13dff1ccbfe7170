using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using cydavia.PortalClient.PortalClientInterfaces;

namespace cydavia.PortalClient
{
    /// <summary>
    /// An output provider plug-in, loaded from the OutputProvider folder, that a FileAction of type External hands each file to
    /// </summary>
    public interface IOutputProvider
    {
        string ProviderGUID { get; }
        string DisplayName { get; }
        IOutputProviderSettings Settings { get; }
        void Provide(PortalFile file, object settings, IOutputProviderTools tools);
    }

    /// <summary>
    /// Stores the settings of an output provider in the settings file
    /// </summary>
    public interface IOutputProviderSettings
    {
        Stream Serialize(object settings);
        object Deserialize(Stream stream);
    }
}

namespace cydavia.PortalClient.PortalClientInterfaces
{
    /// <summary>
    /// What the Portal Client offers an output provider
    /// </summary>
    public interface IOutputProviderTools
    {
        void Debug(string text);
        EventLog EventLog { get; }
        void ExtractFiles(string zipfile, string targetdirectory);
        IWebProxy HttpProxy { get; }
        void Interrupt();
        void Log(string text);
        void SendMail(string message);
    }

    public interface IOutputProviderTools2 : IOutputProviderTools
    {
        string GetDataTransformationXSL(string xml, bool loadFile);
    }
}
