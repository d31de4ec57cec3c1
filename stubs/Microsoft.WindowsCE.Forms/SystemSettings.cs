// Stand-in for Microsoft.WindowsCE.Forms.SystemSettings of the .NET Compact Framework. This host
// does not rotate its screen: ScreenOrientation keeps what is set, for this run of the program.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public static class SystemSettings
    {
        private static ScreenOrientation orientation = ScreenOrientation.Angle0;

        public static ScreenOrientation ScreenOrientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
    }
}
