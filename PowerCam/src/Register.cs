/*
 * Handles the program's registration and trial-period bookkeeping, keeping it either in an INI
 * file under the common application data folder or in the 32-bit view of HKEY_LOCAL_MACHINE,
 * chosen by whether Global.WinVersion is 60 or more. CheckExpireDate is the central path: it first
 * moves older data into the INI, then checks a stored key against EncryptKey of the install date,
 * guards against the clock being set back, and counts trial days from that date. RegisterLocal,
 * ReadKey and WriteKey store that key, while a second key family tied to a network adapter address
 * is written by OffLineVerifyMp4Key and checked by CheckRegMp4.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PowerCam
{
    public static class Register
    {
        private static string GetRegINIPath()  //%ProgramData%\SymeRex\PowerCam\RegData_v10.ini
        {
            string CommonFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Built by plain concatenation, so the result is always under the
            // CommonApplicationData folder with a fixed file name, and every INI read and write in
            // this class goes through this one path.
            return CommonFolder + @"\SymeRex\PowerCam\RegData_v10.ini";
        }
        public static string ReadRegINI(string keyName)
        {
            //讀取INI
            string strIniPath = GetRegINIPath();
            // A missing file gives "" rather than an error, and callers treat "" as "no value
            // stored".
            if (!File.Exists(strIniPath))
                return "";
            return IniFile.Read("PowerCam", keyName, strIniPath);

        }
        /// <summary>
        /// Every value goes into the "PowerCam" section; on any exception a message box shows and
        /// false is returned, so callers that ignore the result carry on silently.
        /// </summary>
        public static bool WriteRegINI(string keyName, string newValue)
        {
            //寫入INI
            try
            {
                string strIniPath = GetRegINIPath();
                string FolderPath = Path.GetDirectoryName(strIniPath);
                // The folder is created before the write so the INI can be produced the first
                // time.
                if (!Directory.Exists(FolderPath)) //若目錄不存在則建立
                    Directory.CreateDirectory(FolderPath);


                return IniFile.Write("PowerCam", keyName, newValue, strIniPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "WriteRegINI");
                return false;
            }
        }
        public static bool RegINIExists()
        {
            //檢查註冊INI內容
            string strIniPath = GetRegINIPath();
            return File.Exists(strIniPath);
        }
        /// <summary>
        /// Copies the older RegData.ini into the current INI path only when the old file exists; it
        /// is called only when the current INI is absent.
        /// </summary>
        private static void CopyE9ToRegINI()
        {
            string CommonFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string E9ini = CommonFolder + @"\SymeRex\PowerCam\RegData.ini";
            if (File.Exists(E9ini))
                File.Copy(E9ini, GetRegINIPath());
        }
        /// <summary>
        /// Moves registration data from the registry into the INI, choosing the date in order: the
        /// creation time of win32pci.dll when p5key is empty but RegisterDate exists, else the
        /// DateP5\p5 registry value, else today.
        /// </summary>
        public static void CopyP5ToRegINI()
        {
            string DateP5 = "", p5key = "";
            // FsRegistry.Read results are compared against "" throughout this method, so an absent
            // value is expected to read as "".
            p5key = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "p5key");
            if (p5key == "" && File.Exists(Global.GetSystemDirectory() + @"\win32pci.dll"))
            {
                p5key = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "RegisterDate");
                if (p5key != "")
                {
                    FileInfo fInfo = new FileInfo(Global.GetSystemDirectory() + @"\win32pci.dll");
                    DateP5 = fInfo.CreationTime.ToString();
                }
            }
            if (DateP5 == "")
            {
                DateP5 = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\DateP5", "p5");
                if (DateP5 == "")
                {
                    DateP5 = System.DateTime.Now.ToString("yyyy/M/d");
                }
            }
            string LastDateP5 = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "LastDateP5");
            // The registry value is named LastDateP5 but is written to the INI under LastDate5,
            // the name CheckExpireDate reads.
            if (LastDateP5 == "")
                LastDateP5 = System.DateTime.Now.ToString(@"yyyy/M/d");
            WriteRegINI("LastDate5", LastDateP5);

            // The date is stored hex-encoded, matching the HexToStr decoding in IsRegistered and
            // GetInstallDate.
            WriteRegINI("DateP5", Global.StrToHex(DateP5));
            WriteRegINI("p5key", p5key);
        }

        private static string GetMp4Key()
        {
            string key2;
            // With WinVersion 60 or more the INI is the store; below that the 32-bit HKLM view is.
            if (Global.WinVersion >= 60)
                key2 = ReadRegINI("p5key2");
            else
                key2 = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "p5key2");
            return key2;
        }
        private static string GetSnMp4()
        {
            string key3;
            if (Global.WinVersion >= 60)
                key3 = ReadRegINI("p5key3");
            else
                key3 = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "p5key3");
            // The serial is stored hex-encoded and decoded here, so CheckRegMp4 receives the plain
            // 16-character serial.
            return Global.HexToStr(key3);
        }
        /// <summary>
        /// Recomputes the check value from the stored serial and this machine's key and compares it
        /// with the stored p5key2; missing data gives false.
        /// </summary>
        public static bool CheckRegMp4()
        {
            string key2 = GetMp4Key();
            string sn = GetSnMp4();

            if (key2 == "" || sn == "")
                return false;

            int machineKey = Convert.ToInt32(GetMachineKey());
            // The serial is read as four 4-digit hex groups weighted 1, 3, 5 and 7; e.g. groups
            // 0001, 0002, 0003, 0004 give 1+6+15+28 = 50, and a machine key of 1371 gives -1321,
            // which becomes 1321 below.
            int iKey2 = (Convert.ToInt32(sn.Substring(0, 4), 16) + Convert.ToInt32(sn.Substring(4, 4), 16) * 3 + Convert.ToInt32(sn.Substring(8, 4), 16) * 5 + Convert.ToInt32(sn.Substring(12, 4), 16) * 7) - machineKey;
            if (iKey2 < 0)
                iKey2 = -iKey2;
            // Convert.ToInt32 throws on a non-numeric p5key2 rather than returning false.
            if (iKey2 != Convert.ToInt32(key2))
                return false;

            return true;
        }
        public static string GetMachineKey()
        {
            // Uses whichever adapter GetAllNetworkInterfaces lists first, so the key depends on
            // adapter order.
            System.Net.NetworkInformation.NetworkInterface nic = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().First();
            return EncMAC(nic.GetPhysicalAddress().ToString());
        }
        public static string GetMacAddress()
        {
            System.Net.NetworkInformation.NetworkInterface nic = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().First();
            string mac = nic.GetPhysicalAddress().ToString();
            // A 12-character address gets colons inserted from the right, at 10, 8, 6, 4, 2, so
            // earlier positions are not shifted; "001122334455" becomes "00:11:22:33:44:55".
            if (mac.Length == 12)
            {
                for (int i = 10; i > 0; i = i - 2)
                    mac = mac.Insert(i, ":");
            }
            return mac;
        }
        /// <summary>
        /// Each hex byte pair is weighted by its pair index plus 13579, then the sum is moved to
        /// the next multiple of 1371 strictly above it; e.g. "0A0B" gives 10*13579 + 11*13580 =
        /// 285170, remainder 2, result 285170+1371-2 = 286539.
        /// </summary>
        private static string EncMAC(string ad)
        {
            int kInt = 0;

            for (int c = 0; c < ad.Length;c+=2)
            {
                int add16= int.Parse(ad.Substring(c,2), System.Globalization.NumberStyles.HexNumber);
                kInt = kInt +(add16* (c/2+13579));
            }
            return (kInt + 1371 - kInt % 1371).ToString();
        }
        /// <summary>
        /// Clears p5key2, p5key3 and mkey from the store matching WinVersion; with WinVersion 60 or
        /// more the INI values are blanked and p5key2 and p5key3 are also removed from
        /// HKEY_CURRENT_USER.
        /// </summary>
        public static void DeleteMp4Key()
        {
            if (Global.WinVersion >= 60)
            {
                Register.WriteRegINI("p5key2", "");
                Register.WriteRegINI("p5key3", "");
                Register.WriteRegINI("mkey", "");
                FsRegistry.DeleteValue(Registry.CurrentUser, @"SOFTWARE\PowerCam", "p5key2");
                FsRegistry.DeleteValue(Registry.CurrentUser, @"SOFTWARE\PowerCam", "p5key3");
            }
            else
            {
                FsRegistry.DeleteValue(Registry.LocalMachine, @"SOFTWARE\PowerCam", "p5key2");
                FsRegistry.DeleteValue(Registry.LocalMachine, @"SOFTWARE\PowerCam", "p5key3");
                FsRegistry.DeleteValue(Registry.LocalMachine, @"SOFTWARE\PowerCam", "mkey");
            }
        }
        /// <summary>
        /// Uses the same weighted formula as CheckRegMp4 on four separate hex groups, then stores
        /// the hex-encoded joined serial with the result, so a later CheckRegMp4 on the same
        /// machine key reproduces iKey2.
        /// </summary>
        public static void OffLineVerifyMp4Key(string key1, string key2, string key3, string key4, int machineKey)
        {
            int iKey2 = (Convert.ToInt32(key1, 16) + Convert.ToInt32(key2, 16) * 3 + Convert.ToInt32(key3, 16) * 5 + Convert.ToInt32(key4, 16) * 7) - machineKey;
            if (iKey2 < 0)
                iKey2 = -iKey2;

            WriteMp4Key(Global.StrToHex(key1 + key2 + key3 + key4), iKey2.ToString(), machineKey.ToString());
        }
        /// <summary>
        /// Writes the serial, check value and machine key side by side so that CheckRegMp4 and
        /// DeleteMp4Key find all three under the same names in the same store.
        /// </summary>
        public static void WriteMp4Key(string hexSN, string vKey, string strCheckKey)
        {
            if (Global.WinVersion >= 60)
            {
                Register.WriteRegINI("p5key2", vKey);
                Register.WriteRegINI("p5key3", hexSN);
                Register.WriteRegINI("mkey", strCheckKey);
            }
            else
            {
                FsRegistry.Write(Registry.LocalMachine, @"SOFTWARE\PowerCam", "p5key2", vKey);
                FsRegistry.Write(Registry.LocalMachine, @"SOFTWARE\PowerCam", "p5key3", hexSN);
                FsRegistry.Write(Registry.LocalMachine, @"SOFTWARE\PowerCam", "mkey", strCheckKey);
            }
        }

        /// <summary>
        /// Removes RegisterDate, SN and p5key from the 32-bit HKLM key and from the per-user
        /// VirtualStore copies, both with and without Wow6432Node, so a redirected copy left over
        /// from an earlier write cannot keep the registration alive.
        /// </summary>
        public static void UnRegisterLocal()
        {
            FsRegistry.DeleteValue(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "RegisterDate");
            FsRegistry.DeleteValue(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "SN");
            FsRegistry.DeleteValue(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "p5key");
            FsRegistry.DeleteValue(Registry.CurrentUser, @"Software\Classes\VirtualStore\MACHINE\SOFTWARE\PowerCam", "RegisterDate");
            FsRegistry.DeleteValue(Registry.CurrentUser, @"Software\Classes\VirtualStore\MACHINE\SOFTWARE\PowerCam", "SN");
            FsRegistry.DeleteValue(Registry.CurrentUser, @"Software\Classes\VirtualStore\MACHINE\SOFTWARE\PowerCam", "p5key");
            FsRegistry.DeleteValue(Registry.CurrentUser, @"Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\PowerCam", "RegisterDate");
            FsRegistry.DeleteValue(Registry.CurrentUser, @"Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\PowerCam", "SN");
            FsRegistry.DeleteValue(Registry.CurrentUser, @"Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\PowerCam", "p5key");
            if (Global.WinVersion >= 60)
            {
                Register.WriteRegINI("p5key", "");
            }
        }
        /// <summary>
        /// Returns 9999 when the program is free or registered, -1 when the clock moved back, the
        /// trial passed 30 days or an error occurred, -2 past 90 days, otherwise the days left.
        /// </summary>
        public static int CheckExpireDate()
        {
            try
            {
                if (Global.IsCustomToRegisterFree() == true)
                    return 9999;
                if (Global.RegisterFree == 1)
                    return 9999;

                // Migration runs before any read: with no INI the old file is copied in, and if
                // the INI lacks a valid key while the registry has one, the registry data is
                // copied over.
                if (Global.WinVersion >= 60)
                {
                    if (RegINIExists() == false)
                        CopyE9ToRegINI();
                    else
                    {
                        if (IsRegistered("INI") == false && IsRegistered("WndReg") == true)
                            CopyP5ToRegINI();
                    }
                }

                string s = GetInstallDate();

                string keyStr = ReadKey();
                string c6 = ReadRegINI("activekey");
                // Registered only when the stored key equals EncryptKey of the install date and
                // activekey is non-empty.
                if ((keyStr == EncryptKey(s) && string.IsNullOrEmpty(c6) == false))
                    return 9999;

                string strLast = "";
                if (Global.WinVersion >= 60)
                    strLast = ReadRegINI("LastDate5");
                else
                    strLast = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "LastDate5");
                // Compares now with the last saved run date; a negative gap means the clock is
                // earlier than the previous run, which yields -1 before today's date is saved.
                if (strLast != "")
                {
                    DateTime lastOfDay = new DateTime();
                    if (DateTime.TryParse(strLast, out lastOfDay))
                    {
                        if (DateTime.Now.Subtract(lastOfDay).TotalDays < 0)
                            return -1;
                    }
                }
                //最後一次試用日期
                if (Global.WinVersion >= 60)
                    Register.WriteRegINI("LastDate5", DateTime.Now.ToString("yyyy/M/d"));
                else
                    FsRegistry.Write(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "LastDate5", DateTime.Now.ToString("yyyy/M/d"));

                DateTime OfDay = new DateTime();
                // An unparsable install date is reset to today, starting a fresh 30-day count.
                if (DateTime.TryParse(s, out OfDay) == false)
                {
                    s = DateTime.Now.ToString("yyyy/M/d");
                    SetInstallDate(s);
                    OfDay = System.DateTime.Parse(s);
                }

                // Truncated whole days; e.g. installed 10 days ago gives 10 and a result of 20,
                // while 45 days gives -1 and 91 gives -2.
                int expireDay = (int)(DateTime.Now.Subtract(OfDay).TotalDays);
                if (expireDay > 90 || expireDay < 0)
                    return -2;
                if (expireDay > 30 || expireDay < 0)
                    return -1;
                else return 30 - expireDay;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "CheckExpireDate");
                return -1;
            }
        }
        /// <summary>
        /// The date used for the key defaults to today when none is stored, so the check then
        /// passes only if p5key was made from today's date.
        /// </summary>
        public static bool IsRegistered(string regType="WndReg")
        {
            string s = "", s1, s2 = "";
            if (regType == "INI")
            {
                s2 = Register.ReadRegINI("DateP5");
                if (s2 == "")
                    s = DateTime.Now.ToString("yyyy/M/d");
                else
                    s = Global.HexToStr(s2);
                
                s1 = Register.ReadRegINI("p5key");
            }
            else
            {
                s = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\DateP5", "p5");
                if (s == "")
                    s = DateTime.Now.ToString("yyyy/M/d");
                s1 = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "p5key");
            }
            if (s1 == EncryptKey(s))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Returns the stored install date, creating it as today when none exists.
        /// </summary>
        public static string GetInstallDate()
        {
            string s = "", s2 = "";
            if (Global.WinVersion >= 60)
            {
                s2 = Register.ReadRegINI("DateP5");
                if (s2 == "")
                {
                    // An INI that exists without DateP5 yields a date 100 days back, which
                    // CheckExpireDate turns into -2, and nothing is written in that case.
                    if (System.IO.File.Exists(GetRegINIPath()))
                    {
                        s = DateTime.Now.AddDays(-100).ToString("yyyy/M/d");
                    }
                    else
                    {
                        s = DateTime.Now.ToString("yyyy/M/d");
                        s2 = Global.StrToHex(s);
                        Register.WriteRegINI("DateP5", s2);
                    }
                }
                else
                {
                    s = Global.HexToStr(s2);
                }
            }
            else
            {
                s = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\DateP5", "p5");
                if (s == "")
                {
                    s = DateTime.Now.ToString("yyyy/M/d");
                    FsRegistry.Write(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\DateP5", "p5", s);
                }
            }
            return s;
        }
        /// <summary>
        /// Hex-encodes the date for the INI but writes it plain to the registry, mirroring how
        /// GetInstallDate reads each store.
        /// </summary>
        public static void SetInstallDate(string dateP5)
        {
            if (Global.WinVersion >= 60)
            {
                string s2 = Global.StrToHex(dateP5);
                Register.WriteRegINI("DateP5", s2);
            }
            else
            {
                FsRegistry.Write(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\DateP5", "p5", dateP5);
            }
        }

        /// <summary>
        /// Checks that the 32-bit HKLM key is writable by writing a fixed value, reading it back
        /// and then replacing it with today; with WinVersion 60 or more it returns false without
        /// touching the registry.
        /// </summary>
        public static bool RegisterTest()
        {
            try
            {
                string dateStr = "2000/01/01";
                if (Global.WinVersion >= 60)
                {
                    return false;
                }
                FsRegistry.Write(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "regtest", dateStr);

                if (dateStr == FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "regtest"))
                    FsRegistry.Write(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "regtest", DateTime.Now.ToString("yyyy/M/d"));
                else
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "RegisterTest");
                return false;
            }
        }
        /// <summary>
        /// The key is derived from the install date, so GetInstallDate must run first and may
        /// itself create that date; IsExpired is cleared only if the write succeeds.
        /// </summary>
        public static void RegisterLocal()
        {
            string strKey = EncryptKey(GetInstallDate());
            if (!WriteKey(strKey))
                return;

            Global.IsExpired = false;
        }
        public static string ReadKey()
        {
            try
            {
                string strKey;
                if (Global.WinVersion >= 60)
                    strKey = ReadRegINI("p5key");
                else
                    strKey = FsRegistry.Read(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "p5key");

                return strKey;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// In the INI branch WriteRegINI catches its own exceptions, so the permission message here
        /// only shows for the registry branch.
        /// </summary>
        public static bool WriteKey(string key)
        {
            try
            {
                if (Global.WinVersion >= 60)
                    WriteRegINI("p5key", key);
                else
                    FsRegistry.Write(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), @"SOFTWARE\PowerCam", "p5key", key);
                return true;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(Lang.GetResource("frmRegister", "msgPermission", ""));
                return false;
            }
        }
        /// <summary>
        /// Adds each character's code plus its 1-based position times 327; e.g. "ab" gives (97+327)
        /// + (98+654) = 1176.
        /// </summary>
        public static string EncryptKey(string textToEncrypt)
        {
            int intResult = 0;

            for (int c = 0; c < textToEncrypt.Length; c++)
            {
                intResult = intResult + (Convert.ToInt32(textToEncrypt[c]) + (c + 1) * 327);
            }
            return intResult.ToString();
        }
    }
}
