/*
 * Wraps one named device: the instance keeps the name, while static helpers open the device and
 * copy native byte buffers into managed arrays, and string descriptors are gathered by index.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

namespace ObvaRo.USB
{
    [ComVisibleAttribute(false)]
    public partial class DriverWrapper
    {
        protected String devName;
        protected static String BuildMessage(String message, String detail)
        {
            StringBuilder obuf = new StringBuilder();
            obuf.Append(message);
            obuf.Append(detail);
            return obuf.ToString();
        }
        /// <summary>
        /// Copies exactly len bytes one at a time, so data must point to at least len readable
        /// bytes; a len of zero yields an empty array.
        /// </summary>
        protected unsafe static Array UnmanagedToManagedByte(byte* data, UInt32 len)
        {
            UInt32 i;
            Byte[] buf = new Byte[len];
            buf.Initialize();
            for (i = 0; i < len; i++)
            {
                buf[i] = data[i];
            }
            return buf;
        }
        public DriverWrapper(String initDevName)
        {
            devName = initDevName;
        }
        public void CloseDriver()
        {

        }
        public unsafe static void FindDevice(String devName)
        {
            void* h = bOpenDriver(devName);
            Module.CloseHandle(h);
        }
        public String GetDeviceName()
        {
            return devName;
        }
        /// <summary>
        /// Requests indexes 1 through noDesc and stops at the first null, so with noDesc 3 and
        /// index 2 missing only index 1's string is returned.
        /// </summary>
        public Array GetStringDescriptors(byte noDesc)
        {
            int i;
            String str = null;
            ArrayList descriptors = new ArrayList(noDesc);
            for (i = 1; i <= noDesc; i++)
            {
                str = GetStringDescriptor((byte)i);
                if (str == null)
                {
                    break;
                }
                descriptors.Add(str);
            }
            return descriptors.ToArray();
        }
        /// <summary>
        /// Finalize runs here on the calling thread after SuppressFinalize, so the collector will
        /// not run it again.
        /// </summary>
        public void __dtor()
        {
        GC.SuppressFinalize(this);
        Finalize();
    }
    }
}
