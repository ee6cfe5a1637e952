/*
 * Static helpers for the project's timeline and XML data. One group keeps split positions and
 * subtitle times consistent as segments change, and another sizes a preview border to the project
 * frame's aspect ratio. Quiz and subtitle lists are written to and read from XML elements; each
 * Dump method has a Parse counterpart that uses the same element and attribute names, so changing
 * one side requires changing the other. UpdateSubTitleDrawEndTime needs subtitles that are already
 * parsed and sorted by begin time, together with the segment positions in the project document.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;

namespace PowerCam
{
    public static class Helper
    {
        /// <summary>
        /// Keeps SplitSeg ascending and free of duplicates, provided it already is: an equal value
        /// is ignored, a new value goes before the first larger one, otherwise it is appended.
        /// Example: [100, 300] plus 200 gives [100, 200, 300].
        /// </summary>
        public static void Add_SplitPos(List<int> SplitSeg, int nPos)
        {
            for (int i = 0; i < SplitSeg.Count; i++)
            {
                if (SplitSeg[i] == nPos)
                    return;
                else if (SplitSeg[i] > nPos)
                {
                    SplitSeg.Insert(i, nPos);
                    return;
                }
            }
            SplitSeg.Add(nPos);
        }

        public static void ComputeBorderPosition(Control FsFrame, Control fspBorder, ProjectFsp fsp)
        {
            int nAcceptBorderW = 4;  // - 2 內部差異，但，要考慮邊緣值，實際容差為正負 2
            int nAcceptBorderH = 2;
            int nHeaderWidth = 0;
            int nHeaderHeight = 0;
            fsp.GetFileHeaderDim(ref nHeaderWidth, ref nHeaderHeight);
            // The project frame's aspect ratio, for example 1280 / 720 ≈ 1.78.
            float fDimRatio = (float)nHeaderWidth / nHeaderHeight;
            int nDimX = 0;
            int nDimY = 0;

            // A frame wider than the project aspect is limited by height. Example: frame 1000x500
            // with header 1280x720: 2.0 > 1.78, so nDimY = 500 - 2 - 8 = 490 and nDimX = 490 *
            // 1280 / 720 = 871.
            if ((float)FsFrame.Width / FsFrame.Height > fDimRatio)
            {
                nDimY = FsFrame.Height - nAcceptBorderH - nAcceptBorderW * 2;
                nDimX = nDimY * nHeaderWidth / nHeaderHeight;
            }
            else
            {
                // Width keeps a 2-pixel margin and height a 10-pixel one (2 + 4 * 2); if the
                // width-based height does not fit, the size is recomputed from the height.
                nDimX = FsFrame.Width - nAcceptBorderH;
                nDimY = nDimX * nHeaderHeight / nHeaderWidth;
                if (nDimY > FsFrame.Height - nAcceptBorderH - nAcceptBorderW * 2)
                {
                    nDimY = FsFrame.Height - nAcceptBorderH - nAcceptBorderW * 2;
                    nDimX = nDimY * nHeaderWidth / nHeaderHeight;
                }
            }

            // make nDimX to be a multiple of 4
            if (nDimX % 4 != 0)
            {
                // Continuing the example: 871 becomes 868, and the height is recomputed as 868 *
                // 720 / 1280 = 488 so that the aspect ratio holds.
                nDimX = nDimX - (nDimX % 4);

                // 修正比例
                nDimY = nDimX * nHeaderHeight / nHeaderWidth;
            }

            // Centres the area and extends it by one pixel on each side for the border: 868x488
            // inside 1000x500 gives Left 65, Top 5 and size 870x490.
            fspBorder.Top = (FsFrame.Height - nDimY) / 2 - 1;
            fspBorder.Left = (FsFrame.Width - nDimX) / 2 - 1;
            fspBorder.Width = nDimX + 2;
            fspBorder.Height = nDimY + 2;
        }

        /// <summary>
        /// Returns the text after the first "name=" up to the next '&amp;' or the end of the
        /// string, with only %20 decoded to a space; a missing name gives "". Example:
        /// "a=1&amp;title=My%20Clip" with "title" gives "My Clip".
        /// </summary>
        public static string GetValue(string url, string name)
        {
            int pos = url.IndexOf(name + "=");
            if (pos == -1)
                return "";
            pos = pos + name.Length + 1;

            string szRet;
            int keypos = url.IndexOf('&', pos);
            if (keypos == -1)
                szRet = url.Substring(pos);
            else
                szRet = url.Substring(pos, keypos - pos);
            szRet = szRet.Replace("%20", " ");
            return szRet;
        }

        /// <summary>
        /// Appends one question element per quiz, storing its settings as attributes and each text
        /// answer as an answer_text child. Booleans are written as "True"/"False", which
        /// Convert.ToBoolean reads back.
        /// </summary>
        public static void DumpQuizToXml(XmlDocument doc, List<QuizInfo> listQuiz, XmlElement objects)
        {
            foreach (var quiz in listQuiz)
            {
                XmlElement attrQuestion = doc.CreateElement("question");
                objects.AppendChild(attrQuestion);
                // The quiz type is stored as its integer value and cast back to QuizType when
                // parsed.
                attrQuestion.SetAttribute("type", ((int)quiz.m_qtQuizType).ToString());
                attrQuestion.SetAttribute("time", quiz.m_nQuizTime.ToString());
                attrQuestion.SetAttribute("multiline", quiz.m_bMultiLine.ToString());
                attrQuestion.SetAttribute("bypass", quiz.m_bCanPass.ToString());
                attrQuestion.SetAttribute("title", quiz.m_strQuizTitle);
                attrQuestion.SetAttribute("comment", quiz.m_strQuizComment);
                // ParseXmlToQuiz expects comma-separated integers here and subtracts 1 from each
                // when reading them.
                attrQuestion.SetAttribute("answer", quiz.GetAnswerString());

                // 填空题、according 題型的答案需要存成文字
                foreach (string strAnswer in quiz.m_listStrAnswer)
                {
                    XmlElement attrAnswerText = doc.CreateElement("answer_text");
                    attrQuestion.AppendChild(attrAnswerText);
                    attrAnswerText.InnerText = strAnswer;
                }
                {
                    attrQuestion.SetAttribute("cust_pos", quiz.m_bCustomPos.ToString());
                    attrQuestion.SetAttribute("posX", quiz.m_fCustomPosX.ToString());
                    attrQuestion.SetAttribute("posY", quiz.m_fCustomPosY.ToString());
                    attrQuestion.SetAttribute("direction", quiz.m_nQuizDirection.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a QuizInfo for each question child of objects and appends it to listQuiz. A
        /// missing or malformed attribute makes a Convert call throw, which stops the loop; quizzes
        /// already parsed stay in the list.
        /// </summary>
        public static void ParseXmlToQuiz(XmlElement objects, XmlDocument doc, List<QuizInfo> listQuiz)
        {
            // 注意：不要跟 method ParseXmlToQuiz()的參數 listQuiz 作搞混
            XmlNodeList qsnQuizList = objects.SelectNodes("question");
            for (int j = 0; j < qsnQuizList.Count; j++)
            {
                XmlElement eleQuiz = (XmlElement)qsnQuizList.Item(j);
                // The quiz is constructed from its time, and the other fields are assigned
                // afterwards.
                QuizInfo quiz = new QuizInfo(Convert.ToInt32(eleQuiz.GetAttribute("time")));
                quiz.m_qtQuizType = (QuizType)Convert.ToInt32(eleQuiz.GetAttribute("type"));
                quiz.m_bMultiLine = Convert.ToBoolean(eleQuiz.GetAttribute("multiline"));
                quiz.m_bCanPass = Convert.ToBoolean(eleQuiz.GetAttribute("bypass"));
                quiz.m_strQuizTitle = eleQuiz.GetAttribute("title");
                quiz.m_strQuizComment = eleQuiz.GetAttribute("comment");
                string[] asAnswerText = eleQuiz.GetAttribute("answer").Split(',');
                foreach (string token in asAnswerText)
                    quiz.m_listAnswer.Add(Convert.ToInt32(token) - 1);

                // 填空題、according 題型的答案需要轉換成文字
                {
                    XmlNodeList qsnAnswerText = eleQuiz.SelectNodes("answer_text");

                    for (int k = 0; k < qsnAnswerText.Count; k++)
                    {
                        XmlElement eleAnswerText = (XmlElement)qsnAnswerText.Item(k);
                        quiz.m_listStrAnswer.Add(eleAnswerText.InnerText);
                    }
                    // The position attributes are required: a missing one is read as "" and makes
                    // Convert throw.
                    quiz.m_bCustomPos = Convert.ToBoolean(eleQuiz.GetAttribute("cust_pos"));
                    quiz.m_fCustomPosX = Convert.ToSingle(eleQuiz.GetAttribute("posX"));
                    quiz.m_fCustomPosY = Convert.ToSingle(eleQuiz.GetAttribute("posY"));
                    quiz.m_nQuizDirection = Convert.ToInt32(eleQuiz.GetAttribute("direction"));
                    listQuiz.Add(quiz); // 注意：此處的 listQuiz 指的是 method ParseXmlToQuiz 的參數 listQuiz
                }
            }
        }

        /// <summary>
        /// Writes the shared style on objects itself and one item child per subtitle. Colours are
        /// written as "0x" followed by the ARGB value in hex; opaque red, for example, becomes
        /// 0xFFFF0000.
        /// </summary>
        public static void DumpSubTitleToXml(XmlDocument doc, List<SubTitleInfo> listSubTitle, XmlElement objects, int nFontSize, SubTitleInfo.SubTitleType subtitleType, Color clrFill, Color clrBorder, bool bForFsPlayer = false)
        {
            objects.SetAttribute("fontsize", nFontSize.ToString());
            objects.SetAttribute("type", ((int)subtitleType).ToString());
            int nARGB = clrFill.ToArgb();
            string strHex = string.Format("{0:X}", nARGB);
            objects.SetAttribute("color", "0x" + strHex);
            nARGB = clrBorder.ToArgb();
            strHex = string.Format("{0:X}", nARGB);
            objects.SetAttribute("border", "0x" + strHex);

            foreach (var subtitle in listSubTitle)
            {
                XmlElement attrItem = doc.CreateElement("item");
                objects.AppendChild(attrItem);
                attrItem.SetAttribute("begin", subtitle.m_nBeginTime.ToString());

                // For the player export, an open-ended subtitle (end -1) is written with its
                // computed draw end time instead, so the output holds a concrete end.
                if (subtitle.m_nEndTime == -1 && bForFsPlayer != false)
                    attrItem.SetAttribute("end", subtitle.m_nDrawEndTime.ToString());
                else
                    attrItem.SetAttribute("end", subtitle.m_nEndTime.ToString());

                attrItem.SetAttribute("text", subtitle.m_strText);
            }
        }

        public static void ParseXmlToSubTitle(XmlElement objects, XmlDocument doc, List<SubTitleInfo> listSubTitle, ref int nFontSize, ref SubTitleInfo.SubTitleType subtitleType, ref Color clrFill, ref Color clrBorder)
        {
            // Each style value is replaced only when its attribute exists; otherwise the caller's
            // ref value is kept.
            if (objects.Attributes["fontsize"] != null)
                nFontSize = Convert.ToInt32(objects.GetAttribute("fontsize"));
            if (objects.Attributes["type"] != null)
                subtitleType = (SubTitleInfo.SubTitleType)Convert.ToInt32(objects.GetAttribute("type"));
            if (objects.Attributes["color"] != null)
                clrFill = Color.FromArgb(Convert.ToInt32(objects.GetAttribute("color"), 16));
            if (objects.Attributes["border"] != null)
                clrBorder = Color.FromArgb(Convert.ToInt32(objects.GetAttribute("border"), 16));
            {

                XmlNodeList qsnItemList = objects.SelectNodes("item");

                for (int j = 0; j < qsnItemList.Count; j++)
                {
                    XmlElement eleItem = (XmlElement)qsnItemList.Item(j);
                    SubTitleInfo subtitle = new SubTitleInfo();
                    subtitle.m_nBeginTime = Convert.ToInt32(eleItem.GetAttribute("begin"));
                    // The end is read back as written, so -1 still marks an open-ended subtitle.
                    subtitle.m_nEndTime = Convert.ToInt32(eleItem.GetAttribute("end"));
                    subtitle.m_strText = eleItem.GetAttribute("text");
                    listSubTitle.Add(subtitle);
                }
            }
        }

        // 供給 .fsp 用，由於 .fsp 裡不存 subtitle 的 DrawEndTime，所以需要進行以下動作
        public static void UpdateSubTitleDrawEndTime(List<SubTitleInfo> listSubTitle, XmlDocument doc)
        {
            List<int> listSegBegin = new List<int>();
            // Segment start times in ms, taken from the pos element of each child under
            // project/index; children without a numeric pos are skipped through the catch.
            XmlNode ndIndex = doc.DocumentElement.SelectSingleNode("project/index");
            for (int j = 0; j < ndIndex.ChildNodes.Count; j++)
            {
                try
                {
                    int nSegPosInMs = Convert.ToInt32(ndIndex.ChildNodes[j]["pos"].InnerText);
                    listSegBegin.Add(nSegPosInMs);
                }
                catch { }
            }

            // Consecutive starts bound the segments: with starts 0, 5000 and 9000, the segments
            // are [0,5000) and [5000,9000).
            for (int i = 0; i < listSegBegin.Count - 1; i++)
            {
                int nSegBegin = listSegBegin[i];
                int nSegEnd = listSegBegin[i + 1];
                for (int j = 0; j < listSubTitle.Count; j++)
                {
                    SubTitleInfo s = listSubTitle[j];
                    // The break below relies on listSubTitle being sorted by begin time, and the
                    // open-ended case looks only at the next entry.
                    if (nSegBegin <= s.m_nBeginTime && s.m_nBeginTime < nSegEnd)
                    {
                        // An explicit end is used as is. An open-ended subtitle is drawn for at
                        // most 2000 ms and is cut short by the segment end or the next subtitle's
                        // start. Example: begin 4000 in [0,5000) with the next at 7000 gives
                        // min(5000, 6000) = 5000.
                        if (s.m_nEndTime != -1)
                            s.m_nDrawEndTime = s.m_nEndTime;
                        else if (j == listSubTitle.Count - 1 || listSubTitle[j + 1].m_nBeginTime >= nSegEnd)
                            s.m_nDrawEndTime = Math.Min(nSegEnd, s.m_nBeginTime + 2000);
                        else
                        {
                            // Example: begin 1000 with the next subtitle at 2500 in the same
                            // segment gives min(2500, 3000) = 2500.
                            SubTitleInfo ssNext = listSubTitle[j + 1];
                            s.m_nDrawEndTime = Math.Min(ssNext.m_nBeginTime, s.m_nBeginTime + 2000);
                        }
                    }
                    if (s.m_nBeginTime >= nSegEnd)
                        break;
                }
            }
        }

        public static void ModifySubTitleForRemoveSeg(List<SubTitleInfo> listSubTitle, int nRemoveSegBegin, int nRemoveSegEnd)
        {
            // Minus the cut length: cutting [2000,5000) gives -3000.
            int nOffset = -(nRemoveSegEnd - nRemoveSegBegin);
            // The loop runs backward, so Remove does not shift entries that are still to be
            // visited.
            for (int i = listSubTitle.Count - 1; i >= 0; i--)
            {
                SubTitleInfo s = listSubTitle[i];

                // Subtitles wholly inside the cut are removed; those spanning it shrink by the
                // cut's length. An open-ended one (end -1) is removed when it begins inside the cut.
                if (nRemoveSegBegin <= s.m_nBeginTime && s.m_nEndTime <= nRemoveSegEnd && s.m_nBeginTime < nRemoveSegEnd)
                    listSubTitle.Remove(s);
                else if (s.m_nBeginTime < nRemoveSegBegin && nRemoveSegEnd < s.m_nEndTime)
                    s.m_nEndTime += nOffset;
                else if (s.m_nBeginTime < nRemoveSegBegin && nRemoveSegBegin < s.m_nEndTime)
                    s.m_nEndTime = nRemoveSegBegin;
                else if (s.m_nBeginTime < nRemoveSegEnd && nRemoveSegEnd < s.m_nEndTime)
                {
                    // A subtitle that starts inside the cut and ends after it moves to the cut
                    // start. Example: 3000 to 8000 with cut [2000,5000) becomes 2000 to 5000.
                    s.m_nBeginTime = nRemoveSegEnd;
                    s.m_nBeginTime += nOffset;
                    s.m_nEndTime += nOffset;
                }
                else if (s.m_nBeginTime >= nRemoveSegEnd)
                {
                    // Subtitles after the cut move earlier by its length, and an end of -1 is kept
                    // as the open-ended marker.
                    s.m_nBeginTime += nOffset;
                    if (s.m_nEndTime != -1)
                        s.m_nEndTime += nOffset;
                }
            }
        }
    }
}
