using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PowerCam.Tests
{
    /// <summary>
    /// Keeps the values of the program's registry sections (HKCU\SOFTWARE\SymeRex\DalvoTro_MP4\...)
    /// and puts them back on Dispose, so tests leave the user's settings as they found them.
    /// </summary>
    sealed class RegSnapshot : IDisposable
    {
        const string ROOT = "SOFTWARE\\SymeRex\\DalvoTro_MP4\\";
        readonly Dictionary<string, Dictionary<string, object>> m_dicSaved = new Dictionary<string, Dictionary<string, object>>();

        public RegSnapshot(params string[] sections)
        {
            foreach (string s in sections)
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(ROOT + s))
                    m_dicSaved[s] = rk == null ? null : rk.GetValueNames().ToDictionary(n => n, n => rk.GetValue(n));
            }
        }

        public void Dispose()
        {
            foreach (var kv in m_dicSaved)
            {
                Registry.CurrentUser.DeleteSubKeyTree(ROOT + kv.Key, false);
                if (kv.Value == null)
                    continue;
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(ROOT + kv.Key))
                    foreach (var v in kv.Value)
                        rk.SetValue(v.Key, v.Value);
            }
        }
    }

    /// <summary>
    /// Keeps the machine-wide trial file (RegData_v10.ini under CommonApplicationData) and puts it back on Dispose.
    /// </summary>
    sealed class TrialFile : IDisposable
    {
        public static readonly string Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SymeRex", "PowerCam", "RegData_v10.ini");
        readonly byte[] m_abOld = System.IO.File.Exists(Path) ? System.IO.File.ReadAllBytes(Path) : null;

        public void Dispose()
        {
            if (m_abOld != null)
                System.IO.File.WriteAllBytes(Path, m_abOld);
            else
                Global.FsDeleteFile(Path);
        }
    }

    /// <summary>
    /// Closes every message box the code under test shows on this thread, as a user clicking it
    /// away would, and keeps its text: an unexpected one then fails the test instead of hanging it.
    /// While bAnswerYes is set, each box is answered Yes instead.
    /// </summary>
    sealed class MsgBoxCatcher : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        public bool bAnswerYes;
        readonly Timer m_tmr = new Timer { Interval = 100 };

        public MsgBoxCatcher()
        {
            m_tmr.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    if (bAnswerYes)
                        box.DialogResult = DialogResult.Yes;
                    else
                        box.Close();
                }
            };
            m_tmr.Start();
        }

        public void Dispose()
        {
            m_tmr.Dispose();
        }
    }

    /// <summary>
    /// Closes, as a user clicking its close box would, each message box that a program started by the code under
    /// test shows over its window titled strOwner (an X window transient for that one), and counts them.
    /// </summary>
    sealed class XBoxCloser : IDisposable
    {
        public int Count { get { return m_setClosed.Count; } }
        readonly HashSet<IntPtr> m_setClosed = new HashSet<IntPtr>();
        readonly Timer m_tmr = new Timer { Interval = 200 };
        readonly IntPtr m_display = XOpenDisplay(IntPtr.Zero);

        public XBoxCloser(string strOwner)
        {
            m_tmr.Tick += (s, e) =>
            {
                IntPtr root, parent, children, owner, name;
                int nChildren;
                XQueryTree(m_display, XDefaultRootWindow(m_display), out root, out parent, out children, out nChildren);
                for (int i = 0; i < nChildren; i++)
                {
                    IntPtr w = Marshal.ReadIntPtr(children, i * IntPtr.Size);
                    if (m_setClosed.Contains(w) || XGetTransientForHint(m_display, w, out owner) == 0 || XFetchName(m_display, owner, out name) == 0)
                        continue;
                    string strName = Marshal.PtrToStringAnsi(name);
                    XFree(name);
                    if (strName != strOwner)
                        continue;
                    // A ClientMessage (33) WM_PROTOCOLS event, format 32, carrying WM_DELETE_WINDOW.
                    IntPtr[] ev = new IntPtr[24];
                    ev[0] = (IntPtr)33;
                    ev[4] = w;
                    ev[5] = XInternAtom(m_display, "WM_PROTOCOLS", false);
                    ev[6] = (IntPtr)32;
                    ev[7] = XInternAtom(m_display, "WM_DELETE_WINDOW", false);
                    XSendEvent(m_display, w, false, IntPtr.Zero, ev);
                    m_setClosed.Add(w);
                }
                if (children != IntPtr.Zero)
                    XFree(children);
                XFlush(m_display);
            };
            m_tmr.Start();
        }

        public void Dispose()
        {
            m_tmr.Dispose();
            XCloseDisplay(m_display);
        }

        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr display);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11")] static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int nChildren);
        [DllImport("libX11")] static extern int XGetTransientForHint(IntPtr display, IntPtr w, out IntPtr owner);
        [DllImport("libX11")] static extern int XFetchName(IntPtr display, IntPtr w, out IntPtr name);
        [DllImport("libX11")] static extern IntPtr XInternAtom(IntPtr display, string strName, bool bOnlyIfExists);
        [DllImport("libX11")] static extern int XSendEvent(IntPtr display, IntPtr w, bool bPropagate, IntPtr mask, IntPtr[] ev);
        [DllImport("libX11")] static extern int XFree(IntPtr data);
        [DllImport("libX11")] static extern int XFlush(IntPtr display);
    }
}
