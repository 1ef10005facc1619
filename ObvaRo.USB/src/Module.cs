using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

/// <summary>
/// Entry points into native Win32 and C runtime code, called directly without the per-call security
/// stack walk.
/// </summary>
internal class Module : Object
{
    /// <summary>
    /// PreserveSig keeps native return values as they are, so failures arrive as null handles or
    /// zero results, never as exceptions.
    /// </summary>
    [DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* CreateFileA(sbyte* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* realloc(void* p0, uint p1);
    [DllImport("msvcrt.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void free(void* p0);
    /// <summary>
    /// Returns nonzero on success; callers must not close the same handle twice.
    /// </summary>
    [DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static int CloseHandle(void* p0);
    [DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static int DeviceIoControl(void* p0, uint p1, void* p2, uint p3, void* p4, uint p5, uint* p6, _OVERLAPPED* p7);
    [DllImport("msvcrt.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* malloc(uint p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void delete(void* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public extern unsafe static void* @new(uint p0);
}
