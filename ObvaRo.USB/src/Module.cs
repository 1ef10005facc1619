/*
 * Declares native entry points for opening a device, sending it control codes and closing its
 * handle, plus C runtime heap allocators for raw buffers. Callers pass raw pointers throughout, so
 * every call must run in an unsafe context, and each handle from CreateFileA is meant to end at
 * CloseHandle.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal class Module : Object
{
    /// <summary>
    /// PreserveSig keeps the native return value unchanged, and SuppressUnmanagedCodeSecurity skips
    /// the runtime's permission stack walk on each call; the file name must be a null-terminated
    /// ANSI string.
    /// </summary>
    [DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* CreateFileA(sbyte* lpFileName, uint dwDesiredAccess, uint dwShareMode, _SECURITY_ATTRIBUTES* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* realloc(void* memblock, uint size);
    [DllImport("msvcrt.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void free(void* memblock);
    [DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static int CloseHandle(void* hObject);
    /// <summary>
    /// Returns nonzero on success; lpBytesReturned receives the number of bytes written to the
    /// output buffer.
    /// </summary>
    [DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static int DeviceIoControl(void* hDevice, uint dwIoControlCode, void* lpInBuffer, uint nInBufferSize, void* lpOutBuffer, uint nOutBufferSize, uint* lpBytesReturned, _OVERLAPPED* lpOverlapped);
    [DllImport("msvcrt.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* malloc(uint size);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void delete(void* memblock);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* @new(uint size);
}
