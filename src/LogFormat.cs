/*
 * Declares the interop shapes for a native logging interface: log modes and types, a timestamp
 * struct, the per-output information struct, and the struct that registers a callback. Sequential
 * layout keeps the fields in declared order for marshalling, so reordering, adding or retyping a
 * field changes the native layout. The string fields are marshalled as UTF-16 pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace PluginForSMTP
{
	#region ログ用構造体
	/// <summary>
	/// ログモード
	/// </summary>
	/// <remarks>[共存確認済]</remarks>
	public enum CEIINFO_LOGMODE
	{
		CEIINFOLOGMODE_UNKNOWN = -1,
		CEIINFOLOGMODE_OFF = 0,
		CEIINFOLOGMODE_STANDARD = 10,
		CEIINFOLOGMODE_DETAILED = 100,
		CEIINFOLOGMODE_SUPERDETAILED = 200,
	};

	/// <summary>
	/// ログ種類
	/// </summary>
	/// <remarks>[共存確認済]</remarks>
	public enum CEIINFO_LOGTYPE
	{
		CEIINFOLOG_NONE = 0,
		CEIINFOLOG_DEBUG = 1,
		CEIINFOLOG_OPERATION = 2,
		CEIINFOLOG_ERROR = 3,
	}

	/// <summary>
	/// システム日時
	/// </summary>
	/// <remarks>[共存確認済]</remarks>
	[StructLayout(LayoutKind.Sequential)]
	public struct SYSTEMTIME
	{
		/// <summary>
		/// Eight 16-bit fields in Win32 SYSTEMTIME order, with wDayOfWeek between month and day.
		/// </summary>
		public Int16 wYear;
		public Int16 wMonth;
		public Int16 wDayOfWeek;
		public Int16 wDay;
		public Int16 wHour;
		public Int16 wMinute;
		public Int16 wSecond;
		public Int16 wMilliseconds;
	}

	/// <summary>
	/// ログ出力構造体
	/// </summary>
	/// <remarks>[共存確認済]</remarks>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct CEIINFOOUTPUTINFOW
	{
		public UInt32 cbSizse;
		public IntPtr hWnd;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string lpszFileName;
		public UInt16 wLangId;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string lpszLogPath;
		public SYSTEMTIME tm;
		public UInt32 dwFlags;
	}

	/// <summary>
	/// コールバック関数登録構造体
	/// </summary>
	/// <remarks>[共存確認済]</remarks>
	[StructLayout(LayoutKind.Sequential)]
	public struct CEIINFOREGISTERMODULEINFO
	{
		public UInt32 cbSizse;
		public IntPtr hModule;
        /// <summary>
        /// Marshalled as a function pointer. The delegate object must stay reachable for as long as
        /// native code may call it, or the garbage collector can reclaim it.
        /// </summary>
        public CallBack  lpfn;
		public IntPtr lParam;
	}

    // ログ出力コールバックプロトタイプ
    public delegate System.Int32 CallBack(ref CEIINFOOUTPUTINFOW lpInfo, IntPtr lParam);

	#endregion

}
