/*
 * Reads a USB string descriptor from a device by name. Each call opens the device anew, sends one
 * IOCTL carrying the descriptor index, turns the reply's text into a string, then frees the buffer
 * and closes the handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ObvaRo.USB
{
    public partial class DriverWrapper
    {
        // CTL_CODE(FILE_DEVICE_UNKNOWN, 0x801, METHOD_BUFFERED, FILE_ANY_ACCESS): the index goes
        // in, the USB string descriptor comes out.
        protected const uint IOCTL_GET_STRING_DESCRIPTOR = 0x00222004;
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;
        private const uint MAX_DESCRIPTOR = 256;

        protected unsafe static void* bOpenDriver(String devName)
        {
            // The \\.\ prefix makes CreateFileA open a device name rather than a file; the ANSI
            // copy of the name is freed right after the call.
            IntPtr name = Marshal.StringToHGlobalAnsi(@"\\.\" + devName);
            void* h = Module.CreateFileA((sbyte*)name, GENERIC_READ | GENERIC_WRITE, 0, null, OPEN_EXISTING, 0, null);
            Marshal.FreeHGlobal(name);
            // (void*)(-1) is INVALID_HANDLE_VALUE, which CreateFileA returns on failure.
            if (h == (void*)(-1))
            {
                throw new Exception(BuildMessage("Unable to open device ", devName));
            }
            return h;
        }

        protected unsafe String GetStringDescriptor(byte index)
        {
            String str = null;
            uint returned = 0;
            void* h = bOpenDriver(devName);
            byte* buf = (byte*)Module.malloc(MAX_DESCRIPTOR);
            // A string descriptor is bLength, bDescriptorType (3) and then UTF-16LE text.
            if (Module.DeviceIoControl(h, IOCTL_GET_STRING_DESCRIPTOR, &index, 1, buf, MAX_DESCRIPTOR, &returned, null) != 0 && returned > 2)
            {
                // Skipping the two header bytes leaves returned - 2 bytes of text. For example,
                // returned = 10 gives 8 bytes, which is four UTF-16 characters.
                str = Encoding.Unicode.GetString((byte[])UnmanagedToManagedByte(buf + 2, returned - 2));
            }
            Module.free(buf);
            Module.CloseHandle(h);
            // This is null when the IOCTL failed or returned only the header.
            return str;
        }

        protected void Finalize()
        {
            CloseDriver();
        }
    }
}
