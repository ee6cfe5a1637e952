/*
 * Declares Win32 functions from user32, kernel32, gdi32 and shell32, with the constants and
 * sequential structs they take, so managed callers can reach window styles, process launching,
 * display modes, window regions and known folders. The pieces follow fixed Win32 sequences. To
 * make a window layered, read its extended style with GetWindowLong, OR in WS_EX_LAYERED and write
 * it back before SetLayeredWindowAttributes has any effect. To run a process, call CreateProcess,
 * poll GetExitCodeProcess against STILL_ACTIVE, then CloseHandle both returned handles. For a
 * shaped window, build a region with CreateRectRgn and CombineRgn before SetWindowRgn. Struct
 * field order is the native layout and must stay as it is.
 */
using System;
using System.Runtime.InteropServices;

namespace PowerCam
{
    /// <summary>
    /// The Win32 calls, constants and types the library and its callers use, declared as on
    /// Windows. Some items are spelt two ways (GWL_EXSTYLE and GWL.EXSTYLE, LWA_ALPHA and
    /// LWA.LWA_ALPHA, WS_EX_LAYERED and WindowStylesEx.WS_EX_LAYERED) because different files use
    /// different spellings.
    /// </summary>
    public static class WinApi
    {
        /// <summary>
        /// Index for GetWindowLong and SetWindowLong. Read the current extended style and OR in a
        /// flag rather than writing the flag alone, which would clear the window's other extended
        /// styles.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_LAYERED = 0x00080000;
        /// <summary>
        /// Makes SetLayeredWindowAttributes apply bAlpha (0 is fully transparent, 255 opaque) and
        /// ignore crKey.
        /// </summary>
        public const uint LWA_ALPHA = 0x2;

        /// <summary>
        /// With both flags set, SetWindowPos ignores X, Y, cx and cy, so passing HWND_TOPMOST
        /// changes only the z-order.
        /// </summary>
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        /// <summary>
        /// Must be set in STARTUPINFO.dwFlags, or CreateProcess ignores wShowWindow.
        /// </summary>
        public const int STARTF_USESHOWWINDOW = 0x1;
        public const short SW_SHOW = 5;
        public const uint NORMAL_PRIORITY_CLASS = 0x20;
        /// <summary>
        /// A process that itself exits with code 259 cannot be told apart from one still running.
        /// </summary>
        public const uint STILL_ACTIVE = 259;

        /// <summary>
        /// Goes with the SendMessage overload taking ref COPYDATASTRUCT. It must be sent, not
        /// posted, because the data is only valid during the call.
        /// </summary>
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// As iModeNum, makes EnumDisplaySettings return the mode stored in the registry instead of
        /// an entry from the numbered mode list.
        /// </summary>
        public const int ENUM_REGISTRY_SETTINGS = -2;

        // FOLDERID_SkyDrive: the user's online-drive synced folder.
        public static readonly Guid SkyDrive = new Guid("A52BBA46-E9E1-435F-B3D9-28DAA648C0F6");

        public enum GWL
        {
            EXSTYLE = -20
        }

        public enum LWA : int
        {
            LWA_ALPHA = 0x2
        }

        public enum WindowStylesEx : int
        {
            WS_EX_LAYERED = 0x00080000
        }

        /// <summary>
        /// Returning false stops EnumWindows early; lParam is passed through unchanged from the
        /// EnumWindows call.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

        #region user32.dll
        [DllImport("user32.dll")]
        public static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        /// <summary>
        /// Set DEVMODE.dmSize to Marshal.SizeOf(typeof(DEVMODE)) before the call; a null device
        /// name means the current display device.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Returns the previous value, or 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Returns the thread ID and writes the owning process ID to lpdwProcessId. Combined with
        /// EnumWindows, this finds the windows of a given process.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll")]
        public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// After a successful call the system owns hRgn, so the caller must not DeleteObject it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);
        #endregion

        #region kernel32.dll
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a false return happened. On
        /// success, both handles in PROCESS_INFORMATION are open and must be closed.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CreateProcess(string lpApplicationName, string lpCommandLine,
            IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles,
            uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetExitCodeProcess(IntPtr hProcess, out uint lpExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// With ES_CONTINUOUS the requested state lasts until the next call; passing ES_CONTINUOUS
        /// alone clears earlier requests.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);
        #endregion

        #region gdi32.dll
        /// <summary>
        /// The right and bottom edges are excluded. Every region made here must be freed with
        /// DeleteObject unless it is handed to SetWindowRgn.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        /// <summary>
        /// hrgnDest must already be an existing region; a return of 0 means an error.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int CombineRgn(IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int fnCombineMode);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        #endregion

        #region shell32.dll
        /// <summary>
        /// Returns an HRESULT, 0 on success. pszPath is shell-allocated: read it with
        /// Marshal.PtrToStringUni and free it with Marshal.FreeCoTaskMem.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr pszPath);
        #endregion
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PROCESS_INFORMATION
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    /// <summary>
    /// Before CreateProcess, set cb to Marshal.SizeOf(typeof(STARTUPINFO)); the Unicode CharSet
    /// matches the string fields to the wide CreateProcess.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct STARTUPINFO
    {
        public enum dwFlag : int
        {
            STARTF_USESHOWWINDOW = 0x1
        }

        public enum wShow : short
        {
            SW_HIDE = 0
        }

        public int cb;
        public string lpReserved;
        public string lpDesktop;
        public string lpTitle;
        public int dwX;
        public int dwY;
        public int dwXSize;
        public int dwYSize;
        public int dwXCountChars;
        public int dwYCountChars;
        public int dwFillAttribute;
        public int dwFlags;
        public short wShowWindow;
        public short cbReserved2;
        public IntPtr lpReserved2;
        public IntPtr hStdInput;
        public IntPtr hStdOutput;
        public IntPtr hStdError;
    }

    /// <summary>
    /// Exit code GetExitCodeProcess reports while the process still runs (= WinApi.STILL_ACTIVE).
    /// </summary>
    public enum StillActive : uint
    {
        STILL_ACTIVE = 259
    }

    /// <summary>
    /// cbData is the byte count of the block at lpData. That block must be unmanaged memory that
    /// stays alive until SendMessage returns.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    /// <summary>
    /// The two 32-character ByValTStr fields match the native fixed arrays, and the printer/display
    /// union is laid out with its display members. dmPelsWidth and dmPelsHeight give the mode's
    /// size in pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    [Flags]
    public enum EXECUTION_STATE : uint
    {
        ES_CONTINUOUS = 0x80000000
    }
}
