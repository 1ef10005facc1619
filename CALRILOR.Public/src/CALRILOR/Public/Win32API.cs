using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CALRILOR.Public
{
	/// <summary>
	/// The Windows shell and window calls that FolderBrowser makes.
	/// </summary>
	public class Win32API
	{
		[DllImport("user32.dll")]
		public static extern IntPtr GetActiveWindow();

		/// <summary>
		/// The shell's task allocator. Alloc and Realloc are declared only to keep Free at its
		/// place in the COM vtable.
		/// </summary>
		[ComImport, Guid("00000002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IMalloc
		{
			[PreserveSig]
			IntPtr Alloc(int cb);
			[PreserveSig]
			IntPtr Realloc(IntPtr pv, int cb);
			[PreserveSig]
			void Free(IntPtr pv);
		}

		public class Shell32
		{
			[DllImport("shell32.dll")]
			public static extern int SHGetMalloc(out IMalloc ppMalloc);

			[DllImport("shell32.dll")]
			public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);

			[DllImport("shell32.dll", CharSet = CharSet.Auto)]
			public static extern IntPtr SHBrowseForFolder(ref BROWSEINFO bi);

			[DllImport("shell32.dll", CharSet = CharSet.Auto)]
			public static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
			public struct BROWSEINFO
			{
				public IntPtr hwndOwner;
				public IntPtr pidlRoot;
				public IntPtr pszDisplayName;
				public string lpszTitle;
				public int ulFlags;
				public IntPtr lpfn;
				public IntPtr lParam;
				public int iImage;
			}
		}
	}
}
