/*
 * Reads and writes string settings in the current user's registry. GetSetting and SaveSetting use
 * a fixed subkey with one subkey per section, and the U variants pass values through
 * Global.StrToHex and Global.HexToStr on top of them. The recent-project list lives in the
 * "lastOpenedProj" section as six numbered path and time value pairs. USaveProjSetting reads these
 * through UGetAllProjSetting and then rewrites them. Read, Write and DeleteValue do the same jobs
 * under a registry key the caller passes in.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;

namespace PowerCam
{
    public static class FsRegistry
    {
        #region old registry method
        public static string GetSetting(string section, string key, string defaultValue = "")
        {
            string retStr = defaultValue;
            RegistryKey rk = Registry.CurrentUser;
            // A missing section gives null here, so the default comes back without any key to
            // close.
            rk = rk.OpenSubKey("SOFTWARE\\SymeRex\\DalvoTro_MP4\\" + section, false); //only read
            if (rk == null)
            {
                return retStr;
            }
            Object o = rk.GetValue(key);
            if (o == null)
            {
                rk.Close();
                return retStr;
            }
            else
            {
                // The cast throws if the stored value is not a string, such as a DWORD.
                retStr = (string)o;
            }
            rk.Close();
            return retStr;
        }

        public static void SaveSetting(string section, string key, string value)
        {
            RegistryKey rk = Registry.CurrentUser;
            // CreateSubKey opens the section for writing and creates it first if it is absent.
            rk = rk.CreateSubKey("SOFTWARE\\SymeRex\\DalvoTro_MP4\\" + section);
            if (rk == null)
            {
                return;
            }
            rk.SetValue(key, value);
            rk.Close();
        }
        #endregion

        #region new unicode support method
        public static string UGetSetting(string section, string key, string defaultValue = "")
        {
            // The default is stored hex-encoded, so it is passed on in that form.
            string retHex = GetSetting(section, key, Global.StrToHex(defaultValue));
            return Global.HexToStr(retHex);
        }

        public static void USaveSetting(string section, string key, string value)
        {          
            SaveSetting(section, key, Global.StrToHex(value));
        }

        public static void USaveProjSetting(string newProj)
        {
            List<string> projList = new List<string>();
            List<string> dtList = new List<string>();           
            UGetAllProjSetting(projList, dtList);
            // Walking backward keeps RemoveAt from shifting entries not yet checked, and every
            // earlier copy of newProj is dropped so the path appears only once.
            for (int i = projList.Count - 1; i >= 0; i--)
            {
                if (projList[i] == newProj)
                {
                    projList.RemoveAt(i);
                    dtList.RemoveAt(i);
                }
            }
            // Keeps the list at six at most: with A..F stored, saving G drops F and gives
            // G,A,B,C,D,E.
            if (projList.Count == 6)
            {
                projList.RemoveAt(5);
                dtList.RemoveAt(5);
            }
            projList.Insert(0, newProj);
            dtList.Insert(0, DateTime.Now.ToString("yyyy/M/d HH:mm:ss"));
            // All six slots are written, and slots past the list end are blanked so stale entries
            // from a longer earlier list do not survive.
            for (int i = 0; i < 6; i++)
            {
                if (i < projList.Count)
                {
                    USaveSetting("lastOpenedProj", (i + 1).ToString(), projList[i]);
                    USaveSetting("lastOpenedProj", "dt" + (i + 1).ToString(), dtList[i]);
                }
                else
                {
                    USaveSetting("lastOpenedProj", (i + 1).ToString(), "");
                    USaveSetting("lastOpenedProj", "dt" + (i + 1).ToString(), "");
                }
            }
        }

        /// <summary>
        /// The two lists stay parallel, so dtList[i] is the time for projList[i]. Kept entries are
        /// packed together, so positions need not match slot numbers.
        /// </summary>
        public static void UGetAllProjSetting(List<string> projList, List<string> dtList)
        {
            projList.Clear();
            dtList.Clear();
            for (int i = 0; i < 6; i++)
            {
                string projPath = UGetSetting("lastOpenedProj", (i + 1).ToString());
                string dt = UGetSetting("lastOpenedProj", "dt" + (i + 1).ToString());
                // A blank slot has an empty extension and is skipped, as is a path whose file no
                // longer exists.
                if (Path.GetExtension(projPath).ToLower() == ".ecmx" && File.Exists(projPath))
                {
                    projList.Add(projPath);
                    dtList.Add(dt);
                }
            }
        }
        #endregion

        #region general method
        public static string Read(RegistryKey group, string section, string key)
        {
            string retStr = "";
            // Only the opened subkey is closed below; the key the caller passed in stays open.
            group = group.OpenSubKey(section, false);
            if (group == null)
            {
                return retStr;
            }
            Object o = group.GetValue(key);
            if (o == null)
            {
                group.Close();
                return retStr;
            }
            retStr = (string)o;
            group.Close();
            return retStr;
        }

        public static void Write(RegistryKey group, string section, string key, string value)
        {
            // Creation is tried only when opening fails, and if creation throws, the value is
            // silently not written.
            RegistryKey rk = group.OpenSubKey(section, true);
            if (rk == null)
            {
                try
                {
                    rk = group.CreateSubKey(section);
                }
                catch
                {
                }
                if (rk == null)
                {
                    return;
                }
            }
            rk.SetValue(key, value);
            rk.Close();
        }

        public static void DeleteValue(RegistryKey group, string section, string key)
        {
            try
            {
                group = group.OpenSubKey(section, true);
                if (group == null)
                {
                    return;
                }
                // Passing false means a missing value raises no error, and other exceptions are
                // swallowed by the catch.
                group.DeleteValue(key, false);
                group.Close();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
