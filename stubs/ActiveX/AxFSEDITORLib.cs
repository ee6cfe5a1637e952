// Stand-in for AxFSEDITORLib, the aximp wrapper of the maker's editor ActiveX control (Editor). Its one user,
// frmMp3.SplitFile, is called by nothing (fs2mp3 goes through SplitAndConvertFile), so the wrapper keeps only the
// members frmMp3 compiles against and splits nothing. Like the player, the wrapper is a plain Control with
// ISupportInitialize and OcxState, since Mono's AxHost cannot create a window off Windows.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxFSEDITORLib
{
    public class AxEditor : Control, ISupportInitialize
    {
        public event EventHandler OnSplitFinished
        {
            add { }
            remove { }
        }

        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public int SplitFrameTime
        {
            get { return 0; }
        }

        public void Split(string projectFile, string splitListFile)
        {
        }

        public void CancelSplit()
        {
        }
    }
}
