/*
 * Checks a stored license's renewal and expiry dates and, once either has passed, asks a renewal
 * web service for fresh license data and applies it. On load, the hidden form passes its handle to
 * CheckForRenewDate. That method starts a worker thread, which sends an HTTPS GET, deserializes
 * the JSON reply into the static m_renewResult and posts UWM_RENEW_FINISH back to the handle.
 * WndProc handles that message on the UI thread, calls GetRenewData and closes the form. When no
 * check is due the form closes at once; if the request throws, the exception is swallowed and no
 * message is posted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Globalization;
using System.Threading;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace PowerCam
{
    public class frmRenew : Form
    {
        /// <summary>
        /// Window message the worker posts with a WParam of 1, after m_renewResult is set.
        /// </summary>
        public const int UWM_RENEW_FINISH = 1144;
        /// <summary>
        /// Written by the worker thread before it posts, and read by GetRenewData on the UI thread,
        /// so the posted message orders the two.
        /// </summary>
        static RenewResultStruct m_renewResult = null;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Handle captured by CheckForRenewDate for the worker thread to post to.
        /// </summary>
        private static IntPtr m_hPostWnd = IntPtr.Zero;
        private static Thread m_thDoCheckRenew = null;

        public frmRenew()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The check needs the window handle, so it runs once the form exists.
        /// </summary>
        private void frmRenew_Load(object sender, EventArgs e)
        {
            if (CheckForRenewDate(Handle))
            {
            }
            else
            {
                Close();
            }
        }

        #region 檢查是否需要續約

        /// <summary>
        /// Returns true only when a renewal request has been started. It returns false without
        /// network access when Global's customization check is true, when neither date has ever
        /// been stored, or when Register.CheckExpireDate returns anything but 9999.
        /// </summary>
        public static bool CheckForRenewDate(IntPtr hWnd)
        {
            if (Global.IsCustomToIxdavel())
            {
                return false;
            }

            string strRenewDate = Register.ReadRegINI("renew_date");
            string strExpireDate = Register.ReadRegINI("expire_date");

            if (strRenewDate == "" && strExpireDate == "")
            {//之前還未取得過續約日期

                return false;
            }

            if (Register.CheckExpireDate() != 9999)
            {//覆蓋mp4 視為移轉、接管用戶，不發動續約機制
                return false;
            }            

            DateTime dtExpire;


            // A missing or malformed date becomes tomorrow, so it cannot trigger the check by
            // itself.
            if (strExpireDate == "" || DateTime.TryParseExact(strExpireDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtExpire) == false)
            {
                dtExpire = DateTime.Now.AddDays(1);
            }

            DateTime dtRenew;

            if (strRenewDate == "" || DateTime.TryParseExact(strRenewDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtRenew) == false)
            {
                dtRenew = DateTime.Now.AddDays(1);
            }
            // A parsed date is midnight, so the check fires from the start of the stored day
            // onward, for whichever date passes first.
            if (DateTime.Now > dtRenew || DateTime.Now > dtExpire)
            {
                m_hPostWnd = hWnd;
                m_thDoCheckRenew = new Thread(DoCheckRenewDate);
                m_thDoCheckRenew.Start();
                return true;
            }
            else
            {
                return false;
            }
        }

        public class VerinfoStruct
        {
            public string verNo = "";
            public string note = "";
            public string createTime = "";
            public string url = "";
        }
        /// <summary>
        /// Json.NET fills these fields by name; fields absent from the reply keep the defaults
        /// shown.
        /// </summary>
        public class RenewResultStruct
        {
            public int vkey;
            public string vmsg = "";
            public string expireDate = "";
            public bool subscribe;
            public string plan = "";
            public VerinfoStruct latestVerItem;
            public string renewDate = "";
            public List<VerinfoStruct> largerVerList = new List<VerinfoStruct>();
        }
        
        /// <summary>
        /// Runs on the worker thread. The query carries the UI language, the four serial parts, the
        /// activation key, the check code and the version read from default.fsp.
        /// </summary>
        private static void DoCheckRenewDate()
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                string url = "https://renew.example/dalvotroStore/renew?locale=" + Lang.GetResource("frmCommon", "lang", "en")
                          + "&sn1=" + Register.ReadRegINI("sn1")
                          + "&sn2=" + Register.ReadRegINI("sn2")
                          + "&sn3=" + Register.ReadRegINI("sn3")
                          + "&sn4=" + Register.ReadRegINI("sn4")
                          + "&actkey=" + Register.ReadRegINI("activekey")
                          + "&checkcode=" + Register.ReadRegINI("checkcode")
                          + "&currVerNo=" + ProjectFsp.GetFspVer(Global.AppPath + "\\default.fsp");

                HttpWebRequest http = (HttpWebRequest)WebRequest.Create(url);
                http.Method = "GET";

                using (HttpWebResponse Response = (HttpWebResponse)http.GetResponse())
                using (StreamReader sr = new StreamReader(Response.GetResponseStream()))
                {
                    string s = sr.ReadToEnd();
                    m_renewResult = JsonConvert.DeserializeObject<RenewResultStruct>(s);
                    
                    // Posting instead of calling directly keeps GetRenewData and its dialogs on
                    // the UI thread.
                    WinApi.PostMessage(m_hPostWnd, UWM_RENEW_FINISH, (IntPtr)1, IntPtr.Zero);

                }

            }
            catch (SystemException)
            {//這邊用SystemException可以包含沒網路時找不到server name的情形
            }

        }

        #endregion

        /// <summary>
        /// Always true; GetRenewData's offline branch checks it first and returns, so the rest of
        /// that branch is not reached.
        /// </summary>
        public static bool DalvadexAndSamAndCustomerWant_65862()
        {
            return true;
        }

        ////////////////////////////////////////////////////////////////////////////////

        private static bool IsNewerVersion(string strCurVersion, string strNewerVersion)
        {
            // True only when the second argument is a strictly higher major.minor.patch version
            // than the first; "10.2.3" against "10.3.0" is true through the minor field. Both
            // strings need exactly three dot-separated integer fields, or the result is false.
            bool bRt = false;
            string[] astrNewerVer = strNewerVersion.ToString().Split('.');
            string[] astrCurVer = strCurVersion.Split('.');
            if (astrNewerVer.Length == 3 && astrCurVer.Length == 3)
            {
                int nMainCurrentVer = 0;
                int nMainDownloadVer = 0;
                if (int.TryParse(astrNewerVer[0], out nMainCurrentVer)
                    && int.TryParse(astrCurVer[0], out nMainDownloadVer))
                {

                    if (nMainCurrentVer > nMainDownloadVer)
                    {
                        bRt = true;
                    }
                    else if (nMainCurrentVer == nMainDownloadVer)
                    {
                        int nMinCurrentVer = 0;
                        int nMinDownloadVer = 0;
                        if (int.TryParse(astrNewerVer[1], out nMinCurrentVer)
                            && int.TryParse(astrCurVer[1], out nMinDownloadVer))
                        {
                            if (nMinCurrentVer > nMinDownloadVer)
                            {
                                bRt = true;
                            }
                            else if (nMinCurrentVer == nMinDownloadVer)
                            {
                                int nBugCurrentVer = 0;
                                int nBugDownloadVer = 0;
                                if (int.TryParse(astrNewerVer[2], out nBugCurrentVer)
                                    && int.TryParse(astrCurVer[2], out nBugDownloadVer))
                                {
                                    if (nBugCurrentVer > nBugDownloadVer)
                                    {
                                        bRt = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bRt;
        }

        /// <summary>
        /// With bNetworkAlive true, applies the reply in m_renewResult, which must already be
        /// filled by the worker; otherwise handles the offline case.
        /// </summary>
        public static void GetRenewData(bool bNetworkAlive)
        {
            #region 取得續約日期

            if (bNetworkAlive)
            {
                string strNewRenewDate = m_renewResult.renewDate;
                string strVkeyMsg = m_renewResult.vmsg;
                string strNewExpireDate = m_renewResult.expireDate;
                string strLatestVersion = m_renewResult.latestVerItem.verNo;
                string strLatestUrl = m_renewResult.latestVerItem.url;
                string strPlan = m_renewResult.plan;
                bool bSubscribe = m_renewResult.subscribe;
                int nVkey = m_renewResult.vkey;

                // Any service message is shown first, whatever the key status.
                if (strVkeyMsg.ToString() != "")
                {
                    MessageBox.Show(strVkeyMsg.ToString(), "DalvoTro 10 授權序號錯誤：");
                }

                // A negative vkey removes the local registration and the renewal data, then offers
                // to run the registration program and wait for it.
                if (nVkey < 0)
                {//序號錯誤
                    Register.DeleteMp4Key();
                    Register.UnRegisterLocal();

                    RemoveRenewData();

                    bool bDontAskAgain = true;
                    string strMsg = Lang.GetResource("frmRegister", "msgRenewFailAskRegister", "");
                    

                    string strYesOption = Lang.GetResource("frmRegister", "msgRegister", "");
                    string strNoOption = Lang.GetResource("frmRegister", "msgSkip", "");
                    if (frmMsgBox.ShowEx(strMsg, ref bDontAskAgain, MessageBoxButtons.YesNo, "DalvoTro", "", false, true, null, strYesOption, strNoOption) == DialogResult.Yes)
                    {
                        Global.ShExecAndWait(Global.AppPath + "\\register.exe", "register", true);
                    }

                }
                else
                {
                    // Saves the new dates, plan and subscription, and clears the open date and
                    // both block dates, which restarts any offline countdown.
                    Register.WriteRegINI("renew_date", strNewRenewDate);

                    Register.WriteRegINI("open_date", "");
                    Register.WriteRegINI("expire_date", strNewExpireDate);
                    Register.WriteRegINI("dalvadex_stunned_block_date1", "");
                    Register.WriteRegINI("dalvadex_stunned_block_date2", "");

                    Register.WriteRegINI("plan", strPlan.ToString());
                    Register.WriteRegINI("subscribe", bSubscribe.ToString());      
                }

                // The update prompt is checked whether or not the key was accepted.
                bool bShowUpdateMsg = IsNewerVersion(ProjectFsp.GetFspVer(Global.AppPath + "\\default.fsp"),strLatestVersion);

                if (bShowUpdateMsg)
                {
                    string strLatestVersionFromReg = Register.ReadRegINI("latest_version");
                    // A version stored under latest_version suppresses the prompt until the
                    // service reports a newer one.
                    if (strLatestVersionFromReg == "" || IsNewerVersion(strLatestVersionFromReg, strLatestVersion.ToString()))
                    {
                        bool bDontAskAgain = true;
                        string strMsg = Lang.GetResource("frmCommon", "msgHasNewVersion", "");

                        foreach (VerinfoStruct verInfo in m_renewResult.largerVerList)
                        {
                            strMsg += "\n";
                            strMsg += verInfo.note;
                        }


                        // Only an absolute http or https link is opened.
                        if (frmMsgBox.ShowEx(strMsg, ref bDontAskAgain, MessageBoxButtons.YesNo, "DalvoTro", Lang.GetResource("frmCommon", "msgIgnoreThisVersion", ""), false, true, null, "", "", true) == DialogResult.Yes)
                        {
                            Uri latestUri;
                            if (Uri.TryCreate(strLatestUrl, UriKind.Absolute, out latestUri)
                                && (latestUri.Scheme == Uri.UriSchemeHttp || latestUri.Scheme == Uri.UriSchemeHttps))
                            {
                                Process.Start(latestUri.AbsoluteUri);
                            }
                        }
                                                
                        // bDontAskAgain holds what ShowEx passed back through ref. When set, the
                        // offered version is stored; otherwise the stored version is cleared, so
                        // the prompt comes back.
                        if (bDontAskAgain)
                        {
                            Register.WriteRegINI("latest_version", strLatestVersion);
                        }
                        else
                        {
                            Register.WriteRegINI("latest_version", "");
                        }
                    }
                }
                    
            }
            else
            {
                if (DalvadexAndSamAndCustomerWant_65862() == true)
                {
                    return;
                }

                string strFirstOpenDate = Register.ReadRegINI("open_date");

                

                // The first offline start records today as the open date only when the block-date
                // check returns false.
                if (strFirstOpenDate == "")
                {
                    if (DalvadexWontStunned() == true)
                    {//先不鎖了
                        return;
                    }
                    else
                    {
                        DateTime dt = DateTime.Now;
                        strFirstOpenDate = dt.ToString("yyyy-MM-dd");
                        Register.WriteRegINI("open_date", strFirstOpenDate);
                    }
                }

                DateTime dtFirstOpen;




                if (DateTime.TryParseExact(strFirstOpenDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtFirstOpen) == true)
                {
                    // The registration is removed once the current time is more than ten days past
                    // the open date's midnight.
                    if (DateTime.Now - dtFirstOpen > new TimeSpan(10, 0, 0, 0))
                    {//已經超過十天，不給用了

                        Register.DeleteMp4Key();
                        Register.UnRegisterLocal();

                        RemoveRenewData();

                        return;
                    }
                    else
                    {

                        // Otherwise the message gets %s replaced by the cutoff date, which is the
                        // open date plus ten days.
                        frmMsgBox.ShowEx(Lang.GetResource("frmCommon", "msgNeedInternetRenew", "").Replace("%s", dtFirstOpen.AddDays(10).ToString("yyyy-MM-dd")));
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Returns false only once both block dates are stored and today is not the second one. The
        /// first call stores today as the first date; a call on a different day stores that day as
        /// the second. Calls on days A, B and C thus return true, true and false. A successful
        /// renewal and RemoveRenewData both clear the two keys.
        /// </summary>
        public static bool DalvadexWontStunned()
        {
            string strDateNow = DateTime.Now.ToString("yyyy-MM-dd");

            string date2 = Register.ReadRegINI("dalvadex_stunned_block_date2");

            if (date2 != "")
            {
                if (strDateNow == date2)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            string date1 = Register.ReadRegINI("dalvadex_stunned_block_date1");

            if (date1 != "")
            {
                if (strDateNow == date1)
                {
                    return true;
                }
                else
                {
                    Register.WriteRegINI("dalvadex_stunned_block_date2", strDateNow);
                    return true;
                }
            }


            Register.WriteRegINI("dalvadex_stunned_block_date1", strDateNow);
            return true;
        }

        /// <summary>
        /// Keeps expire_date, plan, subscribe and latest_version, which are not cleared here.
        /// </summary>
        public static void RemoveRenewData()
        {
            Register.WriteRegINI("sn1", "");
            Register.WriteRegINI("sn2", "");
            Register.WriteRegINI("sn3", "");
            Register.WriteRegINI("sn4", "");
            Register.WriteRegINI("checkcode", "");
            Register.WriteRegINI("activekey", "");
            Register.WriteRegINI("renew_date", "");
            Register.WriteRegINI("open_date", "");
            Register.WriteRegINI("dalvadex_stunned_block_date1", "");
            Register.WriteRegINI("dalvadex_stunned_block_date2", "");
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case UWM_RENEW_FINISH:

                    // The worker posts only with WParam 1, so the online path is taken.
                    GetRenewData(m.WParam == IntPtr.Zero? false : true);

                    Close();
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmRenew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmRenew";
            this.ShowInTaskbar = false;
            this.Text = "frmRenew";
            this.Load += new System.EventHandler(this.frmRenew_Load);
            this.ResumeLayout(false);
        }
    }
}
