using System;
using System.Collections.Generic;
using System.IO;

namespace PowerCam
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headers of an INI file, in managed
    /// code. Section and key names match without regard to case, as Windows INI files do.
    /// </summary>
    public static class IniFile
    {
        /// <summary>
        /// The value of key in section, trimmed; "" when the file, the section or the key is
        /// missing.
        /// </summary>
        public static string Read(string section, string key, string iniPath)
        {
            if (!File.Exists(iniPath))
                return "";

            bool bInSection = false;
            foreach (string strLine in File.ReadAllLines(iniPath))
            {
                string s = strLine.Trim();
                if (IsSectionLine(s))
                {
                    bInSection = SameName(s.Substring(1, s.Length - 2), section);
                    continue;
                }
                if (!bInSection)
                    continue;

                int nEq = s.IndexOf('=');
                if (nEq > 0 && SameName(s.Substring(0, nEq), key))
                    return s.Substring(nEq + 1).Trim();
            }
            return "";
        }

        /// <summary>
        /// Sets key in section to value, keeping every other line. A missing key is added at the
        /// end of its section, a missing section at the end of the file, a missing file is
        /// created. False when the file cannot be written (e.g. its folder does not exist).
        /// </summary>
        public static bool Write(string section, string key, string value, string iniPath)
        {
            try
            {
                List<string> listLine = new List<string>();
                if (File.Exists(iniPath))
                    listLine.AddRange(File.ReadAllLines(iniPath));

                string strNewLine = key + "=" + value;
                int nSection = -1;
                int nInsert = -1; // after the last non-blank line of the section
                for (int i = 0; i < listLine.Count; i++)
                {
                    string s = listLine[i].Trim();
                    if (IsSectionLine(s))
                    {
                        if (nSection >= 0)
                            break; // the next section starts: the key is not there
                        if (SameName(s.Substring(1, s.Length - 2), section))
                        {
                            nSection = i;
                            nInsert = i + 1;
                        }
                        continue;
                    }
                    if (nSection < 0)
                        continue;

                    int nEq = s.IndexOf('=');
                    if (nEq > 0 && SameName(s.Substring(0, nEq), key))
                    {
                        listLine[i] = strNewLine;
                        File.WriteAllLines(iniPath, listLine.ToArray());
                        return true;
                    }
                    if (s != "")
                        nInsert = i + 1;
                }

                if (nSection < 0)
                {
                    listLine.Add("[" + section + "]");
                    nInsert = listLine.Count;
                }
                listLine.Insert(nInsert, strNewLine);
                File.WriteAllLines(iniPath, listLine.ToArray());
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool IsSectionLine(string s)
        {
            return s.Length >= 2 && s.StartsWith("[") && s.EndsWith("]");
        }

        private static bool SameName(string a, string b)
        {
            return string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
