/*
 * CancelLearnKey sets a shared native abort indicator to 1; Dispose only suppresses finalization.
 */
#nullable disable

using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Net.Sockets;

namespace NativeUtilities
{
    public class USBUIRTHelper
    {
        private static unsafe void* handle = null;

        public void CancelLearnKey()
        {
            NativeDefs.abortIndicator = 1;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
