/*
 * Opens the COM port with the stored number through a handle kept in NativeDefs, writes code
 * strings to it as ANSI bytes, and closes it; Open must come before SendCode.
 */
#nullable disable

using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Net.Sockets;

namespace NativeUtilities
{
    public class MyBlasterHelper
    {
        public int comPort;

        public MyBlasterHelper()
        {
            // With -1, Open would ask for "COM-1", so the port number must be set before opening.
            comPort = -1;
        }

        public unsafe void Open()
        {
            NativeDefs.myHandle = NativeDefs.CreateFile("COM" + comPort);
        }

        public unsafe void Close()
        {
            NativeDefs.CloseHandle(NativeDefs.myHandle);
        }

        public unsafe void SendCode(string code)
        {
            IntPtr pointerToCode = Marshal.StringToHGlobalAnsi(code);
            sbyte* realCode = (sbyte*)pointerToCode.ToPointer();
            sbyte* p = realCode;
            // Counts bytes up to the terminator; "AB" gives a length of 2, and the terminator
            // itself is not written.
            while (*p != 0)
            {
                p++;
            }
            NativeDefs.WriteFile(NativeDefs.myHandle, (int)(p - realCode), (byte*)realCode);
            // The unmanaged copy is freed only after WriteFile has used it.
            Marshal.FreeHGlobal(pointerToCode);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
