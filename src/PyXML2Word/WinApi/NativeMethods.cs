/*
 * The Windows API functions that CommonClass and FormMain call: user32's window enumeration and
 * lookup by title, and kernel32's ini-file reader.
 */
using System;
using System.Runtime.InteropServices;

namespace PyXML2Word.WinApi
{
	/// <summary>
	/// user32 and kernel32 imports; EnumWindows, GetWindowText and FindWindow take window handles as int,
	/// and FindWindow returns 0 when no window matches.
	/// </summary>
	public class NativeMethods
	{
		/// <summary>
		/// Callback signature for EnumWindows: returning true continues the enumeration, false
		/// stops it.
		/// </summary>
		public delegate bool IECallBack(int hwnd, int lParam);

		[DllImport("user32.dll",EntryPoint="EnumWindows")]
		public static extern int EnumWindows(IECallBack lpEnumFunc, int lParam);

		[DllImport("user32.dll",EntryPoint="GetWindowText")]
		public static extern void GetWindowText(int hWnd, System.Text.StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll")]
		public static extern int FindWindow(string strclassName, string strWindowName);
	
		/// <summary>
		/// FindWindow by title alone; the class name is passed as null.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		public static extern IntPtr FindWindowByCaption(IntPtr zeroOnly, string lpWindowName);

		/// <summary>
		/// Reads key in [section] of an ini file into retVal, or def when it is missing.
		/// </summary>
		[DllImport("kernel32")]
		public static extern int GetPrivateProfileString(string section, string key, string def,
			System.Text.StringBuilder retVal, int size, string filePath);

		[DllImport("user32.dll")]
		public static extern int SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, // handle to destination window
			int Msg, // message
			int wParam, // first message parameter
			int lParam // second message parameter
			);
		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(
			IntPtr hWnd,             // window handle
			IntPtr hWndInsertAfter,  // placement-order handle
			int X,                   // horizontal position
			int Y,                   // vertical position
			int cx,                  // width
			int cy,                  // height
			uint uFlags              // window positioning flags
			);
            

            /// <summary>
            /// Standard Win32 values: the non-client left-button-down message and the hit-test code
            /// for a title bar.
            /// </summary>
            public const int WM_NCLBUTTONDOWN = 0xA1;
		public const int HTCAPTION = 0x2;
	}
}
