using System;
using System.Collections.Generic;
using System.Text;

namespace PowerCam
{
    /// <summary>
    /// Kind of a quiz question, stored in the project as its int value.
    /// </summary>
    public enum QuizType
    {
        SingleChoice = 0,
        MultiChoice = 1
    }

    /// <summary>
    /// One quiz question shown at m_nQuizTime (ms). m_listStrAnswer holds the option texts,
    /// m_listAnswer the 0-based indices of the right options.
    /// </summary>
    public class QuizInfo
    {
        public QuizType m_qtQuizType;
        public int m_nQuizTime;
        public bool m_bMultiLine;
        public bool m_bCanPass;
        public string m_strQuizTitle = "";
        public string m_strQuizComment = "";
        public List<int> m_listAnswer;
        public List<string> m_listStrAnswer;
        public bool m_bCustomPos;
        public float m_fCustomPosX;
        public float m_fCustomPosY;
        public int m_nQuizDirection;

        public QuizInfo(int nQuizTime)
        {
            m_nQuizTime = nQuizTime;
            m_listAnswer = new List<int>();
            m_listStrAnswer = new List<string>();
        }

        /// <summary>
        /// Copy for undo/redo snapshots: the lists are copied too, so the copy shares nothing.
        /// </summary>
        public QuizInfo(QuizInfo src)
        {
            m_qtQuizType = src.m_qtQuizType;
            m_nQuizTime = src.m_nQuizTime;
            m_bMultiLine = src.m_bMultiLine;
            m_bCanPass = src.m_bCanPass;
            m_strQuizTitle = src.m_strQuizTitle;
            m_strQuizComment = src.m_strQuizComment;
            m_listAnswer = new List<int>(src.m_listAnswer);
            m_listStrAnswer = new List<string>(src.m_listStrAnswer);
            m_bCustomPos = src.m_bCustomPos;
            m_fCustomPosX = src.m_fCustomPosX;
            m_fCustomPosY = src.m_fCustomPosY;
            m_nQuizDirection = src.m_nQuizDirection;
        }

        /// <summary>
        /// The right options as comma-separated 1-based indices, e.g. answers {0, 2} give "1,3".
        /// Helper.ParseXmlToQuiz reads this form back.
        /// </summary>
        public string GetAnswerString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_listAnswer.Count; i++)
            {
                if (i > 0)
                    sb.Append(",");
                sb.Append((m_listAnswer[i] + 1).ToString());
            }
            return sb.ToString();
        }

        public string GetTitle()
        {
            return m_strQuizTitle;
        }

        public string GetComment()
        {
            return m_strQuizComment;
        }
    }
}
