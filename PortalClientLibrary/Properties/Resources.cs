using System;
using System.IO;

namespace cydavia.PortalClient.Properties
{
    /// <summary>
    /// Resources embedded in the library. The tiff is a blank placeholder image.
    /// </summary>
    internal class Resources
    {
        internal static byte[] tiff
        {
            get
            {
                using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream("cydavia.PortalClient.Properties.tiff.tif"))
                {
                    byte[] data = new byte[s.Length];
                    s.Read(data, 0, data.Length);
                    return data;
                }
            }
        }
    }
}
