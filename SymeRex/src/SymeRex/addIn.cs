/*
 * Keeps PowerPoint's record control in place in two ways: by editing a quick access toolbar
 * customization XML file, and by placing a button on the legacy "Standard" command bar.
 * SetPowerPointQat and RemovePowerPointQat load the file, reach the shared controls container by
 * following first children three levels below the root, then add or remove the "fsp10:rec" control
 * along with its namespace declaration. CreateAddInRecordButton clears old buttons before adding a
 * new one. RemoveAddInCommandBarButton deletes those buttons and the matching menu bar entries.
 */
using System;
using Extensibility;
using System.Runtime.InteropServices;
using Office = Microsoft.Office.Core;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using PowerCam;

namespace SymeRex {
  public class AddIn {
    #region xml function
    /// <summary>
    /// Returns true when the file is already correct or has been updated, and false on any
    /// exception. That includes a load failure, a missing first or second child level, or a failed
    /// save.
    /// </summary>
    public static bool SetPowerPointQat(string fileName, int nVersion) {
      try {
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // With XmlResolver null, loading does not fetch external resources that the file
        // references.
        doc.XmlResolver = null;
        doc.Load(fileName);

        bool bChange = false;

        System.Xml.XmlNode xNodeSharedCtrols = doc.DocumentElement.FirstChild.FirstChild.FirstChild;
        // Only the third level is created when absent. A missing first or second level throws and
        // is reported as false.
        if (xNodeSharedCtrols == null) {
          xNodeSharedCtrols = doc.CreateElement("mso:sharedControls", doc.DocumentElement.NamespaceURI);
          doc.DocumentElement.FirstChild.FirstChild.AppendChild(xNodeSharedCtrols);
          bChange = true;
        }

        // remove legacy x1:rec
        foreach (System.Xml.XmlNode node in xNodeSharedCtrols.ChildNodes) {
          if (node.Attributes["idQ"] != null) {
            // The loop breaks right after RemoveChild because the child list it is enumerating has
            // just changed. Only the first "x1:rec" match is removed.
            if (node.Attributes["idQ"].InnerText == "x1:rec") {
              xNodeSharedCtrols.RemoveChild(node);

              doc.DocumentElement.RemoveAttribute("xmlns:x1");

              bChange = true;
              break;
            }
          }
        }

        // xmlns:fsp10="PowerCamPPT_v10.Connect"
        System.Xml.XmlAttribute xAtbApp = doc.DocumentElement.Attributes["xmlns:fsp10"];
        // The value is rewritten only when the declaration exists with a different value. When the
        // declaration is absent, it is added only together with a new control.
        bool bModfifyAtb = xAtbApp != null && (xAtbApp.InnerText != "PowerCamPPT_v10.Connect");
        if (bModfifyAtb == true) {
          xAtbApp.InnerText = "PowerCamPPT_v10.Connect";
          bChange = true;
        }

        bool bFinded = false;
        foreach (System.Xml.XmlNode node in xNodeSharedCtrols.ChildNodes) {
          if (node.Attributes["idQ"] != null && node.Attributes["idQ"].InnerText == "fsp10:rec") {
            bFinded = true;
            break;
          }
        }

        if (bFinded == false) {
          System.Xml.XmlElement xNewControl = doc.CreateElement("mso:control", xNodeSharedCtrols.NamespaceURI);
          xNewControl.SetAttribute("idQ", "fsp10:rec");
          xNewControl.SetAttribute("visible", "true");

          // 12 selects a built-in Office image and 14 or higher selects a "GetImage" callback. Any
          // other value, such as 13 or 11, leaves the control without an image attribute.
          if (nVersion == 12) {
            xNewControl.SetAttribute("imageMso", "PersonaStatusBusy");
          }
          else if (nVersion >= 14) {
            xNewControl.SetAttribute("getImage", "GetImage");
          }
          xNodeSharedCtrols.AppendChild(xNewControl);

          System.Xml.XmlAttribute xNewNamespace = doc.CreateAttribute("xmlns:fsp10");
          xNewNamespace.InnerText = "PowerCamPPT_v10.Connect";
          // Prepend places the new namespace declaration ahead of the root's existing attributes.
          doc.DocumentElement.Attributes.Prepend(xNewNamespace);
          bChange = true;
        }

        // The file is written only when a step changed the document, so an already correct file is
        // left untouched.
        if (bChange == true)
          doc.Save(fileName);

        return true;
      }
      catch {
        return false;
      }
    }
    /// <summary>
    /// Unlike SetPowerPointQat, exceptions propagate to the caller. The file is saved only when an
    /// "fsp10:rec" control was found, and only that first match is removed.
    /// </summary>
    public static void RemovePowerPointQat(string fileName) {

      System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
      doc.XmlResolver = null;
      doc.Load(fileName);

      System.Xml.XmlNode xNodeSharedCtrols = doc.DocumentElement.FirstChild.FirstChild.FirstChild;
      foreach (System.Xml.XmlNode node in xNodeSharedCtrols.ChildNodes) {
        if (node.Attributes["idQ"] != null && node.Attributes["idQ"].InnerText == "fsp10:rec") {
          xNodeSharedCtrols.RemoveChild(node);
          doc.DocumentElement.RemoveAttribute("xmlns:fsp10");
          doc.Save(fileName);
          break;
        }
      }
    }
    #endregion

