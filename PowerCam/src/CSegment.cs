using System;

namespace PowerCam
{
    /// <summary>
    /// A removed time range [m_nBeginSeg, m_nEndSeg) of the source, in ms. A value type: CGrid
    /// fills a default(CSegment) field by field.
    /// </summary>
    public struct CSegment
    {
        public int m_nBeginSeg;
        public int m_nEndSeg;
    }
}
