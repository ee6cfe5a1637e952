/*
 * Runs the PowerCam dialog named by the first command-line argument and prints to the console what
 * it returns, raises or stores. Registry-backed dialogs are checked after they close through
 * PrintSettings. frmAbstract works on a project opened from the given path; that project is
 * reopened afterwards to print the summary fields it saved, and its unpacked folder is then
 * deleted. Exit code 0 means done, 1 means a project could not be opened, and 2 means the name was
 * missing or unknown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PowerCam;

namespace PowerCamExample
{
    /// <summary>
    /// Opens the PowerCam dialog named on the command line and prints what it reports and saves:
    ///   PowerCamExample.exe frmCursorConfig | frmDalvoTroUploadConfig | frmSetPos | frmVolSetting
    ///   PowerCamExample.exe frmMonitorArea [left top right bottom]
    ///   PowerCamExample.exe frmSetVol [starting volume in %]
    ///   PowerCamExample.exe frmAbstract project.ecmx      (created when it does not exist)
    ///   PowerCamExample.exe frmDumpUpload [dump file]
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms dialogs need the main thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // With no argument the empty name falls through to the usage text and exit code 2.
            string strDlg = (args.Length > 0) ? args[0] : "";
            switch (strDlg)
            {
                case "frmCursorConfig":
                    Console.WriteLine("DialogResult: " + new frmCursorConfig().ShowDialog());
                    PrintSettings("configure", false, "chkSymeRexCursor", "chkCursorYellowBG");
                    break;
                case "frmDalvoTroUploadConfig":
                    Console.WriteLine("DialogResult: " + new frmDalvoTroUploadConfig().ShowDialog());
                    // These keys are read with bHex, so each value also prints as the text its hex
                    // digits decode to.
                    PrintSettings("upload", true, "serverIP", "account", "password", "folderID", "folderName", "folderInfo");
                    PrintSettings("upload", false, "autoupload");
                    break;
                case "frmMonitorArea":
                    // The order is left, top, right, bottom. Arguments replace values from the
                    // front and fewer than four keep the rest: "frmMonitorArea 0 0" gives (0, 0,
                    // 600, 450). A non-number makes int.Parse throw.
                    int[] rc = { 200, 150, 600, 450 };
                    for (int i = 0; i < 4 && i + 1 < args.Length; i++)
                        rc[i] = int.Parse(args[i + 1]);
                    frmMonitorArea frmArea = new frmMonitorArea();
                    // As the recorder places it: the 8-pixel frame lies just outside the rectangle.
                    frmArea.SetWndRect(rc[0] - 8, rc[1] - 8, rc[2] + 8, rc[3] + 8);
                    // The frame is shown modelessly. The message box below holds the program, with
                    // the frame visible, until it is dismissed.
                    frmArea.Show();
                    Console.WriteLine("Frame window " + frmArea.Bounds + " around (" + string.Join(", ", rc) + ")");
                    MessageBox.Show(Lang.GetResource("frmMonitorArea", "msgClose", ""), Global.MsgTitle);
                    frmArea.Close();
                    break;
                case "frmSetPos":
                    frmSetPos frmPos = new frmSetPos();
                    frmPos.TimespanChanged += (s, e) => Console.WriteLine("TimespanChanged: " + e.SeekPos + " ms");
                    frmPos.ShowDialog();
                    break;
                case "frmSetVol":
                    // The optional second argument is the starting volume and defaults to 100.
                    frmSetVol frmVol = new frmSetVol((args.Length > 1) ? int.Parse(args[1]) : 100, false);
                    frmVol.OnSetVol += (s, e) =>
                    {
                        Console.WriteLine("OnSetVol: vol=" + e.Vol + " applyAll=" + e.ApplyAll + " initVol=" + e.InitVol);
                        e.bWantCloseForm = true;
                    };
                    Console.WriteLine("DialogResult: " + frmVol.ShowDialog());
                    break;
                case "frmAbstract":
                    // A missing path or a failed open ends the run with 1 before any dialog
                    // appears.
                    if (args.Length < 2 || !Project.OpenProject(Path.GetFullPath(args[1])))
                        return 1;
                    new frmAbstract().ShowDialog();
                    // Read back from the project file, unpacked afresh.
                    if (!Project.OpenProject(Global.SingleProjectFile))
                        return 1;
                    Console.WriteLine("Saved in " + Global.SingleProjectFile + ": title=\"" + Global.Fsp.Title + "\" author=\"" + Global.Fsp.Author
                        + "\" manager=\"" + Global.Fsp.Manager + "\" company=\"" + Global.Fsp.Company + "\" category=\"" + Global.Fsp.Category
                        + "\" keywords=\"" + Global.Fsp.Keywords + "\" comments=\"" + Global.Fsp.Comments + "\"");
                    // FsDeleteFolder skips an empty name and swallows errors, so a failed cleanup
                    // still exits with 0.
                    Global.FsDeleteFolder(Global.ProjectFolder);
                    break;
                case "frmDumpUpload":
                    // Without a dump argument the dialog gets an empty path.
                    new frmDumpUpload((args.Length > 1) ? Path.GetFullPath(args[1]) : "").ShowDialog();
                    Console.WriteLine("IsUploadDumpFileFinish: " + FsApi.IsUploadDumpFileFinish());
                    break;
                case "frmVolSetting":
                    Console.WriteLine("CheckAndShowEx: " + frmVolSetting.CheckAndShowEx());
                    PrintSettings("configure", false, "volumeScale", "chkLowVolDetect");
                    break;
                default:
                    Console.Error.WriteLine("usage: PowerCamExample.exe frmCursorConfig | frmDalvoTroUploadConfig | frmMonitorArea [l t r b] | frmSetPos"
                        + " | frmSetVol [vol%] | frmAbstract project.ecmx | frmDumpUpload [dump] | frmVolSetting");
                    return 2;
            }
            return 0;
        }

        /// <summary>
        /// Each key is read from strSection with "" as the default. With bHex the value is also
        /// decoded four hex digits per character: "00410042" prints ("AB"). Text that is not hex
        /// decodes to "".
        /// </summary>
        static void PrintSettings(string strSection, bool bHex, params string[] keys)
        {
            foreach (string strKey in keys)
            {
                string strValue = FsRegistry.GetSetting(strSection, strKey, "");
                Console.WriteLine(strSection + "\\" + strKey + " = " + strValue + (bHex ? "  (\"" + Global.HexToStr(strValue) + "\")" : ""));
            }
        }
    }
}
