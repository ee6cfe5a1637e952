using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Security.Principal;

namespace PowerCam
{
    public static class CExec
    {
        private static bool m_bCancelExec = false;
        /// <summary>
        /// Blocks the caller until the process exits, polling every 100 ms. Returns false if
        /// the process could not be started or CancelExec was called meanwhile.
        /// </summary>
        public static bool Exec(string cmd)
        {
            PROCESS_INFORMATION pInfo = new PROCESS_INFORMATION();
            STARTUPINFO sInfo = new STARTUPINFO();

            // Cleared so that a cancel left over from an earlier run does not stop this one.
            m_bCancelExec = false;
            // wShowWindow is used only when this flag is set.
            sInfo.dwFlags = (Int32)STARTUPINFO.dwFlag.STARTF_USESHOWWINDOW;
            sInfo.wShowWindow = (Int16)STARTUPINFO.wShow.SW_HIDE;
            // cb must hold the structure's size.
            sInfo.cb = Marshal.SizeOf(sInfo);

            if (!WinApi.CreateProcess(null,
                                  cmd,
                                  IntPtr.Zero, //NULL,
                                  IntPtr.Zero, //NULL,
                                  true,
                                  WinApi.NORMAL_PRIORITY_CLASS,
                                  IntPtr.Zero, //NULL,
                                  null, //NULL,
                                  ref sInfo,
                                  out pInfo
                                 ))
                return false;
            // Seeded with STILL_ACTIVE so the loop runs at least once.
            uint exitCode = (uint)StillActive.STILL_ACTIVE;

            while (exitCode == (uint)StillActive.STILL_ACTIVE)
            {
                // CancelExec happened, Break the schedule
                if (m_bCancelExec)
                {
                    WinApi.TerminateProcess(pInfo.hProcess, 0);
                }
                
                Thread.Sleep(100);
                WinApi.GetExitCodeProcess(pInfo.hProcess, out exitCode);

                // Pumping messages lets a Cancel click on this thread reach CancelExec; otherwise
                // the flag would never be set.
                Application.DoEvents();
            }

            // Both handles returned by CreateProcess are closed here.
            WinApi.CloseHandle(pInfo.hThread);
            WinApi.CloseHandle(pInfo.hProcess);

            // Reports whether a cancel was requested, not the child's exit code.
            return !m_bCancelExec;
        }

        /// <summary>
        /// Only sets the flag. Exec terminates the process on its next poll.
        /// </summary>
        public static void CancelExec()
        {
            // Kill running process
            m_bCancelExec = true;
        }
    }

    // How to get the "MainWindowHandle" of external application from a "Process" class
    public class WindowWrapper : IWin32Window
    {
        public IntPtr Handle { get; private set; }
        /// <summary>
        /// Wraps a raw window handle so it can be passed where an IWin32Window is needed.
        /// </summary>
        public WindowWrapper(IntPtr hwnd) { Handle = hwnd; }
    }
}
