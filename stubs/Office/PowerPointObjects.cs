// Stand-in for PowerPoint itself: the working objects behind the PIA interfaces of PowerPoint.cs.
// A presentation is a text file on disk, one slide title a line (an empty line is a slide without a title);
// FullName is its path. A slide show is a window showing the current slide's title. Application events are raised
// the way PowerPoint raises them: on the UI thread, after the call that caused them has returned, so they are
// posted through a window of this thread and need its message loop (Application.Run or DoEvents).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// The PowerPoint application. Create it on the UI thread. The host sets Version ("14.0" by default) and HWND
    /// (its main window) and opens presentations through Presentations.Open.
    /// </summary>
    public class ApplicationClass : Application
    {
        private Control m_ctlPost = new Control();
        private CCommandBars m_commandBars = new CCommandBars();
        internal CPresentations m_presentations;
        internal CSlideShowWindows m_showWindows = new CSlideShowWindows();
        internal CPresentation m_activePres;

        public event EApplication_WindowActivateEventHandler WindowActivate;
        public event EApplication_SlideShowBeginEventHandler SlideShowBegin;
        public event EApplication_SlideShowNextSlideEventHandler SlideShowNextSlide;
        public event EApplication_SlideShowEndEventHandler SlideShowEnd;
        public event EApplication_PresentationCloseEventHandler PresentationClose;
        public event EApplication_PresentationOpenEventHandler PresentationOpen;

        public ApplicationClass()
        {
            m_presentations = new CPresentations(this);
            IntPtr hWnd = m_ctlPost.Handle;
        }

        public string Version { get; set; } = "14.0";

        /// <summary>
        /// Settable here and 0 until the host sets it; PowerPoint's Application.HWND is read-only
        /// and always gives PowerPoint's own main window.
        /// </summary>
        public int HWND { get; set; }

        public Presentations Presentations
        {
            get { return m_presentations; }
        }

        public Presentation ActivePresentation
        {
            get
            {
                if (m_activePres == null)
                {
                    throw new COMException("No presentation is currently open.");
                }
                return m_activePres;
            }
        }

        public DocumentWindow ActiveWindow
        {
            get { return ((CPresentation)ActivePresentation).m_window; }
        }

        public SlideShowWindows SlideShowWindows
        {
            get { return m_showWindows; }
        }

        public CommandBars CommandBars
        {
            get { return m_commandBars; }
        }

        internal void Post(Action action)
        {
            m_ctlPost.BeginInvoke((MethodInvoker)delegate
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // PowerPoint ignores a failing event handler of an add-in.
                    Console.Error.WriteLine("PowerPoint event handler failed: " + e);
                }
            });
        }

        internal void RaiseWindowActivate(CPresentation pres)
        {
            Post(() => { if (WindowActivate != null) WindowActivate(pres, pres.m_window); });
        }

        internal void RaisePresentationOpen(CPresentation pres)
        {
            Post(() => { if (PresentationOpen != null) PresentationOpen(pres); });
        }

        internal void RaisePresentationCloseNow(CPresentation pres)
        {
            if (PresentationClose != null)
            {
                PresentationClose(pres);
            }
        }

        internal void RaiseSlideShowBegin(CSlideShowWindow wn)
        {
            Post(() => { if (SlideShowBegin != null) SlideShowBegin(wn); });
        }

        internal void RaiseSlideShowNextSlide(CSlideShowWindow wn)
        {
            Post(() => { if (SlideShowNextSlide != null && !wn.m_bClosed) SlideShowNextSlide(wn); });
        }

        internal void RaiseSlideShowEndNow(CPresentation pres)
        {
            if (SlideShowEnd != null)
            {
                SlideShowEnd(pres);
            }
        }
    }

    internal class CPresentations : Presentations
    {
        private ApplicationClass m_app;
        internal List<CPresentation> m_list = new List<CPresentation>();

        public CPresentations(ApplicationClass app)
        {
            m_app = app;
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public Presentation this[object Index]
        {
            get
            {
                // Only an integer index is accepted here; PowerPoint's Presentations also takes a
                // presentation's name, which throws ArgumentException in this stub.
                if (!(Index is int) || (int)Index < 1 || (int)Index > m_list.Count)
                {
                    throw new ArgumentException("Presentations.Item : Integer out of range.");
                }
                return m_list[(int)Index - 1];
            }
        }

        /// <summary>
        /// Reads the presentation's slides from the file, makes it the active one with its first slide selected,
        /// and raises PresentationOpen and WindowActivate.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            // A missing or unreadable file throws the System.IO exception of File.ReadAllLines
            // rather than PowerPoint's COMException. ReadOnly, Untitled and WithWindow are
            // ignored, so every presentation gets a document window here, even with WithWindow
            // msoFalse.
            CPresentation pres = new CPresentation(m_app, Path.GetFullPath(FileName), File.ReadAllLines(FileName));
            m_list.Add(pres);
            m_app.m_activePres = pres;
            if (pres.m_listSlides.Count > 0)
            {
                pres.m_window.m_listSelected.Add(1);
            }
            m_app.RaisePresentationOpen(pres);
            m_app.RaiseWindowActivate(pres);
            return pres;
        }
    }

    internal class CPresentation : Presentation
    {
        internal ApplicationClass m_app;
        internal List<CSlide> m_listSlides = new List<CSlide>();
        internal CDocumentWindow m_window;
        internal CSlideShowWindow m_showWindow;
        private string m_strFullName;
        private CPageSetup m_pageSetup;
        private CSlideShowSettings m_showSettings;
        private CDocumentProperties m_properties = new CDocumentProperties();
        private MsoTriState m_saved = MsoTriState.msoTrue;

        public CPresentation(ApplicationClass app, string strFullName, string[] aryTitles)
        {
            m_app = app;
            m_strFullName = strFullName;
            m_window = new CDocumentWindow(this);
            m_pageSetup = new CPageSetup(this);
            m_showSettings = new CSlideShowSettings(this);
            foreach (string strTitle in aryTitles)
            {
                m_listSlides.Add(new CSlide(this, strTitle.Trim()));
            }
        }

        internal void Changed()
        {
            m_saved = MsoTriState.msoFalse;
        }

        public string FullName
        {
            get { return m_strFullName; }
        }

        public MsoTriState Saved
        {
            get { return m_saved; }
            set { m_saved = (value == MsoTriState.msoFalse) ? MsoTriState.msoFalse : MsoTriState.msoTrue; }
        }

        public Slides Slides
        {
            get { return new CSlides(this); }
        }

        public PageSetup PageSetup
        {
            get { return m_pageSetup; }
        }

        public SlideShowSettings SlideShowSettings
        {
            get { return m_showSettings; }
        }

        public SlideShowWindow SlideShowWindow
        {
            get
            {
                if (m_showWindow == null)
                {
                    throw new COMException("Invalid request. There is currently no slide show.");
                }
                return m_showWindow;
            }
        }

        public dynamic BuiltInDocumentProperties
        {
            get { return m_properties; }
        }

        /// <summary>
        /// Writes the slide titles, one a line, in the file FileName, which becomes the presentation's FullName.
        /// </summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed)
        {
            List<string> listTitles = m_listSlides.ConvertAll(s => s.m_strTitle);
            // FileFormat and EmbedTrueTypeFonts are ignored, so ppSaveAsPNG writes this same text
            // file where PowerPoint writes slide images. A title that holds a line break is
            // written as two lines and so reopens as two slides.
            File.WriteAllLines(FileName, listTitles.ToArray());
            m_strFullName = Path.GetFullPath(FileName);
            m_saved = MsoTriState.msoTrue;
        }

        /// <summary>
        /// Ends the presentation's slide show, raises PresentationClose while the presentation is still open, then
        /// closes it.
        /// </summary>
        public void Close()
        {
            // In PowerPoint the presentation is gone once Close returns. Here all of the closing
            // waits for the message loop: until then the presentation still counts in
            // Presentations and may still be ActivePresentation.
            m_app.Post(() =>
            {
                if (m_showWindow != null)
                {
                    m_showWindow.End();
                }
                try
                {
                    m_app.RaisePresentationCloseNow(this);
                }
                finally
                {
                    m_app.m_presentations.m_list.Remove(this);
                    if (m_app.m_activePres == this)
                    {
                        int nCount = m_app.m_presentations.m_list.Count;
                        m_app.m_activePres = (nCount > 0) ? m_app.m_presentations.m_list[nCount - 1] : null;
                    }
                }
            });
        }
    }

    /// <summary>
    /// Built-in document properties, read by name as through IDispatch (names and members are not case-sensitive).
    /// The text-file presentation stores none, so a property's Value throws until it is set.
    /// </summary>
    internal class CDocumentProperties : DynamicObject
    {
        /// <summary>
        /// Only these names are known; PowerPoint also has built-in properties such as "Creation
        /// Date", "Last Save Time" and "Number of Slides", which throw ArgumentException here.
        /// </summary>
        private static readonly string[] s_aryNames = { "Title", "Subject", "Author", "Keywords", "Comments", "Template", "Last Author",
            "Revision Number", "Application Name", "Category", "Format", "Manager", "Company" };
        private Dictionary<string, CDocumentProperty> m_dicProps = new Dictionary<string, CDocumentProperty>(StringComparer.OrdinalIgnoreCase);

        public CDocumentProperties()
        {
            foreach (string strName in s_aryNames)
            {
                m_dicProps[strName] = new CDocumentProperty(strName);
            }
        }

        /// <summary>
        /// Only a name works as the index; PowerPoint's DocumentProperties also takes a number,
        /// which throws here.
        /// </summary>
        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            CDocumentProperty prop;
            if (indexes.Length != 1 || !(indexes[0] is string) || !m_dicProps.TryGetValue((string)indexes[0], out prop))
            {
                throw new ArgumentException("Value does not fall within the expected range.");
            }
            result = prop;
            return true;
        }
    }

    internal class CDocumentProperty : DynamicObject
    {
        private string m_strName;
        private object m_value;

        public CDocumentProperty(string strName)
        {
            m_strName = strName;
        }

        /// <summary>
        /// Only Value is bound; any other member, such as Name or Type, which Office's
        /// DocumentProperty has, returns false here and so fails with a binder exception.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (string.Compare(binder.Name, "Value", true) == 0)
            {
                if (m_value == null)
                {
                    throw new COMException("The property '" + m_strName + "' has no value.");
                }
                result = m_value;
                return true;
            }
            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (string.Compare(binder.Name, "Value", true) != 0)
            {
                return false;
            }
            m_value = value;
            return true;
        }
    }

    internal class CSlides : Slides
    {
        private CPresentation m_pres;

        public CSlides(CPresentation pres)
        {
            m_pres = pres;
        }

        public int Count
        {
            get { return m_pres.m_listSlides.Count; }
        }

        public Slide this[object Index]
        {
            get
            {
                if (!(Index is int) || (int)Index < 1 || (int)Index > m_pres.m_listSlides.Count)
                {
                    throw new ArgumentException("Slides (unknown member) : Integer out of range.");
                }
                return m_pres.m_listSlides[(int)Index - 1];
            }
        }

        /// <summary>
        /// The slides of Index, one slide number or an array of them.
        /// </summary>
        public SlideRange Range(object Index)
        {
            // Only an int or an int[] is taken; slide names, which PowerPoint's Slides.Range also
            // accepts, throw ArgumentException here.
            int[] aryIndex = (Index is int) ? new int[] { (int)Index } : Index as int[];
            if (aryIndex == null || Array.Exists(aryIndex, i => i < 1 || i > Count))
            {
                throw new ArgumentException("Slides.Range : Integer out of range.");
            }
            return new CSlideRange(m_pres, new List<int>(aryIndex));
        }
    }

    internal class CSlide : Slide
    {
        internal CPresentation m_pres;
        internal string m_strTitle;
        private CShapes m_shapes;
        private CSlideShowTransition m_transition;

        public CSlide(CPresentation pres, string strTitle)
        {
            m_pres = pres;
            m_strTitle = strTitle;
            m_shapes = new CShapes(this);
            m_transition = new CSlideShowTransition(pres);
        }

        public int SlideIndex
        {
            get { return m_pres.m_listSlides.IndexOf(this) + 1; }
        }

        public Shapes Shapes
        {
            get { return m_shapes; }
        }

        public Master Master
        {
            get { return new CMaster(m_pres); }
        }

        public SlideShowTransition SlideShowTransition
        {
            get { return m_transition; }
        }

        /// <summary>
        /// Selects this slide, and only this one, in the presentation's document window.
        /// </summary>
        public void Select()
        {
            m_pres.m_window.m_listSelected = new List<int> { SlideIndex };
        }

        internal void Draw(Graphics g, Rectangle rc, Color clrBack, Color clrText)
        {
            g.Clear(clrBack);
            string strText = (m_strTitle != "") ? m_strTitle : "Slide " + SlideIndex;
            using (System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSansSerif, Math.Max(8, rc.Height / 12), GraphicsUnit.Pixel))
            using (Brush brush = new SolidBrush(clrText))
            using (StringFormat fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(strText, font, brush, rc, fmt);
            }
        }
    }

    internal class CMaster : Master
    {
        private CPresentation m_pres;

        public CMaster(CPresentation pres)
        {
            m_pres = pres;
        }

        public float Height
        {
            get { return m_pres.PageSetup.SlideHeight; }
        }
    }

    /// <summary>
    /// Slide size in points; 4:3 (720 x 540) as in a new presentation.
    /// </summary>
    internal class CPageSetup : PageSetup
    {
        private CPresentation m_pres;
        private float m_fWidth = 720;
        private float m_fHeight = 540;

        public CPageSetup(CPresentation pres)
        {
            m_pres = pres;
        }

        public float SlideWidth
        {
            get { return m_fWidth; }
            set { m_fWidth = value; m_pres.Changed(); }
        }

        public float SlideHeight
        {
            get { return m_fHeight; }
            set { m_fHeight = value; m_pres.Changed(); }
        }
    }

    internal class CSlideShowTransition : SlideShowTransition
    {
        private CPresentation m_pres;
        private PpEntryEffect m_effect = PpEntryEffect.ppEffectNone;
        private float m_fDuration = 0;

        public CSlideShowTransition(CPresentation pres)
        {
            m_pres = pres;
        }

        public PpEntryEffect EntryEffect
        {
            get { return m_effect; }
            // EntryEffect and Duration are only stored: the show window switches slides without
            // any transition, unlike PowerPoint.
            set { m_effect = value; m_pres.Changed(); }
        }

        public float Duration
        {
            get { return m_fDuration; }
            set { m_fDuration = value; m_pres.Changed(); }
        }
    }

    /// <summary>
    /// A slide with a title line has one shape, its title placeholder; a slide without one has no shapes.
    /// </summary>
    internal class CShapes : Shapes
    {
        private CSlide m_slide;
        private CShape m_title;

        public CShapes(CSlide slide)
        {
            m_slide = slide;
            m_title = new CShape(slide);
        }

        private List<CShape> List
        {
            get { return (m_slide.m_strTitle != "") ? new List<CShape> { m_title } : new List<CShape>(); }
        }

        public int Count
        {
            get { return List.Count; }
        }

        public MsoTriState HasTitle
        {
            get { return (List.Count > 0) ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }

        public Shape Title
        {
            get
            {
                if (List.Count == 0)
                {
                    throw new COMException("Shapes.Title : This slide has no title.");
                }
                return m_title;
            }
        }

        public Shape this[object Index]
        {
            get
            {
                if (!(Index is int) || (int)Index < 1 || (int)Index > List.Count)
                {
                    throw new ArgumentException("Shapes (unknown member) : Integer out of range.");
                }
                return List[(int)Index - 1];
            }
        }
    }

    /// <summary>
    /// The title placeholder: 44 pt text near the top of the slide, as in PowerPoint's title layout.
    /// </summary>
    internal class CShape : Shape, TextFrame, TextRange, Font
    {
        private CSlide m_slide;
        /// <summary>
        /// BoundTop stays at this value whatever the text or font size; in PowerPoint it follows
        /// the placeholder's position and its text.
        /// </summary>
        private readonly float m_fTop = 21.6f;
        private float m_fSize = 44;

        public CShape(CSlide slide)
        {
            m_slide = slide;
        }

        public MsoTriState HasTextFrame
        {
            get { return MsoTriState.msoTrue; }
        }

        public TextFrame TextFrame
        {
            get { return this; }
        }

        public MsoTriState HasText
        {
            get { return (m_slide.m_strTitle != "") ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }

        public TextRange TextRange
        {
            get { return this; }
        }

        public string Text
        {
            get { return m_slide.m_strTitle; }
            // Setting "" here removes the title shape itself, so Shapes.Count drops to 0 and
            // HasTitle becomes msoFalse; in PowerPoint an emptied title placeholder stays on the
            // slide.
            set { m_slide.m_strTitle = value; m_slide.m_pres.Changed(); }
        }

        public float BoundTop
        {
            get { return m_fTop; }
        }

        public Font Font
        {
            get { return this; }
        }

        public float Size
        {
            get { return m_fSize; }
            set { m_fSize = value; m_slide.m_pres.Changed(); }
        }
    }

    internal class CDocumentWindow : DocumentWindow, Selection
    {
        private CPresentation m_pres;
        /// <summary>
        /// Indexes of the selected slides, as the slide pane can select several.
        /// </summary>
        internal List<int> m_listSelected = new List<int>();

        public CDocumentWindow(CPresentation pres)
        {
            m_pres = pres;
        }

        public Selection Selection
        {
            get { return this; }
        }

        public SlideRange SlideRange
        {
            get { return new CSlideRange(m_pres, m_listSelected); }
        }

        /// <summary>
        /// Makes this the active window (raising WindowActivate when another one was active) and brings the
        /// application window forward.
        /// </summary>
        public void Activate()
        {
            if (m_pres.m_app.m_activePres != m_pres)
            {
                m_pres.m_app.m_activePres = m_pres;
                m_pres.m_app.RaiseWindowActivate(m_pres);
            }
            Form frm = Control.FromHandle(new IntPtr(m_pres.m_app.HWND)) as Form;
            if (frm != null)
            {
                frm.Activate();
            }
        }
    }

    internal class CSlideRange : SlideRange
    {
        private CPresentation m_pres;
        private List<int> m_listIndex;

        public CSlideRange(CPresentation pres, List<int> listIndex)
        {
            m_pres = pres;
            m_listIndex = listIndex;
        }

        public int Count
        {
            get { return m_listIndex.Count; }
        }

        public int SlideIndex
        {
            get
            {
                if (m_listIndex.Count != 1)
                {
                    throw new COMException("SlideRange.SlideIndex : This member can only be accessed for a single slide.");
                }
                return m_listIndex[0];
            }
        }

        /// <summary>
        /// Makes these slides the selection of the presentation's document window.
        /// </summary>
        public void Select()
        {
            m_pres.m_window.m_listSelected = new List<int>(m_listIndex);
        }
    }

    internal class CSlideShowSettings : SlideShowSettings
    {
        private CPresentation m_pres;

        public CSlideShowSettings(CPresentation pres)
        {
            m_pres = pres;
        }

        public PpSlideShowType ShowType { get; set; } = PpSlideShowType.ppShowTypeSpeaker;

        /// <summary>
        /// Starts the show at the first slide: opens its window and raises SlideShowBegin, then SlideShowNextSlide.
        /// While the presentation's show runs, returns that show's window.
        /// </summary>
        public SlideShowWindow Run()
        {
            if (m_pres.m_showWindow != null)
            {
                return m_pres.m_showWindow;
            }
            if (m_pres.m_listSlides.Count == 0)
            {
                throw new COMException("SlideShowSettings.Run : The presentation has no slides.");
            }
            CSlideShowWindow wn = new CSlideShowWindow(m_pres);
            m_pres.m_showWindow = wn;
            m_pres.m_app.m_showWindows.m_list.Add(wn);
            wn.m_form.Show();
            m_pres.m_app.RaiseSlideShowBegin(wn);
            m_pres.m_app.RaiseSlideShowNextSlide(wn);
            return wn;
        }
    }

    internal class CSlideShowWindows : SlideShowWindows
    {
        internal List<CSlideShowWindow> m_list = new List<CSlideShowWindow>();

        public int Count
        {
            get { return m_list.Count; }
        }

        public SlideShowWindow this[int Index]
        {
            get
            {
                if (Index < 1 || Index > m_list.Count)
                {
                    throw new ArgumentException("SlideShowWindows.Item : Integer out of range.");
                }
                return m_list[Index - 1];
            }
        }
    }

    /// <summary>
    /// The show window with its view. It shows the current slide's title; mouse click, Space, Enter, Right, Down,
    /// PageDown and N go on, Left, Up, PageUp, Backspace and P go back, Esc ends the show. Going on from the last
    /// slide ends the show. Once ended, the window and its view refuse every call.
    /// </summary>
    internal class CSlideShowWindow : SlideShowWindow, SlideShowView, ColorFormat
    {
        private CPresentation m_pres;
        internal Form m_form;
        internal bool m_bClosed = false;
        private bool m_bEnding = false;
        private int m_nPosition = 1;
        private PpSlideShowState m_state = PpSlideShowState.ppSlideShowRunning;
        private PpSlideShowPointerType m_pointerType = PpSlideShowPointerType.ppSlideShowPointerAutoArrow;
        private int m_nPointerRGB = 255;

        public CSlideShowWindow(CPresentation pres)
        {
            m_pres = pres;
            Rectangle rcScreen = Screen.PrimaryScreen.Bounds;
            m_form = new Form();
            m_form.Text = "PowerPoint Slide Show - " + Path.GetFileName(pres.FullName);
            m_form.FormBorderStyle = FormBorderStyle.None;
            m_form.ShowInTaskbar = false;
            m_form.StartPosition = FormStartPosition.Manual;
            // The window is sized to the slide at 96 pixels an inch, capped at the primary screen,
            // whatever SlideShowSettings.ShowType says; PowerPoint's speaker show fills the whole
            // screen.
            m_form.Bounds = new Rectangle(rcScreen.Location, new Size(Math.Min(rcScreen.Width, (int)(pres.PageSetup.SlideWidth * 96 / 72)),
                Math.Min(rcScreen.Height, (int)(pres.PageSetup.SlideHeight * 96 / 72))));
            m_form.KeyPreview = true;
            m_form.Paint += (s, e) => m_pres.m_listSlides[m_nPosition - 1].Draw(e.Graphics, m_form.ClientRectangle, Color.Black, Color.White);
            m_form.MouseClick += (s, e) => { if (e.Button == MouseButtons.Left && !m_bClosed) Next(); };
            m_form.KeyDown += Form_KeyDown;
            m_form.FormClosing += (s, e) => { if (!m_bClosed) { e.Cancel = true; Exit(); } };
            m_form.HandleCreated += (s, e) => SetScreenClass(m_form.Handle);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XClassHint
        {
            public string res_name;
            public string res_class;
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr display);

        [DllImport("libX11")]
        private static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int nChildren);

        [DllImport("libX11")]
        private static extern int XSetClassHint(IntPtr display, IntPtr w, ref XClassHint hint);

        [DllImport("libX11")]
        private static extern int XFree(IntPtr data);

        [DllImport("libX11")]
        private static extern int XFlush(IntPtr display);

        private static IntPtr s_display = IntPtr.Zero;

        /// <summary>
        /// Gives the show's top-level X window (the parent of the form's client window) PowerPoint's show window
        /// class, "screenClass", as its WM_CLASS. Without X (or libX11) nothing is done.
        /// </summary>
        private static void SetScreenClass(IntPtr hWnd)
        {
            try
            {
                if (s_display == IntPtr.Zero)
                {
                    s_display = XOpenDisplay(IntPtr.Zero);
                }
                IntPtr root, parent, children;
                int nChildren;
                if (s_display == IntPtr.Zero || XQueryTree(s_display, hWnd, out root, out parent, out children, out nChildren) == 0)
                {
                    return;
                }
                if (children != IntPtr.Zero)
                {
                    XFree(children);
                }
                XClassHint hint = new XClassHint { res_name = "POWERPNT", res_class = "screenClass" };
                XSetClassHint(s_display, (parent != root) ? parent : hWnd, ref hint);
                XFlush(s_display);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
        }

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_bClosed)
            {
                return;
            }
            switch (e.KeyCode)
            {
                case Keys.Space: case Keys.Enter: case Keys.Right: case Keys.Down: case Keys.PageDown: case Keys.N:
                    Next();
                    break;
                case Keys.Left: case Keys.Up: case Keys.PageUp: case Keys.Back: case Keys.P:
                    Previous();
                    break;
                case Keys.Escape:
                    Exit();
                    break;
            }
        }

        private void CheckOpen()
        {
            if (m_bClosed)
            {
                throw new COMException("The slide show window no longer exists.");
            }
        }

        private void ShowSlide(int nIndex)
        {
            m_nPosition = nIndex;
            m_form.Invalidate();
            m_pres.m_app.RaiseSlideShowNextSlide(this);
        }

        /// <summary>
        /// Takes the show off the screen and raises SlideShowEnd while the window still counts among the show
        /// windows, then closes it.
        /// </summary>
        internal void End()
        {
            if (m_bClosed)
            {
                return;
            }
            m_state = PpSlideShowState.ppSlideShowDone;
            m_form.Hide();
            try
            {
                m_pres.m_app.RaiseSlideShowEndNow(m_pres);
            }
            finally
            {
                m_bClosed = true;
                m_pres.m_app.m_showWindows.m_list.Remove(this);
                m_pres.m_showWindow = null;
                m_form.Close();
                m_form.Dispose();
            }
        }

        // SlideShowWindow

        public int HWND
        {
            get { CheckOpen(); return unchecked((int)m_form.Handle.ToInt64()); }
        }

        /// <summary>
        /// Position of the window in points.
        /// </summary>
        public float Left
        {
            get { CheckOpen(); return m_form.Left * 72f / 96f; }
            set { CheckOpen(); m_form.Left = (int)(value * 96f / 72f); }
        }

        public float Top
        {
            get { CheckOpen(); return m_form.Top * 72f / 96f; }
            set { CheckOpen(); m_form.Top = (int)(value * 96f / 72f); }
        }

        public Presentation Presentation
        {
            get { CheckOpen(); return m_pres; }
        }

        public SlideShowView View
        {
            get { CheckOpen(); return this; }
        }

        public void Activate()
        {
            CheckOpen();
            m_form.Activate();
        }

        // SlideShowView

        public int CurrentShowPosition
        {
            get { CheckOpen(); return m_nPosition; }
        }

        public Slide Slide
        {
            get { CheckOpen(); return m_pres.m_listSlides[m_nPosition - 1]; }
        }

        public PpSlideShowState State
        {
            get { CheckOpen(); return m_state; }
            // Only stored: setting ppSlideShowBlackScreen or ppSlideShowWhiteScreen does not
            // change what the window shows, as it does in PowerPoint.
            set { CheckOpen(); m_state = value; }
        }

        public PpSlideShowPointerType PointerType
        {
            get { CheckOpen(); return m_pointerType; }
            // PointerType, like PointerColor's RGB, is only stored; the mouse pointer over the
            // show window stays as it is, unlike PowerPoint.
            set { CheckOpen(); m_pointerType = value; }
        }

        public ColorFormat PointerColor
        {
            get { CheckOpen(); return this; }
        }

        public int RGB
        {
            get { return m_nPointerRGB; }
            set { m_nPointerRGB = value; }
        }

        public void GotoSlide(int Index, MsoTriState ResetSlide = MsoTriState.msoTrue)
        {
            CheckOpen();
            if (Index < 1 || Index > m_pres.m_listSlides.Count)
            {
                throw new ArgumentException("SlideShowView.GotoSlide : Integer out of range.");
            }
            ShowSlide(Index);
        }

        public void Next()
        {
            CheckOpen();
            if (m_nPosition < m_pres.m_listSlides.Count)
            {
                ShowSlide(m_nPosition + 1);
            }
            else
            {
                Exit();
            }
        }

        private void Previous()
        {
            CheckOpen();
            if (m_nPosition > 1)
            {
                ShowSlide(m_nPosition - 1);
            }
        }

        /// <summary>
        /// Ends the show; SlideShowEnd follows once the caller has returned.
        /// </summary>
        public void Exit()
        {
            CheckOpen();
            if (m_bEnding)
            {
                return;
            }
            m_bEnding = true;
            m_pres.m_app.Post(End);
        }
    }
}
