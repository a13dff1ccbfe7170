using System.Drawing;

namespace cydavia.PortalClient.Properties
{
    /// <summary>
    /// Resources of the configuration program. The folder image is a blank placeholder.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap folder
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
