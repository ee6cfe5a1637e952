// Stand-in for the Office shared interop assembly (office.dll, Microsoft.Office.Core): add-in object, ribbon
// interfaces and the command bars of PowerPoint 2003, with the members the add-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateMixed = -2,
        msoTriStateToggle = -3
    }

    public enum MsoButtonStyle
    {
        msoButtonAutomatic = 0,
        msoButtonIcon = 1,
        msoButtonCaption = 2,
        msoButtonIconAndCaption = 3
    }

    public enum MsoControlType
    {
        msoControlButton = 1,
        msoControlPopup = 10
    }

    public interface COMAddIn
    {
        string ProgId { get; }
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface CommandBars : IEnumerable
    {
        CommandBar this[object Index] { get; }
        CommandBar ActiveMenuBar { get; }
    }

    public interface CommandBar
    {
        string Name { get; }
        bool Visible { get; set; }
        CommandBarControls Controls { get; }
    }

    public interface CommandBarControls : IEnumerable
    {
        CommandBarControl this[object Index] { get; }
        CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary);
    }

    public interface CommandBarControl
    {
        string Caption { get; set; }
        string Tag { get; set; }
        string OnAction { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        void Delete([Optional] object Temporary);
        void Execute();
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface CommandBarButton : CommandBarControl
    {
        MsoButtonStyle Style { get; set; }
        stdole.IPictureDisp Picture { get; set; }
        void PasteFace();
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }

    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
    }

    /// <summary>
    /// The application's command bars: the "Standard" toolbar and the "Menu Bar", holding only the controls added
    /// to them.
    /// </summary>
    internal class CCommandBars : CommandBars
    {
        private List<CCommandBar> m_listBars = new List<CCommandBar>();

        public CCommandBars()
        {
            // PowerPoint has many more command bars than these two, such as Formatting and
            // Drawing, each already holding its built-in controls.
            m_listBars.Add(new CCommandBar("Menu Bar"));
            m_listBars.Add(new CCommandBar("Standard"));
        }

        public CommandBar this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    foreach (CCommandBar bar in m_listBars)
                    {
                        if (string.Compare(bar.Name, (string)Index, true) == 0)
                        {
                            return bar;
                        }
                    }
                }
                else if (Index is int && (int)Index >= 1 && (int)Index <= m_listBars.Count)
                {
                    return m_listBars[(int)Index - 1];
                }
                throw new ArgumentException("Value does not fall within the expected range.");
            }
        }

        public CommandBar ActiveMenuBar
        {
            get { return m_listBars[0]; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_listBars.GetEnumerator();
        }
    }

    internal class CCommandBar : CommandBar
    {
        private string m_strName;
        private CCommandBarControls m_controls = new CCommandBarControls();

        public CCommandBar(string strName)
        {
            m_strName = strName;
        }

        public string Name
        {
            get { return m_strName; }
        }

        public bool Visible { get; set; } = true;

        public CommandBarControls Controls
        {
            get { return m_controls; }
        }
    }

    internal class CCommandBarControls : CommandBarControls
    {
        internal List<CCommandBarControl> m_listControls = new List<CCommandBarControl>();

        /// <summary>
        /// By position (1-based) or by caption, then by tag; an absent control throws as in Office.
        /// </summary>
        public CommandBarControl this[object Index]
        {
            get
            {
                if (Index is int && (int)Index >= 1 && (int)Index <= m_listControls.Count)
                {
                    return m_listControls[(int)Index - 1];
                }
                if (Index is string)
                {
                    CCommandBarControl ctl = m_listControls.Find(c => c.Caption == (string)Index);
                    if (ctl == null)
                    {
                        ctl = m_listControls.Find(c => c.Tag == (string)Index);
                    }
                    if (ctl != null)
                    {
                        return ctl;
                    }
                }
                throw new ArgumentException("Value does not fall within the expected range.");
            }
        }

        public CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary)
        {
            // Id, Parameter and Temporary are ignored here. In Office, Id picks a built-in control
            // to add, and a Temporary control is deleted when the application closes.
            MsoControlType type = (Type is MsoControlType || Type is int) ? (MsoControlType)Type : MsoControlType.msoControlButton;
            CCommandBarControl ctl;
            if (type == MsoControlType.msoControlPopup)
            {
                ctl = new CCommandBarPopup();
            }
            else if (type == MsoControlType.msoControlButton)
            {
                ctl = new CCommandBarButton();
            }
            else
            {
                // Office also adds other control types, such as msoControlEdit, msoControlDropdown
                // and msoControlComboBox. Here any type other than button or popup throws.
                throw new ArgumentException("Value does not fall within the expected range.");
            }
            ctl.m_parent = this;
            if (Before is int && (int)Before >= 1 && (int)Before <= m_listControls.Count)
            {
                m_listControls.Insert((int)Before - 1, ctl);
            }
            else
            {
                m_listControls.Add(ctl);
            }
            return ctl;
        }

        public IEnumerator GetEnumerator()
        {
            return m_listControls.GetEnumerator();
        }
    }

    internal abstract class CCommandBarControl : CommandBarControl
    {
        internal CCommandBarControls m_parent;

        public string Caption { get; set; } = "";
        public string Tag { get; set; } = "";
        public string OnAction { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;

        public void Delete([Optional] object Temporary)
        {
            if (m_parent == null)
            {
                throw new COMException("The control has been deleted.");
            }
            m_parent.m_listControls.Remove(this);
            m_parent = null;
        }

        public abstract void Execute();
    }

    internal class CCommandBarButton : CCommandBarControl, CommandBarButton
    {
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public MsoButtonStyle Style { get; set; } = MsoButtonStyle.msoButtonAutomatic;

        public stdole.IPictureDisp Picture { get; set; }

        /// <summary>
        /// Takes the button face from the image on the clipboard. Without one (Mono's X11 clipboard carries no
        /// images) the face stays as it was.
        /// </summary>
        public void PasteFace()
        {
            Image img = Clipboard.GetImage();
            if (img != null)
            {
                Picture = new stdole.StdPictureClass(img);
            }
        }

        /// <summary>
        /// A click: raises Click on an enabled button.
        /// </summary>
        public override void Execute()
        {
            bool bCancelDefault = false;
            // Only the Click event is raised. Office's Execute also runs the macro named in
            // OnAction, which nothing here ever runs.
            if (Enabled && Click != null)
            {
                Click(this, ref bCancelDefault);
            }
        }
    }

    internal class CCommandBarPopup : CCommandBarControl, CommandBarPopup
    {
        private CCommandBarControls m_controls = new CCommandBarControls();

        public CommandBarControls Controls
        {
            get { return m_controls; }
        }

        public override void Execute()
        {
        }
    }
}
