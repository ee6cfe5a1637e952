using System;

namespace PowerCam
{
    /// <summary>
    /// One chapter (index) of the project: its title, timeline position in ms and record date.
    /// An index that carries a url instead of a timeline position has Pos -1. PosEnd and Length
    /// are the texts of the chapter grid's columns. Text fields start as "" because the project
    /// file writer trims them and compares them with "".
    /// </summary>
    public class FspIndex
    {
        public string Title = "";
        public int Pos;
        public string PosEnd = "";
        public string RecDate = "";
        public string Url = "";
        public string Length = "";
        public string Size = "";
        public bool Selected;

        public FspIndex()
        {
        }

        /// <summary>
        /// Arguments in the order of ProjectFsp.AddIndex(title, pos, date, url, len).
        /// </summary>
        public FspIndex(string strTitle, int nPos, string strRecDate, string strUrl, string strLength)
        {
            Title = strTitle;
            Pos = nPos;
            RecDate = strRecDate;
            Url = strUrl;
            Length = strLength;
        }
    }
}
