/*
 * Collects Windows-specific helpers: OS and edition detection, token privileges and shutdown,
 * shell launching, file and folder pickers, logon-startup registration, mail-client registry
 * probes, and path, file-name and text-file utilities. OS detection runs from GetOSVersion, or
 * from the cached FullOsVersion and FullOsName properties, into GetFullOSVersion. That method
 * combines GetVersionEx, GetSysInfo, GetProductInfo and GetSystemMetrics, and it writes the static
 * fullOsName as a side effect. CanShutDownComputer and the mail-folder probes call GetOSVersion on
 * every use, so each call repeats that native detection. The dialog helpers run the dialog on a
 * private STA thread and block the caller until it closes. Path helpers such as ForceDirectories
 * and IsLogicalDrive build on IsSamePath.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Security.Principal;
using System.IO;
using Microsoft.Win32;
using BackupAgent.Resources;
using BackupAgent.Diagnostics.Interfaces;

using DiagDevice = BackupAgent.Diagnostics.Interfaces.DiagnosticsService;
using BackupAgent.Utils.Helpers.IO;
using BackupAgent.Utils.Text;

namespace BackupAgent.Utils.System
{
	/// <summary>
	/// This class wraps helper functions that are OS dependend (Win32)
	/// </summary>
	public sealed class Win32
	{
		#region Need to processs reparse point in dir

        /// <summary>
        /// Win32 error codes returned by reparse-point operations, kept beside the FSCTL control
        /// codes used to get, set or delete a reparse point through DeviceIoControl.
        /// </summary>
        public const Int32 ERROR_REPARSE_ATTRIBUTE_CONFLICT = 0x1127;
        public const Int32 ERROR_INVALID_REPARSE_DATA = 0x1128;
        public const Int32 ERROR_REPARSE_TAG_INVALID = 0x1129;
        public const Int32 ERROR_REPARSE_TAG_MISMATCH = 0x112A;

        public const int FSCTL_SET_REPARSE_POINT = 0x000900A4;
        public const int FSCTL_GET_REPARSE_POINT = 0x000900A8;
        public const int FSCTL_DELETE_REPARSE_POINT = 0x000900AC;
        /// <summary>
        /// Reparse tag carried by directory junctions and volume mount points; a reparse buffer
        /// with this tag holds a substitute path.
        /// </summary>
        public const UInt32 IO_REPARSE_TAG_MOUNT_POINT = 0xA0000003;

        public const Int32 ERROR_NOT_A_REPARSE_POINT = 0x1126;
		
		#endregion
		
		#region Structs for OS and Settings files test

		/// <summary>
		/// Managed copy of the native OSVERSIONINFOEX filled by GetVersionEx. Field order and sizes
		/// must stay as they are, because the struct is marshalled by position.
		/// </summary>
		private struct OSVERSIONINFOEX
		{
			/// <summary>
			/// GetVersionEx fails unless this holds the struct's marshalled size, so
			/// GetFullOSVersion sets it from Marshal.SizeOf before the call.
			/// </summary>
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;
			/// <summary>
			/// Service-pack text such as "Service Pack 2". When it is empty, GetFullOSVersion
			/// appends only the build number.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szCSDVersion;
			public Int16 wServicePackMajor;
			public Int16 wServicePackMinor;
			/// <summary>
			/// Bit flags tested against the VER_SUITE_ constants. The storage-server check compares
			/// the whole value instead of a single bit.
			/// </summary>
			public Int16 wSuiteMask;
			/// <summary>
			/// Holds one of the VER_NT_ values: workstation, domain controller or server.
			/// </summary>
			public byte wProductType;
			public byte wReserved;
		}

		/// <summary>
		/// Managed copy of the native SYSTEM_INFO filled by GetNativeSystemInfo or GetSystemInfo.
		/// Only wProcessorArchitecture is read in this class.
		/// </summary>
		public struct SYSTEM_INFO
		{
			/// <summary>
			/// Compared with the PROCESSOR_ARCHITECTURE_ constants. A struct that was never filled
			/// leaves this at 0, which equals PROCESSOR_ARCHITECTURE_INTEL.
			/// </summary>
			public Int16 wProcessorArchitecture;
			public Int16 wReserved;
			public UInt32 dwPageSize;
			public IntPtr lpMinimumApplicationAddress;
			public IntPtr lpMaximumApplicationAddress;
			public UIntPtr dwActiveProcessorMask;
			public UInt32 dwNumberOfProcessors;
			public UInt32 dwProcessorType;
			public UInt32 dwAllocationGranularity;
			public Int16 wProcessorLevel;
			public Int16 wProcessorRevision;
		}

		/// <summary>
		/// Raised when the settings location cannot be read. It can carry the candidate file names;
		/// GetClientApplicationData throws it with an empty list.
		/// </summary>
		public class SettingsNotFoundException : Exception
		{
			private List<string> settingFiles = null;

			public SettingsNotFoundException()
			{
				settingFiles = new List<string>();
			}

			/// <summary>
			/// Copies the items into the list that the parameterless constructor created, so later
			/// changes to the caller's list do not reach the exception. A null or empty argument
			/// leaves the list empty.
			/// </summary>
			public SettingsNotFoundException(List<string> settingsFileName)
				: this()
			{
				if ((settingsFileName != null) && (settingsFileName.Count > 0))
				{
					foreach (string item in settingsFileName)
						settingFiles.Add(item);
				}
			}

			/// <summary>
			/// True only when at least one file name was copied in. The list is never null after
			/// construction.
			/// </summary>
			public Boolean IsFileNamesProvided
			{
				get { return (((settingFiles != null) && (settingFiles.Count > 0))); }
			}

			public List<string> SettingFiles
			{
				get { return settingFiles; }
			}
		}

		/// <summary>
		/// Join states reported by NetGetJoinInformation, numbered 0 to 3 in this order. IsInDomain
		/// treats only NetSetupDomainName as being in a domain.
		/// </summary>
		public enum NetJoinStatus
		{
			NetSetupUnknownStatus = 0,
			NetSetupUnjoined,
			NetSetupWorkgroupName,
			NetSetupDomainName
		}

		#endregion
		
		#region PROCESSOR_ARCHITECTURE enum
		
		/// <summary>
		/// Values of SYSTEM_INFO.wProcessorArchitecture. They choose the 32-bit, 64-bit or Itanium
		/// text and branches in GetFullOSVersion.
		/// </summary>
		private const int PROCESSOR_ARCHITECTURE_INTEL		= 0;
		private const int PROCESSOR_ARCHITECTURE_IA64		= 6;
		private const int PROCESSOR_ARCHITECTURE_AMD64		= 9;
		
		#endregion
		
		#region OS_TYPE enum
		
		/// <summary>
		/// Values of OSVERSIONINFOEX.wProductType. Anything other than workstation is handled as a
		/// server edition.
		/// </summary>
		private const int VER_NT_WORKSTATION		= 0x00000001;
		private const int VER_NT_DOMAIN_CONTROLLER	= 0x00000002;
		private const int VER_NT_SERVER				= 0x00000003;

		/// <summary>
		/// Single-bit masks for OSVERSIONINFOEX.wSuiteMask. A suite counts as present when (mask
		/// &amp; flag) == flag.
		/// </summary>
		private const int VER_SUITE_SMALLBUSINESS	= 0x00000001;
		private const int VER_SUITE_ENTERPRISE		= 0x00000002;
		private const int VER_SUITE_TERMINAL		= 0x00000010;
		private const int VER_SUITE_DATACENTER		= 0x00000080;
		private const int VER_SUITE_SINGLEUSERTS	= 0x00000100;
		private const int VER_SUITE_PERSONAL		= 0x00000200;
		private const int VER_SUITE_BLADE			= 0x00000400;
		private const int VER_SUITE_STORAGE_SERVER	= 0x00002000;
		private const int VER_SUITE_COMPUTE_SERVER	= 0x00004000;

		/// <summary>
		/// GetSystemMetrics index that returns nonzero only on Windows Server 2003 R2.
		/// </summary>
		private const int SM_SERVERR2				= 89;

		/// <summary>
		/// Values of dwPlatformId. GetFullOSVersion only proceeds for VER_PLATFORM_WIN32_NT.
		/// </summary>
		private const int VER_PLATFORM_WIN32s			= 0;
		private const int VER_PLATFORM_WIN32_WINDOWS	= 1;
		private const int VER_PLATFORM_WIN32_NT			= 2;
		
		#endregion

		#region GetProductInfo() consts
		// From http://msdn.microsoft.com/library/default.asp?url=
		// /library/en-us/dllproc/base/getproductinfo.asp
		private const int PRODUCT_BUSINESS = 6;			// Business Edition
		/// <summary>
		/// Product types returned by GetProductInfo. GetVistaEdition has no case for the N,
		/// without-Hyper-V, storage and several other codes, so those add no edition text.
		/// </summary>
		private const int PRODUCT_BUSINESS_N = 16;		// Business Edition
		private const int PRODUCT_CLUSTER_SERVER = 18;	// Cluster Server Edition
		private const int PRODUCT_DATACENTER_SERVER = 8;	// Server Datacenter Edition
		private const int PRODUCT_DATACENTER_SERVER_CORE = 12;	// Server Datacenter Edition (core installation)
		private const int PRODUCT_DATACENTER_SERVER_CORE_V = 39; // Server Datacenter Edition without Hyper-V (core installation)
		private const int PRODUCT_DATACENTER_SERVER_V = 37;	// Server Datacenter Edition without Hyper-V
		private const int PRODUCT_ENTERPRISE = 4;			// Enterprise Edition
		private const int PRODUCT_ENTERPRISE_N = 27;		// Enterprise Edition
		private const int PRODUCT_ENTERPRISE_SERVER = 10;	// Server Enterprise Edition
		private const int PRODUCT_ENTERPRISE_SERVER_CORE = 14;	// Server Enterprise Edition (core installation)
		private const int PRODUCT_ENTERPRISE_SERVER_V = 38;	// Server Enterprise Edition without Hyper-V
		private const int PRODUCT_ENTERPRISE_SERVER_CORE_V = 41;	// Server Enterprise Edition without Hyper-V (core installation)
		private const int PRODUCT_ENTERPRISE_SERVER_IA64 = 15;	// Server Enterprise Edition for Itanium-based Systems
		private const int PRODUCT_HOME_BASIC = 2;			// Home Basic Edition
		private const int PRODUCT_HOME_BASIC_N = 5;		// Home Basic Edition
		private const int PRODUCT_HOME_PREMIUM = 3;		// Home Premium Edition
		private const int PRODUCT_HOME_PREMIUM_N = 26;		// Home Premium Edition
		private const int PRODUCT_HOME_SERVER = 19;		// Home Server Edition
		private const int PRODUCT_SERVER_FOR_SMALLBUSINESS = 24;			// Server for SBS
		private const int PRODUCT_SMALLBUSINESS_SERVER = 9;				// Small Business Server
		private const int PRODUCT_SMALLBUSINESS_SERVER_PREMIUM = 25;		// Small Business Server Premium Edition
		private const int PRODUCT_MEDIUMBUSINESS_SERVER_MANAGEMENT = 30;	// Windows Essential Server Solution Management
		private const int PRODUCT_MEDIUMBUSINESS_SERVER_MESSAGING = 32;	// Windows Essential Server Solution Messaging
		private const int PRODUCT_MEDIUMBUSINESS_SERVER_SECURITY = 31;	// Windows Essential Server Solution Security
		private const int PRODUCT_STANDARD_SERVER = 7;		// Server Standard Edition
		private const int PRODUCT_STANDARD_SERVER_V = 36;		// Server Standard Edition without Hyper-V
		private const int PRODUCT_STANDARD_SERVER_CORE = 13;	// Server Standard Edition (core installation)
		private const int PRODUCT_STANDARD_SERVER_CORE_V = 40;	// Server Standard Edition without Hyper-V (core installation)
		private const int PRODUCT_STARTER = 11;			// Starter Edition
		private const int PRODUCT_STORAGE_ENTERPRISE_SERVER = 23;	// Storage Server Enterprise Edition
		private const int PRODUCT_STORAGE_EXPRESS_SERVER = 20;		// Storage Server Express Edition
		private const int PRODUCT_STORAGE_STANDARD_SERVER = 21;	// Storage Server Standard Edition
		private const int PRODUCT_STORAGE_WORKGROUP_SERVER = 22;	// Storage Server Workgroup Edition
		private const int PRODUCT_UNDEFINED = 0x00000000;	// An unknown product
		private const int PRODUCT_ULTIMATE = 1;			// Ultimate Edition
		private const int PRODUCT_ULTIMATE_N = 28;			// Ultimate Edition
		private const int PRODUCT_WEB_SERVER = 17;			// Web Server Edition
		private const int PRODUCT_WEB_SERVER_CORE = 29;		// Web Server Edition (core installation)
		
		private const Int32 BUFSIZE = 256;
		#endregion

		#region Win32 functions

		/// <summary>
		/// Opens the shell's Properties sheet for a named object. Both strings are marshalled as
		/// UTF-16.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		private static extern int SHObjectProperties(int owner, int uFlags,
			[In][MarshalAs(UnmanagedType.LPWStr)] string sName,
			[In][MarshalAs(UnmanagedType.LPWStr)] string sParam);

		/// <summary>
		/// Plays a tone through the system speaker; freq is in hertz and duration in milliseconds.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		static extern int Beep(int freq, int duration);

		/// <summary>
		/// No CharSet is given, so the ANSI entry point is bound and szCSDVersion is marshalled as
		/// a 128-byte ANSI buffer.
		/// </summary>
		[DllImport("kernel32.dll")]
		static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

		// Extended Windows XP system information (Network edition, 64 bit etc)
		[DllImport("kernel32.dll")]
		static extern bool GetNativeSystemInfo(ref SYSTEM_INFO pSI);
		[DllImport("kernel32")]
		static extern void GetSystemInfo(ref SYSTEM_INFO pSI);

		[DllImport("kernel32.dll")]
		static extern bool DefineDosDevice(uint dwFlags, string lpDeviceName, string lpTargetPath);
		[DllImport("Kernel32.dll")]
		static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, uint ucchMax);

		/// <summary>
		/// Resolves the edition code for the given OS and service-pack version. On systems older
		/// than Vista the entry point does not exist.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern bool GetProductInfo(
			Int32 dwOSMajorVersion,
			Int32 dwOSMinorVersion,
			Int32 dwSpMajorVersion,
			Int32 dwSpMinorVersion,
			out uint pdwReturnedProductType );

		/// <summary>
		/// Used only with SM_SERVERR2 to tell Server 2003 R2 apart from the original release.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern Int32 GetSystemMetrics(Int32 metrics);

		// Get native system architecture
		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError = true)]
		static extern IntPtr LoadLibrary(string libname);
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		static extern Boolean FreeLibrary(IntPtr hModule);
		[DllImport("kernel32.dll", CharSet=CharSet.Ansi)]
		static extern IntPtr GetProcAddress(IntPtr hModule, String lpProcName);
		/// <summary>
		/// Reports whether a 32-bit process is running under WOW64 on 64-bit Windows. IsWin64 reads
		/// it only when IntPtr.Size is 4.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError=true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWow64Process([In] IntPtr hProcess, out bool lpSystemInfo);
		// Get native system architecture

		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern Int32 NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);
		/// <summary>
		/// Every buffer that NetGetJoinInformation returns must be released with this call;
		/// IsInDomain does so whatever the return code.
		/// </summary>
		[DllImport("Netapi32.dll")]
		public static extern Int32 NetApiBufferFree(IntPtr buffer);

		#endregion

		#region Native helper classes

		/// <summary>
		/// Native shutdown entry points. ShutdownSystem uses ExitWindowsEx whenever it does not
		/// start shutdown.exe.
		/// </summary>
		private class SystemShutdown
		{
			internal const long NT_SYSTEM_REBOOT = 1;
			internal const long NT_SYSTEM_SHUTDOWN = 2;

			[DllImport("ntdll.dll")]
			internal static extern void NtShutdownSystem(long dwShutDown);

			/// <summary>
			/// uFlags takes the raw ShutdownFlags value. The calling process needs the shutdown
			/// privilege on NT systems.
			/// </summary>
			[DllImport("user32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			internal static extern bool ExitWindowsEx(uint uFlags, int dwReserved);
		}

		/// <summary>
		/// P/Invoke declarations and token structures used by SetPrivilege to enable or disable a
		/// privilege in a process token.
		/// </summary>
		private class SystemProcesses
		{
			[DllImport("kernel32.dll")]
			internal static extern IntPtr OpenProcess(
				[MarshalAs(UnmanagedType.U8)] ProcessAccessRights dwDesiredAccess,
				[MarshalAs(UnmanagedType.Bool)] bool bInheritHandle,
				ulong processId);

			/// <summary>
			/// tokenHandle is passed by reference and receives the opened token.
			/// </summary>
			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			internal static extern bool OpenProcessToken(IntPtr procesHandle, TokenRights desiredAccess, ref IntPtr tokenHandle);

			/// <summary>
			/// Bound to the ANSI export LookupPrivilegeValueA, so both names are marshalled as
			/// LPStr. A null system name looks the privilege up on the local machine.
			/// </summary>
			[DllImport("advapi32.dll", EntryPoint = "LookupPrivilegeValueA", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			internal static extern bool LookupPrivilegeValue(
				[MarshalAs(UnmanagedType.LPStr)] string lpSystemName,
				[MarshalAs(UnmanagedType.LPStr)] string lpName,
				ref long lpLuid);

			/// <summary>
			/// SetPrivilege passes 0 and null pointers for the previous-state arguments, so the old
			/// privilege state is not returned.
			/// </summary>
			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			internal static extern bool AdjustTokenPrivileges(IntPtr tokenHandle,
				[MarshalAs(UnmanagedType.Bool)] bool disableAllPrivileges,
				ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

			/// <summary>
			/// Pack = 1 keeps the 8-byte Luid right after the 4-byte Count, for 16 bytes in all,
			/// matching the native layout of one LUID_AND_ATTRIBUTES entry. Default packing would
			/// put padding before Luid.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Pack = 1)]
			internal struct TOKEN_PRIVILEGES
			{
				public int Count;
				public long Luid;
				public PrivilegeAttributes Attributes;

				/// <summary>
				/// Count is fixed at 1 because the struct holds exactly one privilege entry.
				/// </summary>
				public TOKEN_PRIVILEGES(long luid, PrivilegeAttributes attributes)
				{
					Count = 1;
					Luid = luid;
					Attributes = attributes;
				}
			}

			/// <summary>
			/// Attribute bits for a privilege. The zero value, which SetPrivilege uses for
			/// disabling, clears the enabled state.
			/// </summary>
			internal enum PrivilegeAttributes
			{
				ENABLED_BY_DEFAULT = 0x00000001,
				ENABLED = 0x00000002
			}

			internal enum ProcessAccessRights
			{
				TERMINATE = 0x0001,
				CREATE_THREAD = 0x0002,
				VM_OPERATION = 0x0008,
				VM_READ = 0x0010,
				VM_WRITE = 0x0020,
				DUP_HANDLE = 0x0040,
				CREATE_PROCESS = 0x0080,
				SET_QUOTA = 0x0100,
				SET_INFORMATION = 0x0200,
				QUERY_INFORMATION = 0x0400,
				ALL_ACCESS = 0x001F0FFF
			}

			private enum StandartRights
			{
				SYNCHRONIZE = 0x00100000,
				REQUIRED = 0x000F0000,
				READ = 0x00020000,
				WRITE = 0x00020000,
				EXECUTE = 0x00020000,
				ALL = 0x001F0000
			}

			/// <summary>
			/// Access masks for OpenProcessToken. SetPrivilege requests ADJUST_PRIVILEGES together
			/// with QUERY.
			/// </summary>
			internal enum TokenRights
			{
				ASSIGN_PRIMARY = 0x0001,
				DUPLICATE = 0x0002,
				IMPERSONATE = 0x0004,
				QUERY = 0x0008,
				QUERY_SOURCE = 0x0010,
				ADJUST_PRIVILEGES = 0x0020,
				ADJUST_GROUPS = 0x0040,
				ADJUST_DEFAULT = 0x0080,
				READ = 0x00020008,
				WRITE = 0x000200E0,
				EXECUTE = 0x00020000,
				ALL_ACCESS = 0x000F00FF
			}
		}

		private class SystemMessages
		{
			[DllImport("user32.dll", EntryPoint = "SendMessageA")]
			internal static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, IntPtr lParam);

			[DllImport("user32.dll", SetLastError = true)]
			internal static extern IntPtr SetActiveWindow(IntPtr hWnd);

			[DllImport("user32.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			internal static extern bool SetForegroundWindow(IntPtr hWnd);
		}

		#endregion

		#region Windows API calss
		/// <summary>
		/// Thin wrapper over kernel32 Beep; the call blocks for the duration of the tone.
		/// </summary>
		public static void DoBeep(Int32 freq, Int32 duration)
		{
			Win32.Beep(freq, duration);
		}
		#endregion

		#region Power Management
		/// <summary>
		/// Returns a value indicating whether the computer can shut down automatically.
		/// </summary>
		/// <value>
		/// <c>true</c> if the computer can shut down automatically; otherwise, <c>false</c>.
		/// </value>
		public static Boolean CanShutDownComputer
		{
			get
			{
				// Returns false on Windows 2003 and Windows 2008 and true for every other value
				// GetOSVersion gives, unknown ones included. The list is rebuilt and the OS is
				// detected on each read.
				List<OSVersion> allowedWindows = new List<OSVersion>()
				{
					OSVersion.Win2003,
					OSVersion.Win2008
				};
				return !allowedWindows.Contains(Win32.GetOSVersion());
			}
		}

		/// <summary>
		/// Enables or disables one named privilege in the token of the given process. It opens the
		/// token, turns the name into a LUID, then applies a single-entry TOKEN_PRIVILEGES. The
		/// first step that fails stops the chain, and its false is returned.
		/// </summary>
		public static bool SetPrivilege(string privilegeName, IntPtr process, bool enabled)
		{
			IntPtr tokenHandle = IntPtr.Zero;
			bool result = SystemProcesses.OpenProcessToken(
				process, 
				SystemProcesses.TokenRights.ADJUST_PRIVILEGES | SystemProcesses.TokenRights.QUERY, ref tokenHandle);
			if (result)
			{
				long privilege = 0;
				result = SystemProcesses.LookupPrivilegeValue(null, privilegeName, ref privilege);
				if (result)
				{
					// enabled == false passes attribute 0, which disables the privilege rather
					// than leaving it untouched.
					SystemProcesses.TOKEN_PRIVILEGES tokenPrivileges = new SystemProcesses.TOKEN_PRIVILEGES(
						privilege,
						enabled ? SystemProcesses.PrivilegeAttributes.ENABLED : default(SystemProcesses.PrivilegeAttributes));

					// disableAllPrivileges is false, so only the one entry in tokenPrivileges is
					// changed.
					result = SystemProcesses.AdjustTokenPrivileges(tokenHandle, false, ref tokenPrivileges,
						0, IntPtr.Zero, IntPtr.Zero);
				}
			}
			return result;
		}

		public static bool SetPrivilege(string privilegeName, Boolean enabled)
		{
			// Uses the current process handle, so the privilege changes in this application's own
			// token.
			IntPtr curProcess = Process.GetCurrentProcess().Handle;
			return (Win32.SetPrivilege(privilegeName, curProcess, enabled));
		}

		/// <summary>
		/// Pairs privileges[i] with enabled[i]. enabled must be at least as long as privileges, or
		/// indexing throws. Every privilege is attempted even after a failure because &amp;= always
		/// evaluates the call. The result is true only if all succeed, and true for an empty array.
		/// </summary>
		public static bool SetPrivileges(string[] privileges, IntPtr process, Boolean[] enabled)
		{
			Boolean blResult = true;
			for (Int32 i = 0; i < privileges.Length; i++)
				blResult &= Win32.SetPrivilege(privileges[i], process, enabled[i]);
			return blResult;
		}

		public static bool SetPrivileges(string[] privileges, Boolean[] enabled)
		{
			IntPtr curProcess = Process.GetCurrentProcess().Handle;
			return (Win32.SetPrivileges(privileges, curProcess, enabled));
		}

		public static void ShutdownSystem(bool force)
		{
			// Non-forced requests power the machine off through ExitWindowsEx; force adds the
			// FORCE flag, which leads the other overload to shutdown.exe on NT.
			ShutdownFlags flags = ShutdownFlags.SHUTDOWN | ShutdownFlags.POWEROFF;
			if (force)
				flags = flags | ShutdownFlags.FORCE;
			ShutdownSystem(flags);
		}

		/// <summary>
		/// On NT it first tries to enable the shutdown privilege and ignores the result. Forced
		/// reboot or forced shutdown on NT starts shutdown.exe with a zero delay and returns at
		/// once. Every other combination goes to ExitWindowsEx with the raw flag value.
		/// </summary>
		public static void ShutdownSystem(ShutdownFlags flags)
		{
			if (Win32.IsWinNTFamily())
				Win32.SetPrivilege(SystemPriviliges.SHUTDOWN_PRIVILEGE, true);

			// The flags are cast to Int16, so only bits in the low 16 are tested. The reboot bit
			// is checked before the shutdown or power-off bits, so a value that carries both
			// restarts the machine.
			if (Win32.IsWinNTFamily() & 
				(((Int16)(flags) & (Int16)(ShutdownFlags.FORCE)) > 0))
			{
				if (((Int16)(flags) & (Int16)(ShutdownFlags.REBOOT)) > 0)
				{
					Process.Start("Shutdown", "-r -f -t 0");
					return;
				}
				else if (((Int16)(flags) & (Int16)(ShutdownFlags.SHUTDOWN | ShutdownFlags.POWEROFF)) > 0)
				{
					Process.Start("Shutdown", "-s -f -t 0");
					return;
				}
            }
			// Reached for non-NT systems, for non-forced requests, and for forced requests that
			// carry neither a reboot bit nor a shutdown bit.
			SystemShutdown.ExitWindowsEx((UInt32)flags, 0);
		}
		#endregion

		#region Internet Explorer
		
		public static void DisplayProperties(string resourcePath)
		{
			// Flag 2 tells the shell that resourcePath is a file-system path. Owner 0 means the
			// sheet has no parent window, and the return value is ignored.
			Win32.SHObjectProperties(0, 0x00000002, resourcePath, "");
		}
		#endregion

		#region Launch progams
		/// <summary>
		/// Runs a file with the specified arguments:
		/// 1. open .htm and .mailto file
		/// 2. using .html as the filename and the arguments -style myStyle.css will
		/// open .html file to process .css file before.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="args"></param>
		public static void Run(string filename, string args)
		{
            // UseShellExecute makes the shell open filename with its registered handler, so
            // documents, URLs and mailto links work as well as executables.
            ProcessStartInfo psi = new ProcessStartInfo(filename, args);

			psi.UseShellExecute = true;
			try
			{
				Process.Start(psi);
			}
			catch
			{
				// Any failure from Process.Start is swallowed and shown as an information message.
				// The message is Dutch when the thread's culture name starts with "nl", e.g.
				// "nl-NL", and English otherwise.
				if (Thread.CurrentThread.CurrentCulture.ToString().ToLower().StartsWith("nl"))
				{
					MessageDialogs.ShowInformationMessage("Aangevraagde operatie is mislukt, als dit probleem blijft optreden wordt aanbevolen de applicatie opnieuw op te starten!");
				}
				else
				{
					MessageDialogs.ShowInformationMessage("Requested operation failed, if this problem persists it is recommended to restart the application");
				}
			}
		}

		/// <summary>
		/// Navigates to the specified url using a .html in a web browser.
		/// </summary>
		/// <param name="url"></param>
		public static void Navigate(string url)
		{
			// The URL goes to Run with no arguments, so the shell opens it with the default
			// handler for its scheme.
			Win32.Run(url, "");
		}

		#endregion

		#region Open dialog

		/// <summary>
		/// Holds dialog inputs and the selected file so that ShowDialog can run as a parameterless
		/// ThreadStart on a separate thread.
		/// </summary>
		private class FileDialogBoxWithParameters
		{
			public FileDialogBoxWithParameters(string initialDirectory,
				string filter, string fileName)
			{
                this.initialDirectory = initialDirectory;
                this.filter = filter;
                this.fileName = fileName;
			}

			public void ShowDialog()
			{
                OpenFileDialog openDlg = new OpenFileDialog();

                if (!String.IsNullOrEmpty(initialDirectory))
                    openDlg.InitialDirectory = initialDirectory;
                if (!String.IsNullOrEmpty(filter))
                    openDlg.Filter = filter;
                if (!String.IsNullOrEmpty(fileName))
                    openDlg.FileName = fileName;

                // result is set only on OK, so a cancelled dialog leaves it null.
                if (openDlg.ShowDialog() == DialogResult.OK)
                {
                    result = openDlg.FileName;
                }
            }

			public string Result
			{
				get { return result; }
			}

			private string result;
			private string initialDirectory;
			private string filter;
            private string fileName;
		}
		
		/// <summary>
		/// Opens an Open dialog box
		/// </summary>
		/// <param name="initialDirectory"></param>
		/// <param name="filter"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string BrowseForFile(string initialDirectory,
				string filter, string fileName)
		{
			// OpenFileDialog needs a single-threaded apartment, so the dialog runs on a new STA
			// thread. Join blocks the caller until the dialog closes, which makes reading f.Result
			// afterwards safe from races. Null or empty arguments leave the dialog defaults.
			FileDialogBoxWithParameters f = new FileDialogBoxWithParameters(initialDirectory,
				filter, fileName);

			Thread t = new Thread(new ThreadStart(f.ShowDialog));

			t.SetApartmentState(ApartmentState.STA);

			t.Start();

			t.Join();

			return f.Result;
		}

		#endregion

		#region Browse for folder dialog

		#region nested class
		/// <summary>
		/// Carries title, start path and selection so that BrowseForFolderClass can run on a
		/// separate STA thread. The one-argument constructor leaves startPath null.
		/// </summary>
		private class DialogBoxWithParameters
		{

			public DialogBoxWithParameters(string title)
			{
				this.title = title;
			}

			public DialogBoxWithParameters(string title, string startPath)
			{
				this.title = title;
				this.startPath = startPath;
			}

			public void ShowDialog()
			{
				BrowseForFolderClass bffc = new BrowseForFolderClass();
				result = bffc.BrowseForFolder(title, startPath);
			}

			public string Result
			{
				get { return result; }
			}

			private string title;
			private string startPath;
			private string result;
		}
		#endregion

		/// <summary>
		/// Opens a Browse for folder dialog with title as the dialog's title and startPath
		/// as the initially selected folder
		/// </summary>
		/// <param name="title"></param>
		/// <param name="startPath"></param>
		/// <returns>the selected folder path</returns>
		public static string BrowseForFolder(string title, string startPath)
		{
			// Same STA-thread pattern as BrowseForFile: the caller blocks on Join until the folder
			// dialog returns, then reads the result stored by the worker.
			DialogBoxWithParameters dbx = new DialogBoxWithParameters(title, startPath);

			Thread t = new Thread(new ThreadStart(dbx.ShowDialog));

			t.SetApartmentState(ApartmentState.STA);

			t.Start();

			t.Join();

			return dbx.Result;
		}

		/// <summary>
		/// Opens a Browse for folder dialog having as it's title the string passed as parameter 
		/// </summary>
		/// <param name="title"></param>
		/// <returns>the selected folder path</returns>
		public static string BrowseForFolder(string title)
		{
			// Runs the folder dialog with only a title; the start path reaches
			// BrowseForFolderClass as null.
			DialogBoxWithParameters dbx = new DialogBoxWithParameters(title);

			Thread t = new Thread(new ThreadStart(dbx.ShowDialog));

			t.SetApartmentState(ApartmentState.STA);

			t.Start();

			t.Join();

			return dbx.Result;
		}

		#endregion

		/// <summary>
		/// This function determines whether or not the local computer is part of
		/// a domain-based network or a workgroup-based network.
		/// </summary>
		/// <returns>True if in domain, false otherwise</returns>
		public static Boolean IsInDomain()
		{
			// Get join information of the local machine
			IntPtr bufPTR = IntPtr.Zero;
			// A null server name queries the local computer. A nonzero return means the call
			// failed, and the method then reports false whatever status holds.
			NetJoinStatus status = NetJoinStatus.NetSetupUnknownStatus;
			Int32 ret = Win32.NetGetJoinInformation(null, out bufPTR, out status);
			// The returned buffer holds the domain or workgroup name, which is not needed here; it
			// is freed whenever the call filled it.
			if (bufPTR != IntPtr.Zero) Win32.NetApiBufferFree(bufPTR);
			return ((ret == 0) && (status == NetJoinStatus.NetSetupDomainName));
		}

		/// <summary>
		/// Returns a Boolean value indicating whether the shell is running on a 
		/// WinNT platform (Win NT, Win 2000, Win 2003 or Win XP)
		/// </summary>
		/// <returns>A boolean value indicating wheter the current platform is win NT</returns>
		public static bool IsWinNTFamily()
		{
			return (Environment.OSVersion.Platform == PlatformID.Win32NT);
		}

        /// <summary>
        /// Collapses detailed editions into the coarser OSVersion used by feature checks. For
        /// example, Server2003R2 and StorageServer2003 both become Win2003, and the server branch
        /// of version 6.2 also becomes Win8 because it reports FullOSVersion.Eight.
        /// </summary>
        private static Dictionary<FullOSVersion, OSVersion> fullToShortOSMap = new Dictionary<FullOSVersion, OSVersion>()
        {
            { FullOSVersion.Unknown, OSVersion.UnknownNT },
            { FullOSVersion.Win2000Professional, OSVersion.Win2000 },
            { FullOSVersion.Win2000Server, OSVersion.Win2000 },
            { FullOSVersion.Win2000AdvancedServer, OSVersion.Win2000 },
            { FullOSVersion.Win2000Datacenter, OSVersion.Win2000 },
            { FullOSVersion.XpHome, OSVersion.WinXP },
            { FullOSVersion.XpProfessional, OSVersion.WinXP },
            { FullOSVersion.XpProfessional64, OSVersion.WinXP },
            { FullOSVersion.Server2003, OSVersion.Win2003 },
            { FullOSVersion.StorageServer2003, OSVersion.Win2003 },
            { FullOSVersion.Server2003R2, OSVersion.Win2003 },
            { FullOSVersion.Server2008, OSVersion.Win2008 },
            { FullOSVersion.Server2008R2, OSVersion.Win2008 },
            { FullOSVersion.Vista, OSVersion.WinVista },
            { FullOSVersion.Seven, OSVersion.Win7 },
            { FullOSVersion.Eight, OSVersion.Win8 }
        };

        /// <summary>
        /// Display names for GetOsName. Both UnknownNT and WinNT show as "Windows NT".
        /// </summary>
        private static Dictionary<OSVersion, string> osMap = new Dictionary<OSVersion, string>()
        {
            { OSVersion.Win95, "Windows 95" },
            { OSVersion.Win98, "Windows 98" },
            { OSVersion.WinMe, "Windows Me" },
            { OSVersion.WinNT, "Windows NT" },
            { OSVersion.Win2000, "Windows 2000" },
            { OSVersion.WinXP, "Windows XP" },
            { OSVersion.Win2003, "Windows 2003" },
            { OSVersion.WinVista, "Windows Vista" },
            { OSVersion.Win2008, "Windows 2008" },
            { OSVersion.Win7, "Windows 7" },
            { OSVersion.Win8, "Windows 8" },
            { OSVersion.UnknownNT, "Windows NT" },
            { OSVersion.UnknownWin32, "Windows 32" }
        };

        /// <summary>
        /// Cache for the FullOsVersion and FullOsName properties; Unknown and null mean nothing has
        /// been detected yet.
        /// </summary>
        private static FullOSVersion fullOsVersion = FullOSVersion.Unknown;
        private static string fullOsName = null;

        private static Dictionary<FullOSVersion, OSVersion> FullToShortOsMap
        {
            get
            {
                return Win32.fullToShortOSMap;
            }
        }

        public static OSVersion GetOSVersion()
        {            
			// Win9x systems are told apart from Environment.OSVersion alone. Every other platform
			// runs the full native detection on each call and maps the result through
			// fullToShortOSMap. A value missing from the map is logged, and the result stays
			// UnknownWin32.
			OSVersion result = OSVersion.UnknownWin32;
			if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
			{
				if (Environment.OSVersion.Version.Major >= 4)
				{
					// For example, version 4.0 gives Win95, 4.10 gives Win98 and 4.90 gives WinMe.
					// A minor number above 90, or a major number below 4, leaves UnknownWin32.
					if (Environment.OSVersion.Version.Minor == 0)
						result = OSVersion.Win95;
					else if (Environment.OSVersion.Version.Minor < 90)
						result = OSVersion.Win98;
					else if (Environment.OSVersion.Version.Minor == 90)
						result = OSVersion.WinMe;
				}
			}
			else
			{
				// GetFullOSVersion also overwrites the cached fullOsName with the freshly built
				// name.
				FullOSVersion fullResult = Win32.GetFullOSVersion();
                if (Win32.FullToShortOsMap.ContainsKey(fullResult))
                    result = FullToShortOsMap[fullResult];
                else
                    DiagDevice.GetDiagnosticsService().Log(DiagnosticLevel.Error,
                        String.Format("Was not able convert '{0}' to OSVersion", fullResult));
			}
			return result;
		}
        private static Dictionary<OSVersion, string> OsMap
        {
            get
            {
                return Win32.osMap;
            }
        }

        /// <summary>
        /// Returns "Unknown" only if GetOSVersion gives a value with no entry in osMap.
        /// </summary>
        public static string GetOsName()
        {
            String result = "Unknown";
            OSVersion version = GetOSVersion();
            if (OsMap.ContainsKey(version)) result = OsMap[version];
            return result;
        }

		// Check if function exists, needed because after dll merge applciation
		// gots startup error(entry point not found) on win98, winCE, Win Server Enterprise
		// from this reason for above OS agent not include functionality which use these functions
		private static Boolean CheckIsFunctionExists(String dllName, String functionName)
		{
			// The library is loaded, the export is looked up, and the library is released again,
			// so a missing DLL or export gives false without an entry-point error at call time.
			Boolean bResult = false;
			IntPtr module = Win32.LoadLibrary(dllName);
			if (module != IntPtr.Zero)
			{
				IntPtr function = Win32.GetProcAddress(module, functionName);
				bResult = (function != IntPtr.Zero);
				Win32.FreeLibrary(module);
			}
			return bResult;
		}

		/// <summary>
		/// Prefers GetNativeSystemInfo, which reports the real processor architecture even to a
		/// 32-bit process under WOW64. It falls back to GetSystemInfo. If neither exists or a call
		/// throws, successful is false and a zeroed struct is returned.
		/// </summary>
		private static SYSTEM_INFO GetSysInfo(out Boolean successful)
		{
			SYSTEM_INFO result = new SYSTEM_INFO();
			Boolean bWasSuccessful = false;
			try
			{
				if (CheckIsFunctionExists("kernel32.dll", "GetNativeSystemInfo"))
				{
					GetNativeSystemInfo(ref result);
					bWasSuccessful = true;
				}
				else if (CheckIsFunctionExists("kernel32.dll", "GetSystemInfo"))
				{
					GetSystemInfo(ref result);
					bWasSuccessful = true;
				}
			}
			catch
			{
			}
			successful = bWasSuccessful;
			return result;
		}

		/// <summary>
		/// Maps a GetProductInfo code to edition text, for example 1 gives "Ultimate Edition" and 7
		/// gives "Standard Edition". Codes with no case, including 0, give an empty string. Client
		/// and server codes share this switch because both come from NT 6.x.
		/// </summary>
		private static String GetVistaEdition(Int64 dwType)
		{
			String result = String.Empty;

			switch (dwType)
			{
			case PRODUCT_ULTIMATE:
					result = "Ultimate Edition"; 
			break;
						
			case PRODUCT_HOME_PREMIUM:
					result = "Home Premium Edition"; 
			break;

			case PRODUCT_HOME_BASIC:
					result = "Home Basic Edition"; 
			break;

			case PRODUCT_ENTERPRISE:
					result = "Enterprise Edition"; 
			break;

			case PRODUCT_BUSINESS:
					result = "Business Edition"; 
			break;

			case PRODUCT_STARTER:
					result = "Starter Edition"; 
			break;

			case PRODUCT_CLUSTER_SERVER:
					result = "Cluster Server Edition"; 
			break;

			case PRODUCT_DATACENTER_SERVER:
					result = "Datacenter Edition"; 
			break;

			case PRODUCT_DATACENTER_SERVER_CORE:
					result = "Datacenter Edition (core installation)"; 
			break;

			case PRODUCT_ENTERPRISE_SERVER:
					result = "Enterprise Edition"; 
			break;

			case PRODUCT_ENTERPRISE_SERVER_CORE:
					result = "Enterprise Edition (core installation)"; 
			break;

			case PRODUCT_ENTERPRISE_SERVER_IA64:
					result = "Enterprise Edition for Itanium-based Systems"; 
			break;

			case PRODUCT_SMALLBUSINESS_SERVER:
					result = "Small Business Server"; 
			break;

			case PRODUCT_SMALLBUSINESS_SERVER_PREMIUM:
					result = "Small Business Server Premium Edition"; 
			break;

			case PRODUCT_STANDARD_SERVER:
					result = "Standard Edition"; 
			break;

			case PRODUCT_STANDARD_SERVER_CORE:
					result = "Standard Edition (core installation)"; 
			break;

			case PRODUCT_WEB_SERVER:
					result = "Web Server Edition"; 
			break;
			}

			return result;
		}
		
		/// <summary>
		/// Detection runs only while the cached value is Unknown, so on a system that maps to
		/// Unknown every read repeats the native calls.
		/// </summary>
		public static FullOSVersion FullOsVersion
        {
            get
            {
                if (Win32.fullOsVersion == FullOSVersion.Unknown) RetrieveOSData();
                return Win32.fullOsVersion;
            }
        }

		/// <summary>
		/// fullOsName stays null only until some detection has run; GetOSVersion on NT also fills
		/// it.
		/// </summary>
		public static String FullOsName
        {
            get
            {
                if (fullOsName == null) RetrieveOSData();
                return fullOsName;
            }
        }

        /// <summary>
        /// Stores the version; fullOsName is filled by GetFullOSVersion itself.
        /// </summary>
        private static void RetrieveOSData()
        {
            fullOsVersion = GetFullOSVersion();
        }

		/// <summary>
		/// Builds both the FullOSVersion result and a readable name in sOSName, which is stored in
		/// fullOsName at the end even when detection fails. It handles only NT-platform systems
		/// with major version 5 or 6; other systems get Unknown. The name carries only "Microsoft "
		/// and the build suffix for major versions above 6.
		/// </summary>
		private static FullOSVersion GetFullOSVersion() 
		{
			FullOSVersion result = FullOSVersion.Unknown;

			StringBuilder sOSName = new StringBuilder();

			OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
			Boolean successful = false;
			SYSTEM_INFO sysInfo = GetSysInfo(out successful);
			// The size must be set before GetVersionEx reads the struct; if the call still fails,
			// every branch is skipped and the name ends up empty.
			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
			if (GetVersionEx(ref osVersionInfo))
			{
				if (osVersionInfo.dwPlatformId == VER_PLATFORM_WIN32_NT)
				{
					if (osVersionInfo.dwMajorVersion >= 5)
					{
						sOSName.Append("Microsoft ");

						// Minor 2, 1 and 0 split into client or server by wProductType. Any other
						// minor number under major 6 keeps Unknown but still gets edition and
						// bitness text.
						if (osVersionInfo.dwMajorVersion == 6)
						{
							if (osVersionInfo.dwMinorVersion == 2)
							{
                                // Both product types of version 6.2 return FullOSVersion.Eight;
                                // only the name text differs.
                                if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                                {
                                    sOSName.Append("Windows 8 "); result = FullOSVersion.Eight;
                                }
                                else
                                {
                                    sOSName.Append("Windows Server 8 "); result = FullOSVersion.Eight;
                                }
							}
							else if (osVersionInfo.dwMinorVersion == 1)
							{
								if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
								{
									sOSName.Append("Windows 7 "); result = FullOSVersion.Seven;
								}
								else
								{
									sOSName.Append("Windows Server 2008 R2 "); result = FullOSVersion.Server2008R2;
								}
							}
							else if (osVersionInfo.dwMinorVersion == 0)
							{
								if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
								{
									sOSName.Append("Windows Vista "); result = FullOSVersion.Vista;
								}
								else
								{
									sOSName.Append("Windows Server 2008 "); result = FullOSVersion.Server2008;
								}
							}
							// Service pack 0.0 is passed, so the edition comes from the base
							// release. Example: 6.1, workstation, code 1, AMD64, build 7601 with
							// "Service Pack 1" gives "Microsoft Windows 7 Ultimate Edition, 64-bit
							// Service Pack 1 (build 7601)".
							UInt32 dwType = 0;
							GetProductInfo(osVersionInfo.dwMajorVersion,
								osVersionInfo.dwMinorVersion,
								0,
								0,
								out dwType);
							if (dwType != 0)
							{
								sOSName.Append(GetVistaEdition(dwType));
							}
							// Only AMD64 and Intel add bitness text; an Itanium system adds none
							// here.
							if (sysInfo.wProcessorArchitecture == PROCESSOR_ARCHITECTURE_AMD64)
							{
								sOSName.Append(", 64-bit");
							}
							else if (sysInfo.wProcessorArchitecture == PROCESSOR_ARCHITECTURE_INTEL)
							{
								sOSName.Append(", 32-bit");
							}
						}

						// Version 5.2 covers Server 2003, Server 2003 R2 and XP Professional x64.
						if (osVersionInfo.dwMajorVersion == 5 && osVersionInfo.dwMinorVersion == 2)
						{
							// Order matters: the R2 metric wins first, then an exact
							// storage-server suite value, then a workstation on AMD64, which must
							// be XP x64. Everything else is Server 2003.
							if (Win32.GetSystemMetrics(SM_SERVERR2) != 0)
							{
								sOSName.Append("Windows Server 2003 R2, "); result = FullOSVersion.Server2003R2;
							}
							else if (osVersionInfo.wSuiteMask == VER_SUITE_STORAGE_SERVER)
							{
								sOSName.Append("Windows Storage Server 2003"); result = FullOSVersion.StorageServer2003;
							}
							else if ((osVersionInfo.wProductType == VER_NT_WORKSTATION) &&
								(sysInfo.wProcessorArchitecture == PROCESSOR_ARCHITECTURE_AMD64))
							{
								sOSName.Append("Windows XP Professional x64 Edition"); result = FullOSVersion.XpProfessional64;
							}
							else
							{
								sOSName.Append("Windows Server 2003, "); result = FullOSVersion.Server2003;
							}
							
							// we need to append the Server suite type in case 
							// it is present

							if ((osVersionInfo.wProductType == VER_NT_SERVER) ||
								(osVersionInfo.wProductType == VER_NT_DOMAIN_CONTROLLER))
							{

								// Server and domain-controller product types get an edition suffix
								// chosen by processor architecture and then by suite bits, with
								// the first matching bit taking precedence. Example: AMD64 with
								// the enterprise bit gives "Enterprise x64 Edition".
								if (sysInfo.wProcessorArchitecture == PROCESSOR_ARCHITECTURE_IA64)
								{
									if ((osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER) ==
										VER_SUITE_DATACENTER)
										sOSName.Append("Datacenter Edition for Itanium-based Systems");
									else if ((osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE) ==
										VER_SUITE_ENTERPRISE)
										sOSName.Append("Enterprise Edition for Itanium-based Systems");
								}
								else if (sysInfo.wProcessorArchitecture == PROCESSOR_ARCHITECTURE_AMD64)
								{
									if ((osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER) ==
										VER_SUITE_DATACENTER)
										sOSName.Append("Datacenter x64 Edition");
									else if ((osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE) ==
										VER_SUITE_ENTERPRISE)
										sOSName.Append("Enterprise x64 Edition");
									else
										sOSName.Append("Standard x64 Edition");
								}
								else
								{
									// On 32-bit systems the compute-cluster bit is tested before
									// datacenter and enterprise. The blade bit is shown as "Web
									// Edition", and no matching bit gives "Standard Edition".
									if ((osVersionInfo.wSuiteMask & VER_SUITE_COMPUTE_SERVER) ==
										VER_SUITE_COMPUTE_SERVER)
										sOSName.Append("Compute Cluster Edition");
									else if ((osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER) ==
										VER_SUITE_DATACENTER)
										sOSName.Append("Datacenter Edition");
									else if ((osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE) ==
										VER_SUITE_ENTERPRISE)
										sOSName.Append("Enterprise Edition");
									else if ((osVersionInfo.wSuiteMask & VER_SUITE_BLADE) ==
										VER_SUITE_BLADE)
										sOSName.Append("Web Edition");
									else
										sOSName.Append("Standard Edition");
								}
							}
						}

						// Version 5.1 is XP. The personal suite bit chooses Home Edition; every
						// other XP is reported as Professional.
						if (osVersionInfo.dwMajorVersion == 5 && osVersionInfo.dwMinorVersion == 1)
						{
							sOSName.Append("Windows XP ");
							if ((osVersionInfo.wSuiteMask & VER_SUITE_PERSONAL) ==
								VER_SUITE_PERSONAL)
							{
								sOSName.Append("Home Edition"); result = FullOSVersion.XpHome;
							}
							else
							{
								sOSName.Append("Professional"); result = FullOSVersion.XpProfessional;
							}

						}

						// Version 5.0 is Windows 2000. Workstations are Professional, and servers
						// are graded Datacenter, then Advanced, then plain Server by suite bits.
						if (osVersionInfo.dwMajorVersion == 5 && osVersionInfo.dwMinorVersion == 0)
						{
							sOSName.Append("Windows 2000 ");

							if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
							{
								sOSName.Append("Professional"); result = FullOSVersion.Win2000Professional;
							}
							else
							{
								if ((osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER) ==
									VER_SUITE_DATACENTER)
								{
									sOSName.Append("Datacenter Server"); result = FullOSVersion.Win2000Datacenter;
								}
								else if ((osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE) ==
									VER_SUITE_ENTERPRISE)
								{
									sOSName.Append("Advanced Server"); result = FullOSVersion.Win2000AdvancedServer;
								}
								else
								{
									sOSName.Append("Server"); result = FullOSVersion.Win2000Server;
								}
							}
						}

						// Example: "Service Pack 4" with build 2195 appends " Service Pack 4
						// (build 2195)"; without a service pack only " (build 2195)" is added.
						if (osVersionInfo.szCSDVersion != null &&
							osVersionInfo.szCSDVersion.Length > 0) 
						{
							sOSName.AppendFormat(" {0} (build {1})", osVersionInfo.szCSDVersion, osVersionInfo.dwBuildNumber);
						}
						else 
						{
							sOSName.AppendFormat(" (build {0})", osVersionInfo.dwBuildNumber);
						}
					}
				}
			}
            // Assigned on every path, so FullOsName never stays null after a detection has run.
            fullOsName = sOSName.ToString();
			return result;
		}

		#region Retrieving some of the system forders
		/// <summary>
		/// Folder helpers in this region and below return Environment.GetFolderPath results for the
		/// current user.
		/// </summary>
		public static string GetFavorites()
		{
            return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
		}

		public static string GetApplicationData()
		{
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		}

		/// <summary>
		/// Reads the settings path from HKLM\SOFTWARE\OnlineBackupClient, value SettingsPath. Each
		/// missing level throws SettingsNotFoundException with no file names.
		/// </summary>
		public static string GetClientApplicationData()
		{            
            // The event source named after the application title must exist before WriteEntry can
            // log the failures below, so it is registered in the Application log on first use.
            if (!EventLog.SourceExists(BAResources.Instance.Title))
                EventLog.CreateEventSource(BAResources.Instance.Title, "Application");
			
            RegistryKey keyLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE");
			if (keyLocalMachine == null)
            {
                EventLog.WriteEntry(BAResources.Instance.Title, "Could not load LocalMachine reg", EventLogEntryType.Error);
				throw new SettingsNotFoundException();
            }

            // Opened as a child of the SOFTWARE key obtained above; a missing subkey is logged
            // before throwing.
            keyLocalMachine = keyLocalMachine.OpenSubKey("OnlineBackupClient");
			if (keyLocalMachine == null)
            {
                EventLog.WriteEntry(BAResources.Instance.Title, "Could not load OnlineBackupClient reg", EventLogEntryType.Error);
                throw new SettingsNotFoundException();
            }


            // A missing value throws without an event-log entry, unlike the two key checks above.
            // Any other value is converted with ToString.
            if (keyLocalMachine.GetValue("SettingsPath") == null)
                throw new SettingsNotFoundException();

            string value = keyLocalMachine.GetValue("SettingsPath").ToString();

			return value;
		}

		public static string GetLocalApplicationData()
		{
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		}

		/// <summary>
		/// Plain string concatenation, e.g. "C:\Users\x\AppData\Local" becomes
		/// "C:\Users\x\AppData\Local\Microsoft\Outlook".
		/// </summary>
		public static string GetMSOutlookFolder()
		{
			return Win32.GetLocalApplicationData() + 
				@"\Microsoft\Outlook";
		}

		/// <summary>
		/// Returns true whenever HKLM\software\Clients\Mail\ can be opened; no particular mail
		/// client below it is checked. The key is closed once found.
		/// </summary>
		public static Boolean MSOutlookExist()
		{
			Boolean success = false;
			
			// Go down to the registry level.
			RegistryKey currentKey = Registry.LocalMachine.
				OpenSubKey(Win32.RegistryConstants.strOutlookMailClients);

			if (currentKey != null)
			{
				success = true;
				currentKey.Close();
			}
				
			return success;
		}

		/// <summary>
		/// Outside Vista, walks every identity under HKCU\Identities and each account subkey under
		/// its Software\Microsoft\Outlook Express key, and returns the first non-empty "Store Root"
		/// value. Any exception stops the search and returns "".
		/// </summary>
		public static string GetMSOutlookExpressFolder()
		{
			// Set the base key to current user
			RegistryKey baseKey = Registry.CurrentUser
				.OpenSubKey(Win32.RegistryConstants.strIdentities);

			string result = "";
			// Obligatory Outlook path-string for each user-profile. 
			string finalString = "Outlook Express";
			try
			{
				// On Vista the search is skipped and "" is returned; GetMSWindowsMailFolder
				// handles that system.
				if (Win32.GetOSVersion() != OSVersion.WinVista)
				{
					// Now find each user profile
					foreach (String subKeyName in baseKey.GetSubKeyNames())
					{
						RegistryKey userKey = baseKey.OpenSubKey(subKeyName);
						try
						{
							// The two constants combine into "Software\Microsoft\Outlook Express"
							// under each identity key.
							RegistryKey subKeyPath = userKey.
								OpenSubKey(Win32.RegistryConstants.strInternetAcountManager + finalString);
							// Walk trough avaliable identities
							foreach (string guid in subKeyPath.GetSubKeyNames())
							{
								RegistryKey snode = subKeyPath.OpenSubKey(guid);
								try
								{
									if (snode != null)
									{
										Object valueObj = snode.GetValue("Store Root");
										if (valueObj != null)
										{
											result = valueObj.ToString();
										}
									}
                                }
                                finally
                                {
                                    if (snode != null)
                                    {
                                        snode.Close();
                                    }
                                }
								
									// The first non-empty store root ends both loops, so later
									// identities are never read.
									if (!result.Equals(""))
									{
										break; // User has a real mail-profile
									}
							}
						}
						finally
						{
							if (userKey != null)
							{
								userKey.Close();
							}
						}
						
						if (!result.Equals("")) {
							break;
						}
					}
				}
			}
			catch (Exception)
			{
				// You have no sufficient priviledges to access this key for some reasons
			}
			return result;
		}

		/// <summary>
		/// On Vista only, returns the "Store Root" value under HKCU\Software\Microsoft\Windows
		/// Mail, or "" if the key, the value or access is missing.
		/// </summary>
		public static string GetMSWindowsMailFolder()
		{
			string result = "";
			try
			{
				if (Win32.GetOSVersion() == OSVersion.WinVista)
				{
					RegistryKey subKeyPath = Registry.CurrentUser.
						OpenSubKey(@"Software\Microsoft\Windows Mail");
					if (subKeyPath != null)
					{
						Object valueObj = subKeyPath.
							GetValue("Store Root");
						if (valueObj != null)
						{
							String storeRootName = valueObj.ToString();
							if (storeRootName != null && storeRootName.Length > 0)
							{
								result = storeRootName;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// You have no sufficient priviledges to access this key for some reasons
			}
			return result;
		}

		/// <summary>
		/// True only when HKLM has a clients entry for Outlook Express and the current user's
		/// Internet Account Manager key holds a non-empty "Account Name". Any exception gives
		/// false.
		/// </summary>
		public static Boolean MSOutlookExpressExist()
		{
			Boolean result = false;
		        string outlookExpress = "";
			try
			{                            
				RegistryKey identitiesKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Account Manager");
                
				outlookExpress = @"software\Clients\Mail\Outlook Express";
				RegistryKey outlookExpressKey = Registry.LocalMachine.OpenSubKey(outlookExpress);
				// Both keys are needed: one shows the client is installed, the other that the user
				// has an account.
				if ((outlookExpressKey != null) && (identitiesKey != null))
				{
					Object valueObj2 = identitiesKey.GetValue("Account Name");
					if (valueObj2 != null)
					{
						string acountName = valueObj2.ToString();
						if (acountName != null && acountName.Length > 0)
						{
							result = true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// The Vista counterpart of MSOutlookExpressExist: it needs the Windows Mail client key in
		/// HKLM and a non-empty "Default Mail Account" under HKCU\Software\Microsoft\IAM. It is
		/// false on every other OS and on any exception.
		/// </summary>
		public static Boolean MSWindowsMailExist()
		{
			Boolean result = false;
		        string outlookExpress = "";
			try
			{
				if (Win32.GetOSVersion() == OSVersion.WinVista)
				{
					RegistryKey identitiesKey = Registry.
						CurrentUser.OpenSubKey(@"Software\Microsoft\IAM");

					outlookExpress = @"software\Clients\Mail\Windows Mail";
					RegistryKey outlookExpressKey = Registry.LocalMachine.OpenSubKey(outlookExpress);
					if ((outlookExpressKey != null) && (identitiesKey != null))
					{
						Object valueObj2 = identitiesKey.
							GetValue("Default Mail Account");
						if (valueObj2 != null)
						{
							string acountName = valueObj2.ToString();
							if (acountName != null && acountName.Length > 0)
							{
								result = true;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Reads the default value of the mailto open command in HKCR and searches it for the
		/// Windows Mail executable on Vista, or for msimn.exe elsewhere. A missing key or value
		/// throws and gives false.
		/// </summary>
		public static Boolean MSOutlookExpressIsDefault()
		{
			Boolean result = false;
			try
			{
				RegistryKey mailKey = Registry.ClassesRoot
					.OpenSubKey(Win32.RegistryConstants.strMailTo);
				// Check if OutlookExpress is default mail application
				if (Win32.GetOSVersion() == OSVersion.WinVista)
				{
					// The search is case-sensitive and needs a match at index 2 or later. For
					// example, "\"C:\Program Files\Outlook Express\msimn.exe\" /mailurl:%1"
					// matches because the name is well past the start.
					if (mailKey.GetValue("").ToString().
						IndexOf("WinMail.exe") > 1) 
						result = true;
				}
				else
				{
					if (mailKey.GetValue("").ToString().
						IndexOf("msimn.exe") > 1) 
						result = true;
				}
			}
			catch (Exception)
			{
			}
			return result;
		}
		#endregion

		public static string GetDesktop()
		{
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
		}
		
		public static string GetCookies()
		{
            return Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
		}
		
		public static string GetMyDocuments()
		{
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}
		
		/// <summary>
		/// Returns the same folder as GetFavorites.
		/// </summary>
		public static string GetMyFavorites()
		{
            return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
		}

		#region Startup and registry methods
        /// <summary>
        /// The entry name is the file name without extension, e.g. "C:\App\Agent.exe" becomes
        /// "Agent". NT 6.0 and later register a logon task instead of a registry value, and runOnce
        /// is ignored there.
        /// </summary>
        public static void AddApplicationToStartUp(string applicationPath, Boolean runOnce)
        {
            String applicationName = Path.GetFileNameWithoutExtension(applicationPath);
            OperatingSystem os = Environment.OSVersion;
            if ((os.Platform == PlatformID.Win32NT) && (os.Version.Major >= 6))
            {
                CreateSystemScheduleTask(applicationName, applicationPath);
            }
            else
            {
                AddApplicationToStartUp(applicationName, applicationPath, runOnce);
            }
        }
        
        /// <summary>
        /// Writes only to HKLM, and only when the current user is an administrator; for other users
        /// the call does nothing. RunOnce entries are removed by Windows after they run once.
        /// </summary>
        public static void AddApplicationToStartUp(string applicationName, string startString,
			Boolean runOnce)
		{
			// Write in local machine registry, administrators only
			if (IsInRole(WindowsBuiltInRole.Administrator))
			{
				String regPath = runOnce ? RegistryConstants.runOncePath :
					RegistryConstants.runPath;
				using (RegistryKey regKey = Registry.LocalMachine.
					CreateSubKey(regPath))
				{
					regKey.SetValue(applicationName, startString);
				}
			}
		}

        /// <summary>
        /// Mirrors AddApplicationToStartUp: NT 6.0 and later delete the scheduled task named after
        /// the file, and older systems remove the registry value.
        /// </summary>
        public static void RemoveApplicationPathFromStartUp(String applicationPath, Boolean runOnce)
        {
            String applicationName = Path.GetFileNameWithoutExtension(applicationPath);
            OperatingSystem os = Environment.OSVersion;
            if ((os.Platform == PlatformID.Win32NT) && (os.Version.Major >= 6))
            {
                DeleteSystemScheduleTask(applicationName);
            }
            else
            {
                RemoveApplicationFromStartUp(applicationName, runOnce);
            }
        }

		/// <summary>
		/// Always tries the current user's key and also tries HKLM for administrators. Missing keys
		/// or values are skipped, so removing an entry that is absent is harmless.
		/// </summary>
		public static void RemoveApplicationFromStartUp(string applicationName, 
			Boolean runOnce)
		{
			// Remove from current user registry, and from local machine for administrators
			String regPath = runOnce ? RegistryConstants.runOncePath :
				RegistryConstants.runPath;
			using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regPath, true))
			{
				if (regKey != null)
					if (regKey.GetValue(applicationName) != null)
						regKey.DeleteValue(applicationName, false);
			}
			
			if (IsInRole(WindowsBuiltInRole.Administrator))
			{
				using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(regPath, true))
				{
					if (regKey != null)
						if (regKey.GetValue(applicationName) != null)
							regKey.DeleteValue(applicationName, false);
				}
			}
		}
		       
        /// <summary>
        /// Checks the current Windows identity against a built-in role; no identity means false.
        /// </summary>
        private static bool IsInRole(WindowsBuiltInRole role)
        {
            Boolean bResult = false;
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            if (wi != null)
            {
                WindowsPrincipal wp = new WindowsPrincipal(wi);
                bResult = wp.IsInRole(role);
            }
            return bResult;
        }

        #region Windows Schedule Tasks for Windows Vista, 7
        private const String TaskSchedulerName = "SCHTASKS";
        /// <summary>
        /// Creates a task that runs at user logon with the highest run level. The path sits in
        /// single quotes inside the double-quoted /TR value, so a path with spaces stays one
        /// command.
        /// </summary>
        private const String ScheduleTaskCreateCmd = "/Create /TN \"{0}\" /TR \"'{1}'\" /SC ONLOGON /RL HIGHEST";
        /// <summary>
        /// /F deletes the task without asking for confirmation.
        /// </summary>
        private const String ScheduleTaskDeleteCmd = "/Delete /TN \"{0}\" /F";
        /// <summary>
        /// Creates a schedule system task using the scuedule task name and task run
        /// </summary>
        /// <param name="scheduleTaskName">The name of the task as appears in Schedule tasks</param>
        /// <param name="taskRun">The application</param>
        private static void CreateSystemScheduleTask(String scheduleTaskName, String taskRun)
        {
            // Example: name "Agent" and path "C:\App\Agent.exe" give /Create /TN "Agent" /TR
            // "'C:\App\Agent.exe'" /SC ONLOGON /RL HIGHEST.
            String args = String.Format(ScheduleTaskCreateCmd, scheduleTaskName, taskRun);
            new CustomProcess(TaskSchedulerName, args, false).Execute();
        }
        /// <summary>
        /// DEletes the schedule task using the schedule task name as parameter
        /// </summary>
        /// <param name="scheduleTaskName">The name of the task as appears in schedule tasks</param>
        private static void DeleteSystemScheduleTask(String scheduleTaskName)
        {
            String args = String.Format(ScheduleTaskDeleteCmd, scheduleTaskName);
            new CustomProcess(TaskSchedulerName, args, false).Execute();
        }
        #endregion
       
		#region Registry strings
		/// <summary>
		/// Registry path constants
		/// </summary>
		public class RegistryConstants
		{
			/// <summary>
			/// Registry path, when this app starts with windows
			/// </summary>
			public const String runPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

			/// <summary>
			/// Registry path, when this app starts with windows only the first time
			/// </summary>
			public const String runOncePath = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";

			// Used registry database paths
			public const String strInternetAcountManager = @"Software\Microsoft\";
			/// <summary>
			/// Relative to HKCU; GetMSOutlookExpressFolder enumerates one subkey per identity below
			/// it.
			/// </summary>
			public const String strIdentities = @"Identities";
			/// <summary>
			/// Relative to HKCR; its default value is the command line that opens mailto links.
			/// </summary>
			public const String strMailTo = @"mailto\shell\open\command";
			public const String strOutlookRoot = @"Software\Microsoft\";
			/// <summary>
			/// Relative to HKLM and ends with a separator; MSOutlookExist opens it as is.
			/// </summary>
			public const String strOutlookMailClients = @"software\Clients\Mail\";
		}
		#endregion

		#endregion

		#region Helper function

		/// <summary>
		/// Creates a temp directory
		/// </summary>
		/// <returns>the created tem path</returns>
		public static string CreateTempDirectory()
		{
			// Each call gets a new Guid folder name under the temp path.
			string result = Win32.MapPath(Path.GetTempPath(), Guid.NewGuid().ToString());
			// The result of ForceDirectories is not checked, so the path is returned even if it
			// could not be created.
			Win32.ForceDirectories(result);

			return result;
		}

		/// <summary>
		/// Returns the combined absolute path from the server root and file paht
		/// </summary>
		/// <param name="root">the server root</param>
		/// <param name="path">the file path</param>
		/// <returns>the combined path between root and the file path</returns>
		public static string MapPath(string root, string path)
		{
            // Path.Combine returns path alone when path is rooted, e.g. MapPath("C:\a", "D:\b")
            // gives "D:\b".
            return Path.Combine(root, path);
		}

		/// <summary>
		/// Combines left to right from an empty start, e.g. {"C:\", "a", "b"} gives "C:\a\b". An
		/// empty array gives "", and any rooted part discards everything before it.
		/// </summary>
		public static string MapPath(string[] parts)
		{
			String result = "";
			foreach (String part in parts)
				result = Path.Combine(result, part);
			return result;
		}

		/// <summary>
		/// This function retrieves the count of the backed up files from a directory
		/// </summary>
		/// <param name="directory">directory to count files from</param>
		/// <returns>the number of files from the directory and from sub directories</returns>
		public static int GetFilesCount(string directory)
		{
			return GetFilesCount(directory, true);
		}

        /// <summary>
        /// Gets the count of files in the specified directionary with recurisve on or off
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
		public static int GetFilesCount(string directory, Boolean recursive)
		{
            // Trace.Assert only reports a missing directory; execution continues, and the missing
            // directory is then caught by the try below and counted as 0.
            DirectoryInfo dirInfo = new DirectoryInfo(DirectoryHelper.Normalize(directory));
            Trace.Assert(dirInfo.Exists, MessageFormat.DoFormat("Directory '{0}' not exists", directory));
            // Reparse point directiry check

            int iResult = 0;
            // Reparse points such as junctions count as 0 and are not entered, which also keeps
            // the walk out of junction loops.
            if ((dirInfo.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                return iResult;

            try
            {
                // files in current directory
                iResult = dirInfo.GetFiles().Length;

                // recursively determine files count
                if (recursive)
                {
                    // Subdirectories use the one-argument overload, which is recursive. Any
                    // exception, such as a denied subfolder, stops the count and keeps the total
                    // reached so far.
                    foreach (DirectoryInfo subdir in dirInfo.GetDirectories())
                        iResult += Win32.GetFilesCount(subdir.FullName);
                }
            }
            catch { }
			return iResult;
		}

        /// <summary>
        /// Checks if the specified paths are the same
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static Boolean IsSamePath(string path1, string path2)
        {
            // nothing empty
            bool bResult = true;

            // If either path is null or empty they match only when both are the same, e.g. null
            // and null; null and "" do not match.
            if (String.IsNullOrEmpty(path1) || String.IsNullOrEmpty(path2))
            {
                bResult = (path1 == path2);
            }
            else
            {
                // do not respect case
                string sPath1 = path1.ToLower();
                string sPath2 = path2.ToLower();

                bool bEndSep1 = (sPath1[sPath1.Length - 1] == Path.DirectorySeparatorChar);
                bool bEndSep2 = (sPath2[sPath2.Length - 1] == Path.DirectorySeparatorChar);
                // A single trailing separator is dropped only when exactly one path has one. For
                // example, "C:\" and "c:" both become "c:" and match, while "c:\a\\" and "c:\a"
                // stay different.
                if (bEndSep1 ^ bEndSep2)
                {
                    // remove end separator from root
                    sPath1 = bEndSep1 ? sPath1.Substring(0, sPath1.Length - 1) : sPath1;
                    sPath2 = bEndSep2 ? sPath2.Substring(0, sPath2.Length - 1) : sPath2;
                }
                bResult = (sPath1 == sPath2);
            }
            return bResult;
        }
      
        /// <summary>
        /// Checks if the supplied path is a logical drive path
        /// </summary>
        /// <param name="path">the path to check</param>
        /// <returns>true if it is a logical drive</returns>
        public static bool IsLogicalDrive(String path)
        {
            // Non-existent paths are rejected before the drive list is read.
            if (!DirectoryHelper.Exists(path))
                return false; // not even path, so impossible

            // enumerates logical drives
            foreach(String ldrives in Directory.GetLogicalDrives())
            {
                // Drive entries look like "C:\", so IsSamePath lets "c:" or "C:\" match but never
                // "C:\Windows".
                if (Win32.IsSamePath(ldrives, path))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if the supplid path is a sub path of a specified path
        /// </summary>
        /// <param name="path">the ppath to check</param>
        /// <param name="root">the root to check against</param>
        /// <returns>true if it is a subpath</returns>
        public static bool IsSubPath(string path, string root)
        {
            // Walks from path up through its parents with Path.GetDirectoryName until a parent
            // equals root or the walk passes the top. Example: path "C:\a\b", root "c:\a":
            // "C:\a\b" fails, "C:\a" matches, and the result is true. A path equal to root also
            // counts as a sub path.
            if (String.IsNullOrEmpty(root) || String.IsNullOrEmpty(path))
                return false; // nothign to compare

            bool bResult = false;
            // since path is going real deep we expect to find root as soon as possible
            // so we start from the smalest chunk and go try to match root

            for (String sPath = path; !String.IsNullOrEmpty(sPath); sPath = Path.GetDirectoryName(sPath))
            {
                // comparing
                bResult = Win32.IsSamePath(sPath,root);
                if (bResult) break;
            }

            return bResult;
        }

        /// <summary>
        /// A network (UNC) path is any string starting with two directory separators, e.g.
        /// "\\server\share".
        /// </summary>
        public static Boolean IsNetworkPath(String path)
        {
            // nothign..network path should be at least 2 chars
            if (String.IsNullOrEmpty(path) ||
                (path.Length < 2))
            {
                return false;
            }

            return path.StartsWith(Path.DirectorySeparatorChar + "" + Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Empty input counts as relative and UNC paths as absolute. Any other path is absolute
        /// only when its root ends with drive colon plus separator: "C:\x" is absolute, while "C:x"
        /// and "\x" are relative.
        /// </summary>
        public static Boolean IsPathRelative(String path)
        {
            // nothign..relative path should be at least 1 chars
            if (String.IsNullOrEmpty(path))
            {
                return true;
            }

            // eliminating network paths
            if (IsNetworkPath(path))
                return false;

            return (!Path.GetPathRoot(path).EndsWith(Path.VolumeSeparatorChar + "" + Path.DirectorySeparatorChar));

        }
        
		/// <summary>
		/// Creates the specified directory including all missing parent directories.
		/// The directory is only created when the root of the path is an existing
		/// logical drive.
		/// </summary>
		/// <param name="path"></param>
		/// <returns>true if the directory exists afterwards</returns>
		public static bool ForceDirectories(string path)
		{
            // An existing directory returns true at once. Otherwise creation is tried only when
            // the path's root is an existing logical drive, so UNC paths and missing drives return
            // false.
            if (DirectoryHelper.Exists(path)) return true;

            // we try to create sub-levels recursively
            String pathRoot = Directory.GetDirectoryRoot(path);
            if (!Win32.IsLogicalDrive(pathRoot)) // means we have no drive to base this anyway
            {
                return false;
            }

            try
            {
                Directory.CreateDirectory(path);
            }
            catch { return false; }
            // Success is decided by checking existence again, not by the absence of an exception.
            return DirectoryHelper.Exists(path);
		}

		/// <summary>
		/// Turns arbitrary text into a name that can be used in the file system by replacing
		/// brackets and reserved characters with bracketed tokens. Brackets are escaped first, so
		/// the brackets in the later tokens are never escaped again. Example: "a[b]:c" becomes
		/// "a[LB]b[RB]:c" and then "a[LB]b[RB][CO]c".
		/// </summary>
		public static string EncodeStringToFS(string input)
		{
			string result = "";
			// Splitting on '[' and then ']' rebuilds the string with every bracket replaced in one
			// pass; an empty input produces "".
			string[] split1 = input.Split('[');
			for (int i = 0; i < split1.Length; i ++) 
			{
				if (i > 0)
				{
					result += "[LB]";
				}
				string[] split2 = split1[i].Split(']');
				result += split2[0];
				for (int j = 1; j < split2.Length; j ++) 
				{
					result = result + "[RB]" + split2[j];
				}
			}
			// The remaining characters can be replaced in any order, because none of the tokens
			// contains another character from this list.
			result = result.Replace("\n", "[NL]");
			result = result.Replace("\r", "[CR]");
			result = result.Replace("\v", "[VT]");
			result = result.Replace("\\", "[BS]");
			result = result.Replace("/", "[FS]");
			result = result.Replace(":", "[CO]");
			result = result.Replace("*", "[MS]");
			result = result.Replace("?", "[QM]");
			result = result.Replace("\"", "[DQ]");
			result = result.Replace("<", "[ST]");
			result = result.Replace(">", "[GT]");
			result = result.Replace("|", "[PP]");
			return result;
		}
		
		/// <summary>
		/// Reverses EncodeStringToFS. The bracket tokens are decoded last, so text that contained a
		/// token literally comes back unchanged: "[NL]" was encoded as "[LB]NL[RB]", survives the
		/// earlier replacements, and only then becomes "[NL]" again.
		/// </summary>
		public static string DecodeStringFromFS(string input)
		{
			string result = input.Replace("[NL]", "\n");
			result = result.Replace("[CR]", "\r");
			result = result.Replace("[VT]", "\v");
			result = result.Replace("[BS]", "\\");
			result = result.Replace("[FS]", "/");
			result = result.Replace("[CO]", ":");
			result = result.Replace("[MS]", "*");
			result = result.Replace("[QM]", "?");
			result = result.Replace("[DQ]", "\"");
			result = result.Replace("[ST]", "<");
			result = result.Replace("[GT]", ">");
			result = result.Replace("[PP]", "|");
			// Decoding [RB] before [LB] keeps an escaped literal such as "[LB]RB[RB]" decoding to
			// "[RB]".
			result = result.Replace("[RB]", "]");
			result = result.Replace("[LB]", "[");
			return result;
		}
		
		/// <summary>
		/// Loads a text form a file
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static string LoadStringFromFile(string filePath) 
		{
			// A missing file gives an empty string rather than an exception.
			if (!File.Exists(filePath)) return string.Empty;

			using (FileStream fileStream = new FileStream(filePath, FileMode.Open, 
                   FileAccess.Read))
			{
				fileStream.Position = 0;
				using (StreamReader text = new StreamReader(fileStream))
				{
					return text.ReadToEnd();
				}
			}
		}
		
		/// <summary>
		/// Saves a text to a specified file path
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="content"></param>
		public static void SaveStringToFile(string filePath, string content) 
		{
			// Nothing is written if the parent directory cannot be made to exist; the method
			// returns without telling the caller.
			if (!Win32.ForceDirectories(Path.GetDirectoryName(filePath))) return;

			// CreateNew throws IOException when the file already exists, so this never overwrites
			// an existing file.
			using (FileStream fileStream = new FileStream(
					   filePath, FileMode.CreateNew, FileAccess.Write))
			{
				fileStream.Position = 0;
				using (StreamWriter text = new StreamWriter(fileStream))
				{
					text.Write(content);
				}
			}
		}

		/// <summary>
		/// Returns true when the program runs on a 64-bit operating system
		/// </summary>
		public static Boolean IsWin64
		{
			get
			{
				Boolean bResult = false;
				// A 64-bit process always runs on 64-bit Windows. A 32-bit process asks
				// IsWow64Process, which is true only under WOW64 on 64-bit Windows.
				if (IntPtr.Size == 8)
				{
					// x64 platform
					bResult = true;
				}
				else if (IntPtr.Size == 4)
				{
					//32-bit platform
					try
					{
						Process hndCurr = Process.GetCurrentProcess();
						// Any exception, for example a missing IsWow64Process export on older
						// systems, is treated as a 32-bit OS.
						Win32.IsWow64Process(hndCurr.Handle, out bResult);
					}
					catch
					{
						bResult = false;
					}
				}
				return bResult;
			}
		}
		#endregion
	}
}
