/*
 * Plain data holders: ProgramInfo carries a program's name, ID and video and audio PIDs, and
 * EpgShowListing carries one guide entry whose times are kept as strings.
 */
#nullable disable

using System.IO.Ports;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace NativeUtilities
{
    public class ProgramInfo
    {
        public string programName;
        public int programID;
        public int videoPid;
        public int audioPid;
    }

    public class EpgShowListing
    {
        public int serviceID;
        public string eventID;
        public string title;
        public string description;
        public string startTime;
        public string duration;
        public int genre;
    }
}
