#nullable disable

using System;
using System.IO.Ports;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Net.Sockets;

namespace NativeUtilities
{
    public class FilterPropertiesHelper
    {
        /// <summary>
        /// Native settings block passed unchanged to the unmanaged save routine.
        /// </summary>
        private unsafe FilterPropertiesNative* filterPropertiesNative;

        public unsafe FilterPropertiesHelper()
        {
            filterPropertiesNative = NativeDefs.LoadFilterProperties();
        }

        /// <summary>
        /// Call this method to save the properties
        /// </summary>
        public unsafe void Save()
        {
            // Call into unmanaged code to do the save
            NativeDefs.SaveFilterProperties(filterPropertiesNative);
        }

        public void Dispose()
        {
            // Only suppresses finalization; no native memory is released here.
            GC.SuppressFinalize(this);
        }
    }
}
