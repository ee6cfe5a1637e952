/*
 * Writes quizzes and subtitles into a project XML document through the helper routines, parses
 * them back and compares the values field by field, then checks how subtitles are moved or dropped
 * when a span is cut out of the timeline. Each round trip uses one empty element as both the
 * target of the dump call and the source of the parse call, so the parse sees only what the dump
 * wrote.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Xunit;

namespace PowerCam.Tests
{
    public class HelperTests
    {
        // Quiz and subtitle nodes are written to the project XML and parsed back.
        [Fact]
        public void QuizAndSubtitleXmlRoundTrip()
        {
            XmlDocument doc = new XmlDocument();
            // The empty quiz and subtitle elements are the containers that the dump calls fill and
            // the parse calls read back.
            doc.LoadXml("<powercam><project><quiz/><subtitle/></project></powercam>");
            XmlElement eleQuiz = (XmlElement)doc.SelectSingleNode("powercam/project/quiz");
            XmlElement eleSub = (XmlElement)doc.SelectSingleNode("powercam/project/subtitle");

            // The constructor argument is the quiz time, as the later check on m_nQuizTime against
            // 4200 shows.
            QuizInfo quiz = new QuizInfo(4200);
            quiz.m_qtQuizType = QuizType.MultiChoice;
            quiz.m_bCanPass = true;
            quiz.m_strQuizTitle = "Which are primes?";
            quiz.m_listStrAnswer.AddRange(new[] { "2", "4", "5" });
            // The answers are indices into m_listStrAnswer, so 0 and 2 pick "2" and "5".
            quiz.m_listAnswer.AddRange(new[] { 0, 2 });
            quiz.m_bCustomPos = true;
            quiz.m_fCustomPosX = 0.25f;
            quiz.m_nQuizDirection = 1;
            // The second quiz sets nothing but one answer, so the round trip is also checked for a
            // quiz left mostly at its defaults.
            Helper.DumpQuizToXml(doc, new List<QuizInfo> { quiz, new QuizInfo(9000) { m_listAnswer = { 1 } } }, eleQuiz);

            List<QuizInfo> listQuiz = new List<QuizInfo>();
            Helper.ParseXmlToQuiz(eleQuiz, doc, listQuiz);
            Assert.Equal(2, listQuiz.Count);
            QuizInfo q = listQuiz[0];
            Assert.Equal(new object[] { QuizType.MultiChoice, 4200, true, "Which are primes?", 0.25f, 1 },
                new object[] { q.m_qtQuizType, q.m_nQuizTime, q.m_bCanPass, q.m_strQuizTitle, q.m_fCustomPosX, q.m_nQuizDirection });
            Assert.Equal(new[] { 0, 2 }, q.m_listAnswer);
            Assert.Equal(new[] { "2", "4", "5" }, q.m_listStrAnswer);
            Assert.Equal(new[] { 1 }, listQuiz[1].m_listAnswer);

            // An open-ended subtitle goes to the player with the end worked out for it.
            List<SubTitleInfo> listSub = new List<SubTitleInfo>
            {
                new SubTitleInfo { m_nBeginTime = 0, m_nEndTime = 1500, m_strText = "Hello" },
                new SubTitleInfo { m_nBeginTime = 2000, m_nEndTime = -1, m_nDrawEndTime = 4000, m_strText = "& goodbye" },
            };
            // The border colour has alpha 128 and is compared through ToArgb, so its alpha must
            // survive the XML as well. The second subtitle's end of -1 is expected back as its
            // m_nDrawEndTime, 4000.
            Helper.DumpSubTitleToXml(doc, listSub, eleSub, 18, (SubTitleInfo.SubTitleType)1, Color.Yellow, Color.FromArgb(128, 0, 0, 255), true);

            List<SubTitleInfo> listBack = new List<SubTitleInfo>();
            int nFontSize = 0;
            SubTitleInfo.SubTitleType type = 0;
            Color clrFill = Color.Empty, clrBorder = Color.Empty;
            // The ref values start empty, so matching values can only have come from the XML.
            Helper.ParseXmlToSubTitle(eleSub, doc, listBack, ref nFontSize, ref type, ref clrFill, ref clrBorder);
            Assert.Equal(new object[] { 18, 1, Color.Yellow.ToArgb(), Color.FromArgb(128, 0, 0, 255).ToArgb() },
                new object[] { nFontSize, (int)type, clrFill.ToArgb(), clrBorder.ToArgb() });
            Assert.Equal(new[] { "0-1500 Hello", "2000-4000 & goodbye" },
                listBack.ConvertAll(s => s.m_nBeginTime + "-" + s.m_nEndTime + " " + s.m_strText));
        }

        // Cutting 5000-8000 out of the timeline fixes every subtitle it touches.
        [Fact]
        public void CutSegmentFixesSubtitles()
        {
            List<SubTitleInfo> listSub = new List<SubTitleInfo>();
            // An end of -1 is an open-ended subtitle.
            foreach (int[] be in new[] { new[] { 1000, 2000 }, new[] { 4000, 6000 }, new[] { 4500, 9000 }, new[] { 6000, 7000 },
                                         new[] { 6500, -1 }, new[] { 7000, 9000 }, new[] { 9000, -1 }, new[] { 10000, 11000 } })
                listSub.Add(new SubTitleInfo { m_nBeginTime = be[0], m_nEndTime = be[1] });

            // The cut is 3000 ms long. Subtitles before 5000 stay as they are, an end inside the
            // cut is clipped to 5000, and times after 8000 move back 3000 (4500-9000 becomes
            // 4500-6000, 10000-11000 becomes 7000-8000). A begin inside the cut moves to 5000
            // (7000-9000 becomes 5000-6000). 6000-7000 and the open-ended 6500 lie wholly inside
            // the cut and are dropped, so eight entries become six.
            Helper.ModifySubTitleForRemoveSeg(listSub, 5000, 8000);
            Assert.Equal(new[] { "1000-2000", "4000-5000", "4500-6000", "5000-6000", "6000--1", "7000-8000" },
                listSub.ConvertAll(s => s.m_nBeginTime + "-" + s.m_nEndTime));
        }
    }
}
