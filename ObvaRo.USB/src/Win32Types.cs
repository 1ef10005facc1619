using System;

/// <summary>
/// Win32 structures named by Module's signatures, in the layout the Windows headers give them.
/// </summary>
internal unsafe struct _SECURITY_ATTRIBUTES
{
    public uint nLength;
    public void* lpSecurityDescriptor;
    public int bInheritHandle;
}

internal unsafe struct _OVERLAPPED
{
    public UIntPtr Internal;
    public UIntPtr InternalHigh;
    public uint Offset;
    public uint OffsetHigh;
    public void* hEvent;
}
