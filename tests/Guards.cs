using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
    /// </summary>
    sealed class MsgBoxCatcher : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        readonly Timer m_tmr = new Timer { Interval = 100 };

        public MsgBoxCatcher()
        {
            m_tmr.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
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
}
