#nullable disable

using Microsoft.Win32;
using System.Windows.Forms;

namespace NativeUtilities
{
    /// <summary>
    /// This class holds the DirectShowHelperBase* object
    /// </summary>
    public class DirectShowHolder
    {
        // This holds our native directshow object
        public unsafe DirectShowHelperBase* directShowHelper = null;
    }
}
