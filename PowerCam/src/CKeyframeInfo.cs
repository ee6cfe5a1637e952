/*
 * Gets a video's keyframe timestamps by running ffprobe and keeps them in ascending numeric order,
 * so that a time can be snapped to the nearest keyframe on either side. GetKeyframe must run
 * first. It reads the probe's standard output through CRunCmd, and it remembers the file name so
 * that a repeat call for the same file skips the probe.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PowerCam
{
    class CKeyframeInfo : CRunCmd
    {
        /// <summary>
        /// Holds the values as the text ffprobe printed; the lookups return those strings and
        /// reparse them with the invariant culture for each comparison.
        /// </summary>
        internal List<string> m_listKeyframeInText = new List<string>();
        private string m_strFileName = "";

        public void GetKeyframe(string strFileName)
        {
            if (m_strFileName == strFileName)
                return;
            m_listKeyframeInText.Clear();

            // -skip_frame nokey limits the output to keyframes, and pkt_dts_time is the only frame
            // field printed.
            string strArguments = "-select_streams v -skip_frame nokey -show_frames -show_entries frame=pkt_dts_time \"" + strFileName + "\"";
            RunCmd(Global.AppPath + "\\ffprobe.exe", strArguments, true, true);

            string[] lines = g_strCmdOutput.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int nPos;
            string strKeyframeInText;
            double dKeyframeInText;
            foreach (var line in lines)
            {
                nPos = line.IndexOf("pkt_dts_time=");
                if (nPos >= 0)
                {
                    strKeyframeInText = line.Substring(nPos + "pkt_dts_time=".Length);
                    // Lines whose value does not parse as a number are left out.
                    if (Double.TryParse(strKeyframeInText, NumberStyles.Float, CultureInfo.InvariantCulture, out dKeyframeInText))
                    {
                        m_listKeyframeInText.Add(strKeyframeInText);
                    }
                }
            }

            // The sort is numeric because string order would put "10.0" before "9.0".
            m_listKeyframeInText.Sort((string x, string y) => {
                double dOne = Convert.ToDouble(x, CultureInfo.InvariantCulture);
                double dOther = Convert.ToDouble(y, CultureInfo.InvariantCulture);
                return dOne.CompareTo(dOther);
            });

            // The file name is recorded only after a complete probe, which is what makes the cache
            // check at the top valid.
            m_strFileName = strFileName;
        }

        public string GetNearestKeyframeBefore(double dTime)
        {
            // Scans from the end. With keys 0, 2.5 and 5.0, a time of 4 returns "2.5".
            for (int i = m_listKeyframeInText.Count - 1; i >= 0; i--)
            {
                if (dTime >= Convert.ToDouble(m_listKeyframeInText[i], CultureInfo.InvariantCulture))
                    return m_listKeyframeInText[i];
            }
            // An empty list, or no keyframe at or before dTime, yields "0".
            return "0";
        }

        public string GetNearestKeyframeAfter(double dTime)
        {
            for (int i = 0 ; i < m_listKeyframeInText.Count ; i++)
            {
                if (dTime <= Convert.ToDouble(m_listKeyframeInText[i], CultureInfo.InvariantCulture))
                    return m_listKeyframeInText[i];
            }
            // "-1" means there is no keyframe at or after dTime.
            return "-1";
        }
    }
}
