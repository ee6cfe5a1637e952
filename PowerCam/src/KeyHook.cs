/*
 * Installs a keyboard hook on the thread that owns a given window and turns key releases there
 * into a managed KeyUp event. Call hook before unhook: hook stores the native handle in hhook, and
 * both hookProc and unhook use that handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PowerCam
{
    public class KeyHook
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WH_KEYBOARD = 2;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        /// <summary>
        /// Keeps the delegate passed to native code alive, so the garbage collector cannot collect
        /// it while the hook is installed.
        /// </summary>
        private KeyHookProc m_HookProc;
        private IntPtr hhook;

        public KeyHook()
        {
            hhook = IntPtr.Zero;
        }

        public void hook(IntPtr hWnd)
        {
            IntPtr hInst = LoadLibrary("User32");

            m_HookProc = new KeyHookProc(this.hookProc);
            // WH_KEYBOARD with a thread id hooks only the window's own thread.
            hhook = SetWindowsHookEx(
                WH_KEYBOARD,
                m_HookProc,
                hInst,
                GetWindowThreadProcessId(hWnd, IntPtr.Zero)
            );
        }

        public void unhook()
        {
            UnhookWindowsHookEx(hhook);
            m_HookProc = null;
        }

        // Implements the managed HookProc delegate signature
        public int hookProc(int code, int wParam, int lParam)
        {
            if (code == 0) // HC_ACTION
            {
                // Bit 31 of lParam is set when the key is being released, which makes the signed
                // value negative. For example, 0xC0000001 counts as a key-up and 0x00000001 as a
                // key-down.
                if (lParam < 0 /* key-up */)
                {
                    // wParam holds the virtual-key code.
                    KeyEventArgs kea = new KeyEventArgs((Keys)wParam);
                    if (KeyUp != null)
                    {
                        KeyUp(this, kea);
                    }
                    // Returning nonzero swallows the key, so the window and later hooks never see
                    // it.
                    if (kea.Handled) return 1;
                }
            }
            // Key-downs, unhandled key-ups and non-HC_ACTION codes all pass down the hook chain.
            return CallNextHookEx(hhook, code, wParam, lParam);
        }

        public event KeyEventHandler KeyUp;

        [DllImportAttribute("User32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, KeyHookProc callback, IntPtr hInstance, uint threadId);

        [DllImport("User32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hInstance);

        [DllImport("User32.dll")]
        private static extern int CallNextHookEx(IntPtr idHook, int nCode, Int32 wParam, Int32 lParam);

        public delegate int KeyHookProc(int code, int wParam, int lParam);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);
    }
}