    #region CommandButton

    public static Office.CommandBarButton CreateAddInRecordButton(Microsoft.Office.Interop.PowerPoint.Application PptApp, ext_ConnectMode ConnectMode, Microsoft.Office.Core.COMAddIn AddInInst) {
      //Create the new button
      if (!PptApp.CommandBars["Standard"].Visible)
        PptApp.CommandBars["Standard"].Visible = true;

      // Deleting buttons under all three captions first means repeated calls leave one button
      // instead of stacking duplicates. Each Delete throws when its caption is absent, and that
      // exception is ignored.
      try {
        PptApp.CommandBars["Standard"].Controls["DalvoTro Record"].Delete(Type.Missing);
      }
      catch { }
      try {
        PptApp.CommandBars["Standard"].Controls["powercam6 Record"].Delete(Type.Missing);
      }
      catch { }
      try {
        PptApp.CommandBars["Standard"].Controls["PowerCam Record"].Delete(Type.Missing);
      }
      catch { }

      // Controls.Add's third argument is the control's Parameter, so the caption text is stored
      // there as well.
      Office.CommandBarButton button = (Office.CommandBarButton)PptApp.CommandBars["Standard"].Controls.Add(Office.MsoControlType.msoControlButton, Type.Missing, "DalvoTro Record", Type.Missing, Type.Missing);

      // Each read of the resource makes a new bitmap, so it is read once and disposed. tmpImage
      // stays, as the clipboard holds it.
      System.Drawing.Bitmap tmpImage;
      using (Bitmap bmpRec1 = Properties.Resources.Rec1) {
        tmpImage = new Bitmap(bmpRec1.Width, bmpRec1.Height);
        using (Graphics g = Graphics.FromImage(tmpImage)) {
          // Clearing to ARGB 0 makes the new bitmap fully transparent, so only the drawn icon
          // pixels become visible.
          g.Clear(Color.FromArgb(0x00000000));
          g.DrawImage(bmpRec1, 0, 0);
        }
      }

      // SetDataObject must come before PasteFace, which reads the button face from the clipboard.
      // This replaces whatever the clipboard held.
      Clipboard.SetDataObject(tmpImage);

      button.Caption = "DalvoTro Record";
      button.Tag = "DalvoTro Record";

      button.Style = Office.MsoButtonStyle.msoButtonIcon;
      button.PasteFace();

      // The "!<ProgId>" form tells Office to route the button's click to the COM add-in with that
      // ProgId.
      button.OnAction = "!<" + AddInInst.ProgId + ">";

      return button;
    }

    /// <summary>
    /// Each Delete throws when that caption is absent, so the exception is swallowed and every
    /// control is still tried.
    /// </summary>
    public static void RemoveAddInCommandBarButton(Microsoft.Office.Interop.PowerPoint.Application PptApp, ext_DisconnectMode RemoveMode) {
      try { PptApp.CommandBars["Standard"].Controls["DalvoTro Record"].Delete(Type.Missing); } catch { }
      try { PptApp.CommandBars["Standard"].Controls["powercam6 Record"].Delete(Type.Missing); } catch { }
      try { PptApp.CommandBars["Standard"].Controls["PowerCam Record"].Delete(Type.Missing); } catch { }

      // Entries under three names are removed from the active menu bar with the same per-item
      // tolerance.
      try { PptApp.CommandBars.ActiveMenuBar.Controls["DalvoTro"].Delete(Type.Missing); } catch { }
      try { PptApp.CommandBars.ActiveMenuBar.Controls["PowerCam6"].Delete(Type.Missing); } catch { }
      try { PptApp.CommandBars.ActiveMenuBar.Controls["PowerCam"].Delete(Type.Missing); } catch { }
    }
    #endregion
  }
}
