/*
 * Keeps an ordered list of index points for a clip, each a position in milliseconds with a title,
 * and loads and saves them as a line-based UTF-8 text file. It also supports selection, grouped
 * delete and undo. Load rounds positions to 100 ms steps and drops points closer than 1000 ms to
 * the next one or to the end. It then fills each item's end from the following item's start, or
 * from the duration for the last item. The query methods hand out the live item objects and return
 * one item with position -1 when nothing matches, so a result is never an empty list. Deleted
 * items move to a second list, tagged with a group number that Restore uses to undo the last
 * group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PowerCam
{
    /// <summary>
    /// One index point: start and end in milliseconds, a selection flag, the delete group it was
    /// removed with, a shifted position set by Load, and its title.
    /// </summary>
    public class CInteItem
    {
        /// <summary>
        /// Start position in milliseconds; FindIndexByPos matches on it and Restore relies on the
        /// list being ordered by it.
        /// </summary>
        public int m_nPos;
        /// <summary>
        /// Taken from the next item's start, or from the clip duration for the last item; Delete
        /// and Restore leave it unchanged.
        /// </summary>
        public int m_nPosEnd;
        public bool m_bSelected;
        /// <summary>
        /// Assigned by Delete; items sharing the most recent number are restored together.
        /// </summary>
        public int m_nDeleteID;
        /// <summary>
        /// Set only by Load; Save does not write it.
        /// </summary>
        public int m_nPosShift;
        public string m_strTitle = "";

        public CInteItem()
        {

        }
    }

    public class CInteList
    {
        /// <summary>
        /// Active items, in ascending m_nPos order as Load produces them.
        /// </summary>
        List<CInteItem> m_listItem = new List<CInteItem>();
        /// <summary>
        /// Deleted items in delete order, used as an undo stack by Restore.
        /// </summary>
        List<CInteItem> m_listDelItem = new List<CInteItem>();

        /// <summary>
        /// Read from the second line by Load; Save writes the last item's position there rather
        /// than this field.
        /// </summary>
        public int m_nLastFinalPos = 0;

        /// <summary>
        /// Text after '=' on the first line; Save always writes 1.0.
        /// </summary>
        public string m_strVer = "";

        /// <summary>
        /// Replaces the list with the points in strSrcFile that lie before nDuration milliseconds.
        /// Every path that completes returns true, including a missing file or one without points,
        /// which leaves the list empty.
        /// </summary>
        public bool Load(string strSrcFile, int nDuration)
        {
            ClearAll();

            // IndexDataExists reads the file once more just to count its lines.
            if (!IndexDataExists(strSrcFile))
            {
                return true;
            }

            string strData = "";
            using (StreamReader sr = new StreamReader(strSrcFile, Encoding.UTF8))
            {
                strData = sr.ReadToEnd();
            }

            // Lines are split on LF only; the first two hold key=value headers and the rest hold
            // "position,title".
            string[] astrLine = strData.Split(Convert.ToChar(10));

            int nPos = astrLine[0].IndexOf("=");
            m_strVer = astrLine[0].Substring(nPos + 1);

            nPos = astrLine[1].IndexOf("=");

            m_nLastFinalPos = Convert.ToInt32(astrLine[1].Substring(nPos + 1));

            for (int nIndex = 2; nIndex < astrLine.Length; nIndex++)
            {
                // Skips blank and one-character lines, including the empty piece after a trailing
                // LF.
                if (astrLine[nIndex].Length < 2)
                {
                    continue;
                }

                CInteItem item = new CInteItem();
                nPos = astrLine[nIndex].IndexOf(",");

                item.m_nPos = Convert.ToInt32(astrLine[nIndex].Substring(0, nPos));
                // Rounds the position up to a multiple of 100: 1234 becomes 1333 and then 1300,
                // while 1200 stays 1200.
                item.m_nPos += 100 - 1;
                item.m_nPos -= item.m_nPos % 100;

                // Points are taken as ascending, so the first one at or past the duration ends the
                // scan.
                if (item.m_nPos >= nDuration)
                {
                    break;
                }

                int nItemCount = Count();

                // The new point replaces the previous kept one; for example, kept 5000 followed by
                // 5800 leaves only 5800.
                if (nItemCount > 0)
                {
                    if (item.m_nPos - m_listItem[nItemCount-1].m_nPos < 1000)
                    {//20131031 離上個 intepoint 小於1000ms時, 刪除
                        m_listItem.RemoveAt(nItemCount-1);
                    }
                }


                // The title is everything after the first comma, so it may itself contain commas.
                item.m_strTitle = astrLine[nIndex].Substring(nPos + 1);

                // Rounds down after adding 599; a start of 1300 gives 1899 and then 1800, which is
                // start plus 500 because the start is already a multiple of 100.
                int nPreview = item.m_nPos + 100 - 1 + 500;
                nPreview -= nPreview % 100;

                // Falls back to the start itself when the shifted point would reach the duration.
                if (nPreview >= nDuration)
                {
                    nPreview = item.m_nPos;
                }

                item.m_nPosShift = nPreview;

                m_listItem.Add(item);
            }

            if (Count() <= 0)
            {
                return true;
            }

            // Runs after the loop, so with a duration of 60000 a last point at 59500 is dropped.
            if (nDuration - m_listItem[m_listItem.Count - 1].m_nPos < 1000)
            {//20131031 intepoint 到最後不足1000ms時, 刪除
                m_listItem.RemoveAt(m_listItem.Count - 1);
            }

            // Ends are filled only after all removals, so each end is the start of the next
            // surviving item.
            for (int nIndex = 0; nIndex < m_listItem.Count; nIndex++)
            {
                if (nIndex == m_listItem.Count - 1)
                {
                    m_listItem[nIndex].m_nPosEnd = nDuration;
                }
                else
                {
                    m_listItem[nIndex].m_nPosEnd = m_listItem[nIndex+1].m_nPos;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the version header, then the last item's position as lastFinalPos (0 when empty),
        /// then one "position,title" line per item, each ending in LF. With no items the file
        /// splits into three pieces with an empty third, so IndexDataExists reports no data for it.
        /// </summary>
        public bool Save(string strDstFile)
        {
            UTF8Encoding utf8 = new UTF8Encoding(false); //不要前面BOM
            using (StreamWriter sw = new StreamWriter(strDstFile, false, utf8))
            {
                int nFinalPos = Count() == 0 ? 0 : m_listItem[m_listItem.Count - 1].m_nPos;
                sw.Write(string.Concat(@"ver=1.0", Convert.ToChar(10)));
                sw.Write(string.Concat(@"lastFinalPos=", nFinalPos.ToString(), Convert.ToChar(10)));

                foreach (CInteItem item in m_listItem)
                {
                    sw.Write(string.Concat(item.m_nPos.ToString(), @",", item.m_strTitle, Convert.ToChar(10)));
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the list from new items that copy only the position and title, without rounding
        /// or 1000 ms pruning. An empty input, or one starting with the -1 marker returned by the
        /// Get methods, leaves the list empty.
        /// </summary>
        public bool LoadAry(List<CInteItem> listInteItem, int nDuration)
        {
            ClearAll();

            if (listInteItem.Count == 0 || listInteItem[0].m_nPos == -1)
            {
                return true;
            }

            for (int nIndex = 0; nIndex < listInteItem.Count; nIndex++)
            {
                CInteItem item = new CInteItem();

                item.m_nPos = listInteItem[nIndex].m_nPos;
                item.m_strTitle = listInteItem[nIndex].m_strTitle;

                // Input is taken as ascending; the first item at or past the duration stops the
                // copy.
                if (item.m_nPos >= nDuration)
                {
                    break;
                }

                // The end comes from the next input item, or from nDuration for the last input
                // item; selection and m_nPosShift are not copied.
                if (nIndex == listInteItem.Count - 1)
                {
                    item.m_nPosEnd = nDuration;
                }
                else
                {
                    item.m_nPosEnd = listInteItem[nIndex + 1].m_nPos;
                }

                m_listItem.Add(item);
            }

            return true;
        }

        /// <summary>
        /// The caller's list receives the same item objects, so setting m_bSelected through it
        /// changes this list too.
        /// </summary>
        public void GetInteAry(List<CInteItem> listInteItem)
        {
            listInteItem.Clear();

            if (Count() == 0)
            {
                CInteItem item = new CInteItem();
                item.m_nPos = -1;
                listInteItem.Add(item);
            }
            else
            {
                foreach (CInteItem item in m_listItem)
                {
                    listInteItem.Add(item);                    
                }
            }
        }

        /// <summary>
        /// Filters by keywords and minimum length. strKeywords holds comma-separated alternatives,
        /// each a space-separated set of words that must all occur in the title as case-sensitive
        /// substrings. An item passes when any alternative matches, so "cat dog,bird" keeps titles
        /// containing both cat and dog, or bird. An empty keyword string skips this test.
        /// </summary>
        public void GetSiftedInteAry(List<CInteItem> listInteItem, string strKeywords = "", int nfloorSec = 0)
        {

            listInteItem.Clear();

            strKeywords = strKeywords.Trim();
            string[] astrKeywords = null;
            if (strKeywords != "")
            {
                astrKeywords = strKeywords.Split(',');
            }

            bool bListValid = false;
            bool bSimpleKeyword = false;

            foreach (CInteItem item in m_listItem)
            {
                if (astrKeywords != null)
                {

                    bListValid = false;

                    foreach (string strOneKeywords in astrKeywords)
                    {
                        bSimpleKeyword = true;
                        string strOneKeywordsTrim = strOneKeywords.Trim();

                        // Empty alternatives are skipped, so a string of only commas matches no
                        // item.
                        if (strOneKeywordsTrim == "")
                            continue;

                        string[] astrOneKeyword = strOneKeywordsTrim.Split(' ');

                        foreach (string strOneKeyword in astrOneKeyword)
                        {
                            string strOneKeywordTrim = strOneKeyword.Trim();

                            if (strOneKeywordTrim == "")
                                continue;

                            if (item.m_strTitle.IndexOf(strOneKeywordTrim) < 0)
                            {
                                bSimpleKeyword = false;
                                break;
                            }
                        }

                        if (bSimpleKeyword)
                        {
                            bListValid = true;
                            break;
                        }
                    }

                    if (!bListValid)
                    {
                        continue;
                    }
                }

                // Length is rounded half up to whole seconds: 2400 ms gives 2900 / 1000 = 2, and
                // 1499 ms gives 1.
                if ((item.m_nPosEnd - item.m_nPos + 500) / 1000 >= nfloorSec)
                {
                    listInteItem.Add(item);
                }
            }

            // Same -1 marker as the other Get methods when nothing passes.
            if (listInteItem.Count == 0)
            {
                CInteItem item = new CInteItem();
                item.m_nPos = -1;
                listInteItem.Add(item);
            }
        }

        /// <summary>
        /// Collects selected items in list order, or the -1 marker when none are selected.
        /// </summary>
        public void GetSelectedInteAry(List<CInteItem> listInteItem)
        {
            listInteItem.Clear();

            foreach (CInteItem item in m_listItem)
            {
                if (item.m_bSelected)
                {
                    listInteItem.Add(item);
                }
            }

            if (listInteItem.Count == 0)
            {
                CInteItem item = new CInteItem();
                item.m_nPos = -1;
                listInteItem.Add(item);
            }
        }

        public int Count()
        {
            return m_listItem.Count;
        }

        public int DelCount()
        {
            return m_listDelItem.Count;
        }

        public int SelectionCount()
        {
            int nCount = 0;

            foreach (CInteItem item in m_listItem)
            {
                if (item.m_bSelected)
                {
                    nCount++;
                }
            }

            return nCount;
        }

        /// <summary>
        /// Tells whether the file has content past its two header lines. Splitting on LF must give
        /// more than three pieces, or exactly three with a third longer than two characters;
        /// "ver=1.0\nlastFinalPos=0\n" gives an empty third piece and returns false.
        /// </summary>
        public bool IndexDataExists(string strSrcFile)
        {
            if (!File.Exists(strSrcFile))
            {
                return false;
            }

            string strData = "";
            using (StreamReader sr = new StreamReader(strSrcFile, Encoding.UTF8))
            {
                strData = sr.ReadToEnd();
            }

            string[] lines = strData.Split(Convert.ToChar(10));
            int nLinesCount = lines.Length;

            if (nLinesCount > 3 || (nLinesCount == 3 && lines[2].Length > 2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void ClearAll()
        {
            m_listItem.Clear();
            m_listDelItem.Clear();
        }

        public void DeSelectAll()
        {
            foreach (CInteItem item in m_listItem)
            {
                item.m_bSelected = false;
            }
        }

        /// <summary>
        /// Linear search returning the first index whose start equals nPos, or -1.
        /// </summary>
        private int FindIndexByPos(int nPos)
        {
            for (int nIndex = 0; nIndex < m_listItem.Count; nIndex++)
            {
                if (m_listItem[nIndex].m_nPos == nPos)
                {
                    return nIndex;
                }
            }

            return -1;
        }

        /// <summary>
        /// With bMultiSelect false every item is deselected first, even when nIndex then proves out
        /// of range.
        /// </summary>
        public void SelectItem(int nIndex, bool bMultiSelect = true)
        {
            if (!bMultiSelect)
            {
                DeSelectAll();
            }

            if (nIndex >= m_listItem.Count)
            {
                return;
            }

            m_listItem[nIndex].m_bSelected = true;
        }

        /// <summary>
        /// When no item starts at nPos nothing changes, not even the deselection.
        /// </summary>
        public void SelectItemByPos(int nPos, bool bMultiSelect = true)
        {
            int nIndex = FindIndexByPos(nPos);

            if (nIndex >= 0 && nIndex < m_listItem.Count)
            {
                SelectItem(nIndex, bMultiSelect);
            }
        }

        /// <summary>
        /// Length in milliseconds; throws for an index outside the list.
        /// </summary>
        public int GetLen(int nIndex)
        {
            return m_listItem[nIndex].m_nPosEnd - m_listItem[nIndex].m_nPos;
        }

        /// <summary>
        /// Moves one item to the delete list. A new group number is started unless bSetGroup is
        /// true, in which case the item joins the last group so that one Restore brings all of them
        /// back. The first delete into an empty delete list gets 1.
        /// </summary>
        public void Delete(int nIndex, bool bSetGroup = false)
        {
            // Deleting A, then B with bSetGroup, then C gives groups 1, 1, 2; Restore first
            // returns C, then A and B together.
            int nDeleteID = 0;

            if (DelCount() == 0)
            {
                nDeleteID = 1;
            }
            else if (bSetGroup)
            {
                nDeleteID = m_listDelItem[m_listDelItem.Count - 1].m_nDeleteID;
            }
            else
            {
                nDeleteID = m_listDelItem[m_listDelItem.Count - 1].m_nDeleteID + 1;
            }


            // The group number is worked out before this check, but nothing is stored for an
            // out-of-range index.
            if (nIndex >= m_listItem.Count)
            {
                return;
            }          

            CInteItem item = m_listItem[nIndex];
            item.m_nDeleteID = nDeleteID;
            m_listDelItem.Add(item);
            m_listItem.RemoveAt(nIndex);
        }

        public void DeletePos(int nPos, bool bSetGroup = false)
        {
            int nIndex = FindIndexByPos(nPos);

            if (nIndex >= 0 && nIndex < m_listItem.Count)
            {
                Delete(nIndex, bSetGroup);
            }
        }

        /// <summary>
        /// Undoes the most recent delete group. It pops items from the end of the delete list while
        /// they carry the last group number and reinserts each by start position; end positions are
        /// not recalculated.
        /// </summary>
        public void Restore()
        {
            if (DelCount() == 0)
            {
                return;
            }

            int nDeleteID = m_listDelItem[m_listDelItem.Count - 1].m_nDeleteID;

            while (m_listDelItem.Count > 0)
            {
                CInteItem item = m_listDelItem[m_listDelItem.Count - 1];

                if (item.m_nDeleteID != nDeleteID)
                {
                    return;
                }

                m_listDelItem.RemoveAt(m_listDelItem.Count - 1);

                // An item goes to the end when the list is empty or its start is after the last
                // item; otherwise it goes before the first item with a later start.
                if (m_listItem.Count == 0)
                {
                    m_listItem.Add(item);
                }
                else if (item.m_nPos > m_listItem[m_listItem.Count - 1].m_nPos)
                {
                    m_listItem.Add(item);
                }
                else
                {
                    for (int nIndex = 0; nIndex < m_listItem.Count; nIndex++)
                    {
                        if (item.m_nPos < m_listItem[nIndex].m_nPos)
                        {
                            m_listItem.Insert(nIndex, item);
                            break;
                        }
                    }
                }
            }
        }
    }
}
