using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// User texts from the language file AppPath\lang.ini: "[section]" lines (a form's Name or a
    /// shared section such as frmCommon) followed by "key=value" lines. In a value, "\n" stands
    /// for a line break, which list texts use to separate their items.
    /// </summary>
    public static class Lang
    {
        private static Dictionary<string, Dictionary<string, string>> m_dicSections = null;

        public static string GetResource(string section, string key, string defaultText)
        {
            Dictionary<string, string> dicKeys;
            string strText;
            if (GetSections().TryGetValue(section, out dicKeys) && dicKeys.TryGetValue(key, out strText))
                return strText;
            return defaultText;
        }

        /// <summary>
        /// Sets the texts that the form's section gives: the key named like the form is its
        /// caption, and a key named like one of its controls is that control's text.
        /// </summary>
        public static void FormCultureLanguage(Form frm)
        {
            Dictionary<string, string> dicKeys;
            if (!GetSections().TryGetValue(frm.Name, out dicKeys))
                return;

            string strText;
            if (dicKeys.TryGetValue(frm.Name, out strText))
                frm.Text = strText;
            SetControlTexts(frm.Controls, dicKeys);
        }

        private static void SetControlTexts(Control.ControlCollection controls, Dictionary<string, string> dicKeys)
        {
            string strText;
            foreach (Control ctl in controls)
            {
                if (ctl.Name != "" && dicKeys.TryGetValue(ctl.Name, out strText))
                    ctl.Text = strText;
                SetControlTexts(ctl.Controls, dicKeys);
            }
        }

        private static Dictionary<string, Dictionary<string, string>> GetSections()
        {
            if (m_dicSections != null)
                return m_dicSections;

            Dictionary<string, Dictionary<string, string>> dicSections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            string strFile = Global.AppPath + "\\lang.ini";
            if (File.Exists(strFile))
            {
                Dictionary<string, string> dicKeys = null;
                foreach (string strRawLine in File.ReadAllLines(strFile, Encoding.UTF8))
                {
                    string strLine = strRawLine.Trim();
                    if (strLine == "" || strLine.StartsWith(";"))
                        continue;

                    if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                    {
                        string strSection = strLine.Substring(1, strLine.Length - 2).Trim();
                        if (!dicSections.TryGetValue(strSection, out dicKeys))
                        {
                            dicKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            dicSections[strSection] = dicKeys;
                        }
                        continue;
                    }

                    // Spaces at the end of a value are kept: some texts are followed by more text.
                    int nPos = strRawLine.IndexOf('=');
                    if (dicKeys != null && nPos > 0)
                        dicKeys[strRawLine.Substring(0, nPos).Trim()] = strRawLine.Substring(nPos + 1).TrimStart().Replace("\\n", "\n");
                }
            }
            m_dicSections = dicSections;
            return m_dicSections;
        }
    }
}
