// Stand-in for PowerPoint as the host of a COM add-in: loads the add-in class from its assembly (as PowerPoint does
// through the add-in's ProgId), gives it the stand-in Application (Office.dll) with the presentation named on the
// command line, and plays PowerPoint's part: OnConnection, GetCustomUI, OnAddInsUpdate, OnStartupComplete, the
// ribbon's buttons and callbacks (version 12 and later) or the add-in's command bar controls (version 11), the
// slide list (where, as in PowerPoint's slide pane, several slides can be selected with Ctrl or Shift), the slide show
// (whose keys pass the thread's keyboard hooks first), and OnBeginShutdown/OnDisconnection on close. Like Office, it
// reports a failing add-in call on stderr and goes on.
//   PowerPnt.exe [--version 14.0] <presentation>
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace PowerPnt
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string strVersion = "14.0";
            string strPres = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--version" && i + 1 < args.Length) strVersion = args[++i];
                else strPres = args[i];
            }
            if (strPres == null || !File.Exists(strPres))
            {
                Console.Error.WriteLine("usage: PowerPnt.exe [--version 14.0] <presentation: a text file, one slide title a line>");
                return 1;
            }
            System.Windows.Forms.Application.Run(new frmHost(strVersion, strPres));
            return 0;
        }
    }

    internal class frmHost : Form, IRibbonUI, IMessageFilter
    {
        private class CAddInInst : COMAddIn
        {
            public string ProgId { get; set; }
        }

        private class CRibbonControl : IRibbonControl
        {
            public string Id { get; set; }
        }

        /// <summary>
        /// The add-in is this fixed class in SymeRex.dll beside the host. PowerPoint instead finds
        /// its add-ins through the ProgIds listed under its Addins registry key and creates them
        /// through COM.
        /// </summary>
        private const string ADDIN_CLASS = "PowerCamPPT.Connect";
        private ApplicationClass m_app;
        private object m_addIn;
        private string m_strVersion, m_strAddIn, m_strPres;
        private bool m_bShutdown = false;
        private XmlDocument m_docRibbon;
        private Dictionary<Button, XmlElement> m_dicRibbon = new Dictionary<Button, XmlElement>();
        private FlowLayoutPanel m_pnlBar = new FlowLayoutPanel();
        private ListBox m_lstSlides = new ListBox();
        private Label m_lblShow = new Label();
        private Timer m_tmrState = new Timer();

        public frmHost(string strVersion, string strPres)
        {
            m_strVersion = strVersion;
            m_strAddIn = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "SymeRex.dll");
            m_strPres = strPres;
            Text = "PowerPoint " + strVersion + " - " + Path.GetFileName(strPres);
            Size = new Size(900, 600);
            m_pnlBar.Dock = DockStyle.Top;
            m_pnlBar.AutoSize = true;
            m_lstSlides.Dock = DockStyle.Fill;
            m_lstSlides.SelectionMode = SelectionMode.MultiExtended;
            m_lstSlides.SelectedIndexChanged += (s, e) =>
            {
                List<int> listIndex = new List<int>();
                foreach (int nIndex in m_lstSlides.SelectedIndices)
                {
                    listIndex.Add(nIndex + 1);
                }
                ActivePres.Slides.Range(listIndex.ToArray()).Select();
            };
            FlowLayoutPanel pnlShow = new FlowLayoutPanel();
            pnlShow.Dock = DockStyle.Bottom;
            pnlShow.AutoSize = true;
            pnlShow.Controls.Add(NewButton("Start slide show", (s, e) => Try("Run", () => ActivePres.SlideShowSettings.Run())));
            pnlShow.Controls.Add(NewButton("Next slide", (s, e) => Try("Next", () => ActivePres.SlideShowWindow.View.Next())));
            pnlShow.Controls.Add(NewButton("End slide show", (s, e) => Try("Exit", () => ActivePres.SlideShowWindow.View.Exit())));
            m_lblShow.AutoSize = true;
            m_lblShow.Margin = new Padding(8);
            pnlShow.Controls.Add(m_lblShow);
            Controls.Add(m_lstSlides);
            Controls.Add(pnlShow);
            Controls.Add(m_pnlBar);
            m_tmrState.Interval = 300;
            m_tmrState.Tick += (s, e) => ShowState();
            m_tmrState.Enabled = true;
            System.Windows.Forms.Application.AddMessageFilter(this);
        }

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Keys pressed in a show window go through user32 (keybd_event: down, then up with KEYEVENTF_KEYUP), which
        /// runs the thread's keyboard hooks as Windows does before the window gets them; the window then handles
        /// them as well.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            bool bUp = (m.Msg == 0x0101 || m.Msg == 0x0105); // WM_KEYUP, WM_SYSKEYUP
            if ((!bUp && m.Msg != 0x0100 && m.Msg != 0x0104) || m_app == null) // WM_KEYDOWN, WM_SYSKEYDOWN
            {
                return false;
            }
            Control ctl = Control.FromHandle(m.HWnd);
            Control ctlTop = (ctl != null) ? ctl.TopLevelControl : null;
            for (int i = 1; ctlTop != null && i <= m_app.SlideShowWindows.Count; i++)
            {
                if (m_app.SlideShowWindows[i].HWND == unchecked((int)ctlTop.Handle.ToInt64()))
                {
                    keybd_event((byte)m.WParam.ToInt64(), 0, bUp ? 2u : 0u, UIntPtr.Zero);
                    break;
                }
            }
            return false;
        }

        private Presentation ActivePres
        {
            get { return m_app.ActivePresentation; }
        }

        private Button NewButton(string strText, EventHandler click)
        {
            Button btn = new Button();
            btn.Text = strText;
            btn.AutoSize = true;
            btn.TextImageRelation = TextImageRelation.ImageBeforeText;
            btn.Click += click;
            return btn;
        }

        private bool Try(string strWhat, System.Action call)
        {
            try
            {
                call();
                return true;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Console.Error.WriteLine("PowerPoint: " + strWhat + " failed: " + e);
                return false;
            }
        }

        private object Try(string strWhat, Func<object> call)
        {
            object result = null;
            Try(strWhat, () => { result = call(); });
            return result;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_app = new ApplicationClass();
            m_app.Version = m_strVersion;
            m_app.HWND = unchecked((int)Handle.ToInt64());
            int nMajor = Convert.ToInt32(m_strVersion.Split('.')[0]);

            // As the runtime loader of a COM add-in does, the add-in's own assemblies come from its folder.
            AppDomain.CurrentDomain.AssemblyResolve += (s, ev) =>
            {
                string strFile = Path.Combine(Path.GetDirectoryName(m_strAddIn), new AssemblyName(ev.Name).Name + ".dll");
                return File.Exists(strFile) ? Assembly.LoadFrom(strFile) : null;
            };
            Type type = Assembly.LoadFrom(m_strAddIn).GetType(ADDIN_CLASS, true);
            m_addIn = Activator.CreateInstance(type);
            object[] aryProgId = type.GetCustomAttributes(typeof(ProgIdAttribute), false);
            CAddInInst addInInst = new CAddInInst();
            addInInst.ProgId = (aryProgId.Length > 0) ? ((ProgIdAttribute)aryProgId[0]).Value : type.FullName;

            string strQat = (nMajor >= 12) ? QatFile(nMajor) : null;
            IDTExtensibility2 ext = (IDTExtensibility2)m_addIn;
            Array custom = new object[0];
            // An add-in whose OnConnection fails is not loaded.
            if (!Try("OnConnection", () => ext.OnConnection(m_app, ext_ConnectMode.ext_cm_Startup, addInInst, ref custom)))
            {
                m_addIn = null;
            }
            else if (nMajor >= 12 && m_addIn is IRibbonExtensibility)
            {
                string strXml = (string)Try("GetCustomUI", () => ((IRibbonExtensibility)m_addIn).GetCustomUI("Microsoft.PowerPoint.Presentation"));
                if (strXml != null)
                {
                    m_docRibbon = new XmlDocument();
                    m_docRibbon.LoadXml(strXml);
                }
            }
            if (m_addIn != null)
            {
                Try("OnAddInsUpdate", () => ext.OnAddInsUpdate(ref custom));
                Try("OnStartupComplete", () => ext.OnStartupComplete(ref custom));
            }
            if (nMajor < 12)
            {
                BuildCommandBars();
                Activated += (s, ev) => BuildCommandBars();
            }

            Presentation pres = m_app.Presentations.Open(m_strPres);
            for (int i = 1; i <= pres.Slides.Count; i++)
            {
                Shapes shapes = pres.Slides[i].Shapes;
                m_lstSlides.Items.Add(i + ". " + ((shapes.HasTitle == MsoTriState.msoTrue) ? shapes.Title.TextFrame.TextRange.Text : "(no title)"));
            }
            if (m_lstSlides.Items.Count > 0)
            {
                m_lstSlides.SelectedIndex = 0;
            }
            // The ribbon appears with the presentation's window, after its open events.
            if (m_docRibbon != null)
            {
                BeginInvoke((MethodInvoker)delegate { BuildQat(strQat, addInInst.ProgId); BuildRibbon(); });
            }
        }

        /// <summary>
        /// Closing ends the shows and closes the presentations (their events go to the add-in first); once they
        /// are closed the add-in gets OnBeginShutdown and OnDisconnection, then the window closes.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (m_bShutdown || m_app == null)
            {
                return;
            }
            e.Cancel = true;
            m_bShutdown = true;
            for (int i = m_app.Presentations.Count; i >= 1; i--)
            {
                m_app.Presentations[i].Close();
            }
            m_tmrState.Tick += (s, ev) =>
            {
                if (m_app.Presentations.Count > 0)
                {
                    return;
                }
                m_tmrState.Enabled = false;
                if (m_addIn != null)
                {
                    IDTExtensibility2 ext = (IDTExtensibility2)m_addIn;
                    Array custom = new object[0];
                    Try("OnBeginShutdown", () => ext.OnBeginShutdown(ref custom));
                    Try("OnDisconnection", () => ext.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom));
                }
                Close();
            };
        }

        private void ShowState()
        {
            if (m_app == null || m_app.Presentations.Count == 0)
            {
                return;
            }
            m_lblShow.Text = (m_app.SlideShowWindows.Count > 0)
                ? "Slide show: slide " + m_app.SlideShowWindows[1].View.CurrentShowPosition + " of " + ActivePres.Slides.Count
                : "No slide show";
        }

        // Ribbon (version 12 and later)

        /// <summary>
        /// PowerPoint's quick access toolbar file (PowerPoint.qat for 2007, PowerPoint.officeUI later), made with an
        /// empty toolbar when there is none yet.
        /// </summary>
        private string QatFile(int nMajor)
        {
            string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Office");
            string strFile = Path.Combine(strDir, (nMajor == 12) ? "PowerPoint.qat" : "PowerPoint.officeUI");
            if (!File.Exists(strFile))
            {
                Directory.CreateDirectory(strDir);
                File.WriteAllText(strFile, "<mso:customUI xmlns:mso=\"http://schemas.microsoft.com/office/" + ((nMajor == 12) ? "2006/01" : "2009/07")
                    + "/customui\"><mso:ribbon><mso:qat/></mso:ribbon></mso:customUI>");
            }
            return strFile;
        }

        /// <summary>
        /// The toolbar's controls of this add-in (idQ "prefix:id", the prefix naming the add-in's ProgId) act as the
        /// ribbon controls of that id.
        /// </summary>
        private void BuildQat(string strQat, string strProgId)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(strQat);
            foreach (XmlElement ele in doc.GetElementsByTagName("control", doc.DocumentElement.NamespaceURI))
            {
                string[] aryIdQ = ele.GetAttribute("idQ").Split(':');
                if (aryIdQ.Length == 2 && doc.DocumentElement.GetAttribute("xmlns:" + aryIdQ[0]) == strProgId)
                {
                    XmlElement eleRibbon = (XmlElement)m_docRibbon.SelectSingleNode("//*[@id='" + aryIdQ[1] + "']");
                    if (eleRibbon != null)
                    {
                        AddRibbonGroup("Quick Access Toolbar", new XmlElement[] { eleRibbon });
                    }
                }
            }
        }

        private void AddRibbonGroup(string strLabel, IEnumerable<XmlElement> elements)
        {
            AddBarLabel(strLabel);
            foreach (XmlElement ele in elements)
            {
                // Only button and toggleButton elements that have an id become buttons here.
                // Office also shows the ribbon's other controls, such as checkBox, dropDown or
                // gallery.
                if ((ele.LocalName == "button" || ele.LocalName == "toggleButton") && ele.GetAttribute("id") != "")
                {
                    XmlElement eleButton = ele;
                    // Each callback gets only the control. For a toggleButton's onAction, Office
                    // also passes the pressed state as a second argument, so a handler with two
                    // parameters throws on Invoke here and Try writes the error to stderr.
                    Button btn = NewButton(eleButton.GetAttribute("id"), (s, e) => Callback(eleButton.GetAttribute("onAction"), RibbonControl(eleButton)));
                    m_dicRibbon[btn] = eleButton;
                    m_pnlBar.Controls.Add(btn);
                }
            }
        }

        private void AddBarLabel(string strLabel)
        {
            Label lbl = new Label();
            lbl.Text = strLabel + ":";
            lbl.AutoSize = true;
            lbl.Font = new System.Drawing.Font(lbl.Font, FontStyle.Bold);
            lbl.Margin = new Padding(8, 8, 0, 0);
            m_pnlBar.Controls.Add(lbl);
        }

        private void BuildRibbon()
        {
            XmlDocument doc = m_docRibbon;
            foreach (XmlElement eleGroup in doc.GetElementsByTagName("group", doc.DocumentElement.NamespaceURI))
            {
                AddRibbonGroup(eleGroup.GetAttribute("label"), System.Linq.Enumerable.Cast<XmlElement>(eleGroup.GetElementsByTagName("*")));
            }
            string strOnLoad = doc.DocumentElement.GetAttribute("onLoad");
            if (strOnLoad != "")
            {
                Callback(strOnLoad, this);
            }
            RefreshRibbon(null);
        }

        private IRibbonControl RibbonControl(XmlElement ele)
        {
            CRibbonControl ctl = new CRibbonControl();
            ctl.Id = ele.GetAttribute("id");
            return ctl;
        }

        /// <summary>
        /// Calls the add-in's callback of that name, as Office does through IDispatch.
        /// </summary>
        private object Callback(string strName, object arg)
        {
            if (strName == "")
            {
                return null;
            }
            MethodInfo method = m_addIn.GetType().GetMethod(strName, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
            {
                Console.Error.WriteLine("PowerPoint: the add-in has no callback " + strName);
                return null;
            }
            return Try(strName, () => method.Invoke(m_addIn, new object[] { arg }));
        }

        /// <summary>
        /// Reads label, image, visible and enabled of one control (or all) from the XML and its get* callbacks.
        /// </summary>
        private void RefreshRibbon(string strId)
        {
            foreach (KeyValuePair<Button, XmlElement> pair in m_dicRibbon)
            {
                XmlElement ele = pair.Value;
                if (strId != null && ele.GetAttribute("id") != strId)
                {
                    continue;
                }
                Button btn = pair.Key;
                object label = (ele.GetAttribute("getLabel") != "") ? Callback(ele.GetAttribute("getLabel"), RibbonControl(ele)) : ele.GetAttribute("label");
                btn.Text = (((XmlElement)ele.ParentNode).LocalName == "menu" ? ((XmlElement)ele.ParentNode).GetAttribute("label") + " > " : "")
                    + ((label as string ?? "") != "" ? (string)label : ele.GetAttribute("id"));
                // Only getImage is read, and only a StdPictureClass result is shown. The image and
                // imageMso attributes, which Office uses for a loaded or built-in icon, are not
                // read here.
                stdole.StdPictureClass pic = Callback(ele.GetAttribute("getImage"), RibbonControl(ele)) as stdole.StdPictureClass;
                btn.Image = (pic != null) ? new Bitmap(pic.Image, 24, 24) : null;
                object visible = (ele.GetAttribute("getVisible") != "") ? Callback(ele.GetAttribute("getVisible"), RibbonControl(ele)) : (object)(ele.GetAttribute("visible") != "false");
                btn.Visible = !(visible is bool) || (bool)visible;
                object enabled = (ele.GetAttribute("getEnabled") != "") ? Callback(ele.GetAttribute("getEnabled"), RibbonControl(ele)) : (object)(ele.GetAttribute("enabled") != "false");
                btn.Enabled = !(enabled is bool) || (bool)enabled;
            }
        }

        // IRibbonUI: like Office, the controls are read again after the add-in's call has returned.

        public void Invalidate()
        {
            BeginInvoke((MethodInvoker)delegate { RefreshRibbon(null); });
        }

        public void InvalidateControl(string ControlID)
        {
            BeginInvoke((MethodInvoker)delegate { RefreshRibbon(ControlID); });
        }

        // Command bars (version 11)

        private void BuildCommandBars()
        {
            m_pnlBar.Controls.Clear();
            foreach (CommandBar bar in m_app.CommandBars)
            {
                AddBarControls(bar.Name, bar.Controls);
            }
        }

        private void AddBarControls(string strPath, CommandBarControls controls)
        {
            foreach (CommandBarControl ctl in controls)
            {
                string strCaption = (ctl.Caption != "") ? ctl.Caption : ctl.Tag;
                if (ctl is CommandBarPopup)
                {
                    AddBarControls(strPath + " > " + strCaption, ((CommandBarPopup)ctl).Controls);
                    continue;
                }
                CommandBarControl ctlClick = ctl;
                Button btn = NewButton(strPath + " > " + strCaption, (s, e) => { Try(strCaption, () => ctlClick.Execute()); BeginInvoke((MethodInvoker)BuildCommandBars); });
                btn.Visible = ctl.Visible;
                btn.Enabled = ctl.Enabled;
                stdole.StdPictureClass pic = (ctl is CommandBarButton) ? ((CommandBarButton)ctl).Picture as stdole.StdPictureClass : null;
                btn.Image = (pic != null) ? new Bitmap(pic.Image, 16, 16) : null;
                m_pnlBar.Controls.Add(btn);
            }
        }
    }
}
