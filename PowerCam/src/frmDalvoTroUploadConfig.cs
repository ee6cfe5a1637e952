/*
 * A settings dialog that keeps an upload server host, account, password, chosen folder and an
 * auto-upload flag in the registry through FsRegistry. On load it reads the saved values and
 * rebuilds the folder list from the stored JSON reply. The folder link and Save both post the
 * account and password over HTTPS to the getFolder endpoint and hand the JSON reply to
 * UpdateCombobox, which fills the combo and enables Save only when folders come back. Clicking the
 * combo opens a searchable drop-down form instead of the native list, and its close handler
 * selects the matching item. Save refreshes first and writes settings only when that refresh
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace PowerCam
{
    public class frmDalvoTroUploadConfig : Form
    {
        /// <summary>
        /// Swallows left-button-down messages and raises SimulatedDropDown in their place, so a
        /// mouse click never reaches the base ComboBox and the native list does not open; every
        /// other message goes to base.WndProc.
        /// </summary>
        public class SimulatedDropDownComboBox : ComboBox
        {
            private const int WM_LBUTTONDOWN = 513;

            public event EventHandler SimulatedDropDown;

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_LBUTTONDOWN)
                {
                    if (this.SimulatedDropDown != null)
                    {
                        this.SimulatedDropDown(this, new EventArgs());
                    }
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
        }

        /// <summary>
        /// Text is what the combo shows through ToString and what the drop-down's result is matched
        /// against; Value is the folder key saved as folderID.
        /// </summary>
        public class FolderItem
        {
            public string Text
            {
                get;
                set;
            }

            public string Value
            {
                get;
                set;
            }

            public override string ToString()
            {
                return this.Text;
            }
        }

        /// <summary>
        /// Cast from a number so it compiles against frameworks whose enum lacks the named TLS 1.3
        /// member; where setting it throws, RefreshFolders falls back to TLS 1.2 alone.
        /// </summary>
        private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

        /// <summary>
        /// Non-null only while a drop-down is open; the close handler unsubscribes and clears it.
        /// </summary>
        private frmSearchableDropDown m_frmDropDown;

        private IContainer components;

        private TextBox txtPassword;

        private TextBox txtAccount;

        private TextBox txtServerIP;

        private Label lPassword;

        private Label lFolder;

        private Label lAccount;

        private Label lUrl;

        private frmDalvoTroUploadConfig.SimulatedDropDownComboBox cmbFolder;

        private Label lGetFolder;

        private CheckBox chkAutoUpload;

        private Button cmdSave;

        private Button cmdCancel;

        /// <summary>
        /// Last server reply that UpdateCombobox accepted (or the stored one from load); saved as
        /// folderInfo and replayed on the next load.
        /// </summary>
        private string m_strRespJson = "";

        /// <summary>
        /// Folder key UpdateCombobox tries to reselect whenever it rebuilds the list.
        /// </summary>
        private string m_strFolderID = "";

        private string m_strFolderName = "";

        /// <summary>
        /// Handed to each new drop-down and read back when it closes, so its default carries over
        /// between openings of this form.
        /// </summary>
        private string m_strDefault = string.Empty;

        private Label lHttps;

        public frmDalvoTroUploadConfig()
        {
            this.InitializeComponent();
        }

        private void frmDalvoTroUploadConfig_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);

            this.txtServerIP.Text = FsRegistry.UGetSetting("upload", "serverIP", "").Trim();
            this.txtAccount.Text = FsRegistry.UGetSetting("upload", "account", "");
            this.txtPassword.Text = FsRegistry.UGetSetting("upload", "password", "");

            // With no stored folderID, "1" is the key UpdateCombobox will look for, and it falls
            // back to the first folder if none matches.
            this.m_strFolderID = FsRegistry.UGetSetting("upload", "folderID", "1");
            this.m_strFolderName = FsRegistry.UGetSetting("upload", "folderName", "1");
            this.m_strRespJson = FsRegistry.UGetSetting("upload", "folderInfo", "");
            // Replays the saved reply without messages; a parse failure is swallowed, leaving the
            // combo empty and Save disabled until folders are fetched.
            if (!string.IsNullOrEmpty(this.m_strRespJson))
            {
                try
                {
                    this.UpdateCombobox(this.m_strRespJson, false);
                }
                catch (Exception)
                {
                }
            }
            // Any stored value other than "0" checks the box.
            this.chkAutoUpload.Checked = (FsRegistry.GetSetting("upload", "autoupload", "0") != "0");
        }

        /// <summary>
        /// Returns true only when the server accepted the account and UpdateCombobox filled the list
        /// from its reply.
        /// </summary>
        private bool RefreshFolders(bool bShowFolderChangeMsg)
        {
            // Names every empty field, joined by ", ": with URL and password blank, the message is
            // the msgMissing text followed by "URL, Password", using the labels' current (possibly
            // localized) text.
            if (this.txtServerIP.Text == "" || this.txtAccount.Text == "" || this.txtPassword.Text == "")
            {
                string strMsg = "";
                if (this.txtServerIP.Text == "")
                {
                    strMsg += this.lUrl.Text;
                }
                if (this.txtAccount.Text == "")
                {
                    if (strMsg != "")
                    {
                        strMsg += ", ";
                    }
                    strMsg += this.lAccount.Text;
                }
                if (this.txtPassword.Text == "")
                {
                    if (strMsg != "")
                    {
                        strMsg += ", ";
                    }
                    strMsg += this.lPassword.Text;
                }
                strMsg = Lang.GetResource(base.Name, "msgMissing", "") + strMsg;
                MessageBox.Show(strMsg);
                return false;
            }

            // Writes the normalized host back into the box, so the request and the saved serverIP
            // both use the bare host.
            this.txtServerIP.Text = this.GetDomainName(this.txtServerIP.Text);

            try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | Tls13; } catch { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; }
            using (WebClient webClient = new WebClient())
            {
                webClient.Encoding = System.Text.Encoding.UTF8;
                NameValueCollection nameValueCollection = new NameValueCollection();
                nameValueCollection["account"] = this.txtAccount.Text;
                nameValueCollection["password"] = this.txtPassword.Text;
                try
                {
                    // Posts account and password as form fields; a parse error inside
                    // UpdateCombobox lands in the general catch below.
                    String respJson = Encoding.UTF8.GetString(webClient.UploadValues("https://" + this.txtServerIP.Text + "/service/dalvotro/getFolder", nameValueCollection));
                    if (!this.UpdateCombobox(respJson, bShowFolderChangeMsg))
                        return false;
                    // The reply is stored only after UpdateCombobox accepts it, so a refused or
                    // unparsable reply keeps the previous one for saving.
                    this.m_strRespJson = respJson;
                }
                catch (WebException ex)
                {
                    // These statuses mean no HTTP reply arrived, so they share one timeout
                    // message; 404 gets its own text, and anything else shows the exception
                    // message.
                    if (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.Timeout || ex.Status == WebExceptionStatus.NameResolutionFailure || ex.Status == WebExceptionStatus.RequestCanceled)
                    {
                        MessageBox.Show(Lang.GetResource("frmCommon", "msgTimeout", ""));
                    }
                    else if (ex.Response is HttpWebResponse)
                    {
                        HttpWebResponse httpWebResponse = (HttpWebResponse)ex.Response;
                        if (httpWebResponse.StatusCode == HttpStatusCode.NotFound)
                        {
                            MessageBox.Show(Lang.GetResource("frmCommon", "msg404", ""));
                        }
                        else
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    else
                    {
                        MessageBox.Show(ex.Message);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
            return true;
        }

        private void lGetFolder_Click(object sender, EventArgs e)
        {
            // Change messages are asked for only when the list already had items, that is on a
            // refresh rather than a first fetch.
            this.RefreshFolders(this.cmbFolder.Items.Count > 0);
        }

        private void cmdSave_Click(object sender, EventArgs e)
        {
            // Taking the current selection before refreshing lets the rebuilt list keep the user's
            // folder if the server still returns it. Save is enabled only by UpdateCombobox after
            // it selects an item.
            this.m_strFolderID = ((frmDalvoTroUploadConfig.FolderItem)this.cmbFolder.SelectedItem).Value;
            if (!this.RefreshFolders(false))
                return;

            // Written only after a successful refresh, so the stored host is the normalized one
            // and folderInfo matches the folders shown.
            FsRegistry.USaveSetting("upload", "serverIP", this.txtServerIP.Text);
            FsRegistry.USaveSetting("upload", "account", this.txtAccount.Text);
            FsRegistry.USaveSetting("upload", "password", this.txtPassword.Text);
            FsRegistry.USaveSetting("upload", "folderID", ((frmDalvoTroUploadConfig.FolderItem)this.cmbFolder.SelectedItem).Value);
            FsRegistry.USaveSetting("upload", "folderName", ((frmDalvoTroUploadConfig.FolderItem)this.cmbFolder.SelectedItem).Text);
            FsRegistry.USaveSetting("upload", "folderInfo", this.m_strRespJson);
            FsRegistry.SaveSetting("upload", "autoupload", (this.chkAutoUpload.Checked ? "1" : "0"));
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        private string GetDomainName(string strIP)
        {
            string ret = strIP.Trim();
            ret = ret.Replace("http://", "");
            if (ret.IndexOf("https://") >= 0)
                ret = ret.Replace("https://", "");

            int iSlash = ret.IndexOf('/');
            if(iSlash >= 0)
                ret = ret.Substring(0, iSlash);

            return ret;
        }

        /// <summary>
        /// Returns false and shows a message on a refused reply, a reply without folders, or an
        /// empty folder object; otherwise fills the combo, selects a folder and enables Save.
        /// </summary>
        private bool UpdateCombobox(string strJson, bool bShowFolderChangeMsg)
        {
            // {"ret":true,"folders":{"76b2c39":"HQ"}}
            // {"ret":false,"errInfo":"..."}
            JObject json = JObject.Parse(strJson);
            JToken tokenRet;
            // A reply without "ret" counts as success and goes straight to the folders check.
            if (json.TryGetValue("ret", out tokenRet))
            {
                bool bRet = tokenRet.ToObject<bool>();
                if (!bRet)
                {
                    string err = Lang.GetResource(this.Name, "msgFail", "");
                    JToken tokenErr;
                    if (json.TryGetValue("errInfo", out tokenErr))
                    {
                        // The server's errInfo replaces the localized msgFail text when present.
                        err = tokenErr.ToString();
                    }
                    MessageBox.Show(err);
                    return false;
                }
            }

            JToken tokenFolders;
            if (!json.TryGetValue("folders", out tokenFolders))
            {
                MessageBox.Show("no folders\n" + strJson);
                return false;
            }

            // Old keys in order; the new list counts as unchanged only if keys match position by
            // position, none are new and none are left over.
            List<string> keyList = new List<string>();
            // Old keys are copied before Clear, since the comparison below needs them.
            foreach(frmDalvoTroUploadConfig.FolderItem folderItem in this.cmbFolder.Items)
            {
                keyList.Add(folderItem.Value);
            }
            this.cmbFolder.Items.Clear();
            bool bSameAsBefore = true;
            foreach (JProperty folder in ((JObject)tokenFolders).Properties())
            {
                frmDalvoTroUploadConfig.FolderItem item = new FolderItem();
                // For {"76b2c39":"HQ"} the combo shows "# 76b2c39 HQ" and keeps "76b2c39" as the
                // key.
                item.Text = "# " + folder.Name + " " + folder.Value;
                item.Value = folder.Name;
                this.cmbFolder.Items.Add(item);

                // Old [a,b] against new [a,c] differs at the second key; old [a] against new [a,b]
                // has a new key; old [a,b] against new [a] leaves b over, caught after the loop.
                if (keyList.Count > 0)
                {
                    if (keyList[0] != folder.Name)
                        bSameAsBefore = false;
                    keyList.RemoveAt(0);
                }
                else
                    bSameAsBefore = false;
            }
            if (keyList.Count > 0)
                bSameAsBefore = false;

            if (this.cmbFolder.Items.Count > 0)
            {
                bool bFolderFound = false;
                // Reselects the remembered folder key; if it is gone the first folder is chosen
                // and bFolderFound stays false for the message below.
                for (int i = 0; i < this.cmbFolder.Items.Count; i++)
                {
                    if (((frmDalvoTroUploadConfig.FolderItem)this.cmbFolder.Items[i]).Value == this.m_strFolderID)
                    {
                        this.cmbFolder.SelectedIndex = i;
                        bFolderFound = true;
                        break;
                    }
                }
                if(!bFolderFound)
                    this.cmbFolder.SelectedIndex = 0;

                if (bShowFolderChangeMsg)
                {
                    // Unchanged list wins over the other messages; otherwise it reports an update
                    // when the saved folder survived, or names the lost folder through the %s
                    // placeholder.
                    if (bSameAsBefore)
                        MessageBox.Show(Lang.GetResource(this.Name, "msgFolderDoesntChange", ""));
                    else if (bFolderFound)
                        MessageBox.Show(Lang.GetResource(this.Name, "msgFolderUpdated", ""));
                    else
                        MessageBox.Show(Lang.GetResource(this.Name, "msgSelectedFolderChanged", "").Replace("%s", this.m_strFolderName));
                }

                this.cmbFolder.Enabled = true;
                this.cmdSave.Enabled = true;

                this.lGetFolder.Text = Lang.GetResource(this.Name, "lRefreshFolder", "");
            }
            else
            {
                // An empty folder object is a failure even when ret was true: Save is disabled and
                // the link returns to its first-fetch text.
                this.cmbFolder.Enabled = false;
                this.cmdSave.Enabled = false;

                this.lGetFolder.Text = Lang.GetResource(this.Name, "lGetFolder", "");

                string msgFail = Lang.GetResource(this.Name, "msgFail", "");
                MessageBox.Show(msgFail);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches the drop-down's result by display text, so the first item with that text is
        /// chosen and no match leaves the selection as it was.
        /// </summary>
        private void m_frmDropDown_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.m_strDefault = this.m_frmDropDown.m_strDefaultValue;
            string strFinalResult = this.m_frmDropDown.strFinalResult;
            for (int i = 0; i < this.cmbFolder.Items.Count; i++)
            {
                if (this.cmbFolder.Items[i].ToString() == strFinalResult)
                {
                    this.cmbFolder.SelectedIndex = i;
                    break;
                }
            }
            // Unsubscribing and clearing the field releases this drop-down; each click creates a
            // new one.
            this.m_frmDropDown.FormClosed -= new FormClosedEventHandler(this.m_frmDropDown_FormClosed);
            this.m_frmDropDown = null;
        }

        /// <summary>
        /// Runs on the combo's simulated drop-down; the list is a copy of the display texts, and
        /// Show is non-modal, so selection happens in the close handler.
        /// </summary>
        private void cmbFolder_Click(object sender, EventArgs e)
        {
            this.m_frmDropDown = new frmSearchableDropDown();
            this.m_frmDropDown.FormClosed += new FormClosedEventHandler(this.m_frmDropDown_FormClosed);
            // The combo's Location is relative to this form's client area, so converting through
            // the form puts the drop-down over the combo on screen.
            this.m_frmDropDown.Location = base.PointToScreen(this.cmbFolder.Location);
            this.m_frmDropDown.SetDefaultValue(this.m_strDefault);

            List<string> list = new List<string>();
            for (int i = 0; i < this.cmbFolder.Items.Count; i++)
            {
                list.Add(this.cmbFolder.Items[i].ToString());
            }
            this.m_frmDropDown.SetDataSource(list);
            this.m_frmDropDown.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The folder combo and Save start disabled; UpdateCombobox enables both once folders load,
        /// and the combo's SimulatedDropDown event is wired to cmbFolder_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtAccount = new System.Windows.Forms.TextBox();
            this.txtServerIP = new System.Windows.Forms.TextBox();
            this.lPassword = new System.Windows.Forms.Label();
            this.lFolder = new System.Windows.Forms.Label();
            this.lAccount = new System.Windows.Forms.Label();
            this.lUrl = new System.Windows.Forms.Label();
            this.cmbFolder = new PowerCam.frmDalvoTroUploadConfig.SimulatedDropDownComboBox();
            this.lGetFolder = new System.Windows.Forms.Label();
            this.chkAutoUpload = new System.Windows.Forms.CheckBox();
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.lHttps = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(83, 76);
            this.txtPassword.MaxLength = 20;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(129, 22);
            this.txtPassword.TabIndex = 23;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // txtAccount
            // 
            this.txtAccount.Location = new System.Drawing.Point(83, 44);
            this.txtAccount.MaxLength = 40;
            this.txtAccount.Name = "txtAccount";
            this.txtAccount.Size = new System.Drawing.Size(129, 22);
            this.txtAccount.TabIndex = 22;
            // 
            // txtServerIP
            // 
            this.txtServerIP.Location = new System.Drawing.Point(122, 12);
            this.txtServerIP.MaxLength = 50;
            this.txtServerIP.Name = "txtServerIP";
            this.txtServerIP.Size = new System.Drawing.Size(90, 22);
            this.txtServerIP.TabIndex = 21;
            // 
            // lPassword
            // 
            this.lPassword.ForeColor = System.Drawing.Color.Teal;
            this.lPassword.Location = new System.Drawing.Point(10, 77);
            this.lPassword.Name = "lPassword";
            this.lPassword.Size = new System.Drawing.Size(66, 17);
            this.lPassword.TabIndex = 20;
            this.lPassword.Text = "Password";
            this.lPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lFolder
            // 
            this.lFolder.ForeColor = System.Drawing.Color.Teal;
            this.lFolder.Location = new System.Drawing.Point(2, 115);
            this.lFolder.Name = "lFolder";
            this.lFolder.Size = new System.Drawing.Size(73, 17);
            this.lFolder.TabIndex = 19;
            this.lFolder.Text = "Folder";
            this.lFolder.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lAccount
            // 
            this.lAccount.ForeColor = System.Drawing.Color.Teal;
            this.lAccount.Location = new System.Drawing.Point(17, 45);
            this.lAccount.Name = "lAccount";
            this.lAccount.Size = new System.Drawing.Size(59, 17);
            this.lAccount.TabIndex = 18;
            this.lAccount.Text = "Account";
            this.lAccount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lUrl
            // 
            this.lUrl.ForeColor = System.Drawing.Color.Teal;
            this.lUrl.Location = new System.Drawing.Point(17, 13);
            this.lUrl.Name = "lUrl";
            this.lUrl.Size = new System.Drawing.Size(59, 17);
            this.lUrl.TabIndex = 17;
            this.lUrl.Text = "URL";
            this.lUrl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbFolder
            // 
            this.cmbFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFolder.Enabled = false;
            this.cmbFolder.FormattingEnabled = true;
            this.cmbFolder.Location = new System.Drawing.Point(83, 114);
            this.cmbFolder.Name = "cmbFolder";
            this.cmbFolder.Size = new System.Drawing.Size(247, 20);
            this.cmbFolder.TabIndex = 24;
            this.cmbFolder.SimulatedDropDown += new System.EventHandler(this.cmbFolder_Click);
            // 
            // lGetFolder
            // 
            this.lGetFolder.AutoSize = true;
            this.lGetFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lGetFolder.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lGetFolder.ForeColor = System.Drawing.Color.Blue;
            this.lGetFolder.Location = new System.Drawing.Point(81, 137);
            this.lGetFolder.Name = "lGetFolder";
            this.lGetFolder.Size = new System.Drawing.Size(101, 12);
            this.lGetFolder.TabIndex = 25;
            this.lGetFolder.Text = "取得授權的資料夾";
            this.lGetFolder.Click += new System.EventHandler(this.lGetFolder_Click);
            // 
            // chkAutoUpload
            // 
            this.chkAutoUpload.AutoSize = true;
            this.chkAutoUpload.Location = new System.Drawing.Point(83, 164);
            this.chkAutoUpload.Name = "chkAutoUpload";
            this.chkAutoUpload.Size = new System.Drawing.Size(120, 16);
            this.chkAutoUpload.TabIndex = 26;
            this.chkAutoUpload.Text = "錄影時，自動上傳";
            this.chkAutoUpload.UseVisualStyleBackColor = true;
            // 
            // cmdSave
            // 
            this.cmdSave.Enabled = false;
            this.cmdSave.Location = new System.Drawing.Point(174, 201);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(75, 23);
            this.cmdSave.TabIndex = 27;
            this.cmdSave.Text = "儲存";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(255, 201);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 28;
            this.cmdCancel.Text = "取消";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // lHttps
            // 
            this.lHttps.AutoSize = true;
            this.lHttps.Location = new System.Drawing.Point(82, 15);
            this.lHttps.Name = "lHttps";
            this.lHttps.Size = new System.Drawing.Size(36, 12);
            this.lHttps.TabIndex = 29;
            this.lHttps.Text = "https://";
            // 
            // frmDalvoTroUploadConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 245);
            this.Controls.Add(this.txtServerIP);
            this.Controls.Add(this.lHttps);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.chkAutoUpload);
            this.Controls.Add(this.lGetFolder);
            this.Controls.Add(this.cmbFolder);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtAccount);
            this.Controls.Add(this.lPassword);
            this.Controls.Add(this.lFolder);
            this.Controls.Add(this.lAccount);
            this.Controls.Add(this.lUrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDalvoTroUploadConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmDalvoTroUploadConfig";
            this.Load += new System.EventHandler(this.frmDalvoTroUploadConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
