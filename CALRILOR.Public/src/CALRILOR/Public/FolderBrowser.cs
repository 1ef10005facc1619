using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CALRILOR.Public
{
	/// Shows a dialog which allows the user to select a folder.
	[ToolboxBitmap(typeof(FolderBrowser))]
	public sealed class FolderBrowser : Component
	{
		/// <summary>
		/// Values are the shell's CSIDL folder numbers and go unchanged to
		/// SHGetSpecialFolderLocation, so each must keep its shell value rather than be renumbered.
		/// </summary>
		public enum FolderID
		{
			Desktop = 0, 
			Printers = 4, 
			MyDocuments = 5, 
			Favorites = 6, 
			Recent = 8, 
			SendTo = 9, 
			StartMenu = 11, 
			MyComputer = 17, 
			NetworkNeighborhood = 18, 
			Templates = 21, 
			MyPictures = 39, 
			NetAndDialUpConnections = 49
		}
		
		private FolderID startLocation;
		/// <summary>
		/// Holds the flag bits passed to SHBrowseForFolder. Starting at 3 sets bits 0x1 and 0x2,
		/// so OnlyFilesystem begins true and ShowNetworkFolders false.
		/// </summary>
		private int publicOptions = 3;

		
		/// <summary>
		/// Or'ed into publicOptions only when the dialog is shown; no property exposes these bits.
		/// </summary>
		private int privateOptions = 0;
		/// <summary>
		/// Sets or clears only the bits in mask and leaves the rest alone. From 0x1, mask 0x10 on
		/// gives 0x11; off again gives 0x1.
		/// </summary>
		private void SetOptionField(int mask, bool turnOn)
		{
			if (turnOn)
			{
				publicOptions |= mask;
			}
			else
			{
				publicOptions &= ~mask;
			}
		}

		/// <summary>Only return file system directories. If the user selects
		/// folders that are not part of the file system, the OK button is
		/// grayed.</summary>
		[Category("Navigation"), DefaultValue(true), Description("Only return file system directories. If the user selects folders that are not part of the file system, the OK button is grayed.")]
		public bool OnlyFilesystem
		{
			get
			{
				return (publicOptions & 0x1) != 0;
			}
			set
			{
				SetOptionField(0x1, value);
			}
		}

		/// <summary>Include network folders below the domain level in the dialog
		/// box's tree view control.</summary>
		[Category("Navigation"), DefaultValue(false), Description("Include network folders below the domain level in the dialog box's tree view control.")]
		public bool ShowNetworkFolders
		{
			get
			{
				// The 0x2 bit tells the shell not to go below the domain level, so it is stored
				// inverted: the property is true when the bit is clear, and the setter passes
				// !value.
				return (publicOptions & 0x2) == 0;
			}
			set
			{
				SetOptionField(0x2, !value);
			}
		}

		/// <summary>Only return file system ancestors. An ancestor is a
		/// subfolder that is beneath the root folder in the namespace hierarchy.
		/// If the user selects an ancestor of the root folder that is not part of
		/// the file system, the OK button is grayed.</summary>
		[Category("Navigation"), DefaultValue(false), Description("Only return file system ancestors. An ancestor is a subfolder that is beneath the root folder in the namespace hierarchy. If the user selects an ancestor of the root folder that is not part of the file system, the OK button is grayed.")]
		public bool OnlySubfolders
		{
			get
			{
				return (publicOptions & 0x8) != 0;
			}
			set
			{
				SetOptionField(0x8, value);
			}
		}

		/// <summary>Include an edit control in the browse dialog box that allows
		/// the user to type the name of an item.</summary>
		[DefaultValue(false), Description("Include an edit control in the browse dialog box that allows the user to type the name of an item.")]
		public bool ShowTextBox
		{
			get
			{
				return (publicOptions & 0x10) != 0;
			}
			set
			{
				SetOptionField(0x10, value);
			}
		}

		/// <summary>If the user types an invalid name into the edit box, the
		/// browse dialog box will call the application's BrowseCallbackProc with
		/// the BFFM_VALIDATEFAILED message. This flag is ignored if ShowTextBox
		/// is false.</summary>
		[DefaultValue(false), Description("If the user types an invalid name into the edit box, the browse dialog box will call the application's BrowseCallbackProc with the BFFM_VALIDATEFAILED message. This flag is ignored if ShowTextBox is false.")]
		public bool ValidateUserInput
		{
			get
			{
				return (publicOptions & 0x20) != 0;
			}
			set
			{
				SetOptionField(0x20, value);
			}
		}

		/// <summary>Only return computers. If the user selects anything other
		/// than a computer, the OK button is grayed.</summary>
		[Category("Selection Target"), DefaultValue(false), Description("Only return computers. If the user selects anything other than a computer, the OK button is grayed.")]
		public bool SelectComputer
		{
			get
			{
				return (publicOptions & 0x1000) != 0;
			}
			set
			{
				SetOptionField(0x1000, value);
			}
		}

		/// <summary>Only return printers. If the user selects anything other
		/// than a printer, the OK button is grayed.</summary>
		[Category("Selection Target"), DefaultValue(false), Description("Only return printers. If the user selects anything other than a printer, the OK button is grayed.")]
		public bool SelectPrinter
		{
			get
			{
				return (publicOptions & 0x2000) != 0;
			}
			set
			{
				SetOptionField(0x2000, value);
			}
		}

		/// <summary>The browse dialog box will display files as well as folders.</summary>
		[Category("Selection Target"), DefaultValue(false), Description("The browse dialog box will display files as well as folders.")]
		public bool SelectFiles
		{
			get
			{
				return (publicOptions & 0x4000) != 0;
			}
			set
			{
				SetOptionField(0x4000, value);
			}
		}

		/// <summary>
		/// Changed only after an OK that yields a file-system path; Cancel leaves the previous
		/// value.
		/// </summary>
		private string directoryPath = string.Empty;
		/// <summary>Contains the directory path of the folder the user picked.</summary>
		[Description("Contains the directory path of the folder the user picked.")]
		public string DirectoryPath
		{
			// Each read demands path-discovery permission for the stored path; a caller without it
			// gets a SecurityException instead of the path.
			get
			{
				(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, directoryPath)).Demand();
				return directoryPath;
			}
		}

		/// <summary>Location of the root folder from which to start browsing.
		/// Only the specified folder and any subfolders beneath it in the
		/// namespace hierarchy will appear in the dialog box.</summary>
		[DefaultValue(typeof(FolderID), "0"), Category("Navigation"), Description("Location of the root folder from which to start browsing. Only the specified folder and any subfolders beneath it in the namespace hierarchy will appear in the dialog box.")]
		public FolderID StartLocation
		{
			get
			{
				return startLocation;
			}
			set
			{
				(new UIPermission(UIPermissionWindow.AllWindows)).Demand();
				startLocation = value;
			}
		}

		/// <summary>Description to be displayed above the folders tree view. It
		/// can provide instructions for selecting a folder.</summary>
		[DefaultValue("Please select a folder below:"), Description("Description to be displayed above the folders tree view. It can provide instructions for selecting a folder.")]
		public string Description
		{
			get
			{
				return descriptionText;
			}
			set
			{
				(new UIPermission(UIPermissionWindow.AllWindows)).Demand();
				// Null is stored as empty, so the title passed to the shell is never null.
				descriptionText = value == null ? string.Empty : value;
			}
		}
			
		private static readonly int MAX_PATH = 260;
		private string descriptionText = "Please select a folder below:";
      
		/// <summary>
		/// ID lists handed out by the shell are freed through the shell allocator, not through
		/// Marshal.
		/// </summary>
		private static Win32API.IMalloc GetSHMalloc()
		{
			Win32API.IMalloc malloc;
			Win32API.Shell32.SHGetMalloc(out malloc);
			return malloc;
		}

		/// <summary>Shows the dialog.</summary>
		/// <returns>DialogResult.OK if the user clicks OK button,
		/// DialogResult.Cancel otherwise.</returns>
		public DialogResult ShowDialog()
		{
			return ShowDialog(null);
		}
      
		/// <summary>Shows the dialog, which will act modally for the specified
		/// window.</summary>
		/// <param name="owner">IWin32Window the dialog box will be modal for.</param>
		/// <returns>DialogResult.OK if the user clicks OK button,
		/// DialogResult.Cancel otherwise.</returns>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			IntPtr pidlRoot = IntPtr.Zero;
			IntPtr hwndOwner;
			if (owner != null)
			{
				hwndOwner = owner.Handle;
			}
			else
			{
				// With no owner, the calling thread's active window becomes the parent.
				hwndOwner = Win32API.GetActiveWindow();
			}
			Win32API.Shell32.SHGetSpecialFolderLocation(hwndOwner, (int)startLocation, out pidlRoot);
			// No root ID list means nothing to browse; this returns before the try, so nothing
			// needs freeing.
			if (pidlRoot == IntPtr.Zero)
			{
				return DialogResult.Cancel;
			}
			int flags = publicOptions | privateOptions;
			// 0x40 selects the newer dialog style, which needs OLE set up on this thread;
			// OleRequired does that before the dialog is created.
			if ((flags & 0x0040) != 0)
			{
				Application.OleRequired();
			}
			
			IntPtr pidlRet = IntPtr.Zero;
			try
			{
				Win32API.Shell32.BROWSEINFO bi = new Win32API.Shell32.BROWSEINFO();
				// Buffer for the display name of the selected item; it is not read afterwards and
				// is released right after the call.
				IntPtr pszDisplayName = Marshal.AllocHGlobal( MAX_PATH );
				bi.pidlRoot = pidlRoot;
				bi.hwndOwner = hwndOwner;
				bi.pszDisplayName = pszDisplayName;
				bi.lpszTitle = descriptionText;
				bi.ulFlags = flags;		
				pidlRet = Win32API.Shell32.SHBrowseForFolder(ref bi);
				Marshal.FreeHGlobal( pszDisplayName );
				// Zero here means the user cancelled.
				if (pidlRet == IntPtr.Zero)
				{
					return DialogResult.Cancel;
				}
				StringBuilder path = new StringBuilder(MAX_PATH);
				bool retVal = (Win32API.Shell32.SHGetPathFromIDList(pidlRet, path) != 0);
				// Fails for selections outside the file system, such as virtual folders, so those
				// count as Cancel.
				if (!retVal)
				{
					return DialogResult.Cancel;
				}
				directoryPath = path.ToString();
			} finally {
				// Runs on every exit from the try, including the Cancel returns, so the root ID
				// list is always released; pidlRet is freed only when the shell returned one.
				Win32API.IMalloc malloc = GetSHMalloc();
				malloc.Free(pidlRoot);
				if (pidlRet != IntPtr.Zero)
				{
					malloc.Free(pidlRet);
				}
			}
			return DialogResult.OK;
		}
	}
}
