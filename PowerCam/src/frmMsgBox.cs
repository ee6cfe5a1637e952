/*
 * Builds a dialog whose height follows the message: a wrapped label or a 200-pixel scrolling box,
 * then the optional check box, then a row of buttons made in code from the MessageBoxButtons
 * value. Each button carries its DialogResult in Tag, and btn_Click copies that to the form.
 * ShowEx constructs the box, shows it modally, copies the check box back into the caller's ref
 * bool before disposal and returns the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Message box with an optional check box (by default "don't show this again"). The check
    /// box shows when bShowCheck is true and starts as bChecked; ShowEx hands its state back
    /// through ref bool and returns the button pressed.
    /// </summary>
    public class frmMsgBox : Form
    {
        /// <summary>
        /// Width of the message area. Buttons align to MSG_WIDTH + 12, and the client area is
        /// MSG_WIDTH + 24 wide.
        /// </summary>
        private const int MSG_WIDTH = 400;
        private System.ComponentModel.IContainer components = null;
        private Label lMsg;
        private TextBox txtMsg;
        private CheckBox chkDontAsk;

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
            this.lMsg = new System.Windows.Forms.Label();
            this.txtMsg = new System.Windows.Forms.TextBox();
            this.chkDontAsk = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lMsg
            // 
            this.lMsg.Location = new System.Drawing.Point(12, 15);
            this.lMsg.Name = "lMsg";
            this.lMsg.TabIndex = 0;
            // 
            // txtMsg
            // 
            this.txtMsg.Location = new System.Drawing.Point(12, 12);
            this.txtMsg.Multiline = true;
            this.txtMsg.Name = "txtMsg";
            this.txtMsg.ReadOnly = true;
            this.txtMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMsg.Size = new System.Drawing.Size(MSG_WIDTH, 200);
            this.txtMsg.TabIndex = 0;
            this.txtMsg.TabStop = false;
            this.txtMsg.Visible = false;
            // 
            // chkDontAsk
            // 
            this.chkDontAsk.AutoSize = true;
            this.chkDontAsk.Name = "chkDontAsk";
            this.chkDontAsk.TabIndex = 1;
            this.chkDontAsk.Text = "Don't show this message again";
            this.chkDontAsk.UseVisualStyleBackColor = true;
            // 
            // frmMsgBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(424, 120);
            this.Controls.Add(this.chkDontAsk);
            this.Controls.Add(this.txtMsg);
            this.Controls.Add(this.lMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMsgBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmMsgBox";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public frmMsgBox(string msg, ref bool bCheck, MessageBoxButtons buttons, string title, string checkText, bool bChecked, bool bShowCheck, string yesText, string noText)
            : this(msg, ref bCheck, buttons, title, checkText, bChecked, bShowCheck, yesText, noText, false)
        {
        }

        /// <summary>
        /// bScrollText puts the message into a scrolling read-only box, for messages of any
        /// length (e.g. a list of version notes).
        /// </summary>
        private frmMsgBox(string msg, ref bool bCheck, MessageBoxButtons buttons, string title, string checkText, bool bChecked, bool bShowCheck, string yesText, string noText, bool bScrollText)
        {
            InitializeComponent();
            Lang.FormCultureLanguage(this);

            this.Text = string.IsNullOrEmpty(title) ? Global.MsgTitle : title;
            if (!string.IsNullOrEmpty(checkText))
                chkDontAsk.Text = checkText;
            chkDontAsk.Checked = bChecked;
            chkDontAsk.Visible = bShowCheck;
            // Gives the caller the starting state. A ref parameter cannot be kept for later, so
            // ShowEx reads the check box again after the dialog closes.
            bCheck = chkDontAsk.Checked;

            int nTop;
            if (bScrollText)
            {
                // Collapses CRLF to LF first and then turns every LF into CRLF, so both endings
                // become CRLF without doubling; a multiline TextBox needs CRLF to break lines. For
                // example "a\nb\r\nc" becomes "a\r\nb\r\nc".
                txtMsg.Text = (msg ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
                txtMsg.Visible = true;
                lMsg.Visible = false;
                nTop = txtMsg.Bottom;
            }
            else
            {
                // Long lines wrap at MSG_WIDTH; the label grows to the wrapped height.
                lMsg.Text = msg;
                // Height 0 with WordBreak measures the text wrapped at MSG_WIDTH. For example, a
                // measured height of 45 gives a 400 x 49 label whose Bottom is 64.
                lMsg.Size = new Size(MSG_WIDTH, TextRenderer.MeasureText(msg ?? "", lMsg.Font, new Size(MSG_WIDTH, 0), TextFormatFlags.WordBreak).Height + 4);
                nTop = lMsg.Bottom;
            }
            nTop += 15;
            if (bShowCheck)
            {
                chkDontAsk.Location = new Point(12, nTop);
                nTop += chkDontAsk.PreferredSize.Height + 10;
            }

            // The buttons MessageBox would give, right-aligned on the last row. Without a Cancel
            // (or a lone OK) the box cannot be closed other than by a button, as with MessageBox.
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.YesNoCancel: results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.RetryCancel: results = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                default: results = new DialogResult[] { DialogResult.OK }; break;
            }
            this.ControlBox = (Array.IndexOf(results, DialogResult.Cancel) >= 0 || buttons == MessageBoxButtons.OK);

            int nRight = MSG_WIDTH + 12;
            // Buttons are built right to left, each placed left of the previous one with an
            // 8-pixel gap. For YesNoCancel with 75-pixel buttons, Cancel spans 337..412, No spans
            // 254..329 and Yes spans 171..246.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                Button btn = new Button();
                btn.Name = "btn" + results[i].ToString();
                btn.Tag = results[i];
                btn.Text = Lang.GetResource(this.Name, btn.Name, results[i].ToString());
                if (results[i] == DialogResult.Yes && !string.IsNullOrEmpty(yesText))
                    btn.Text = yesText;
                if (results[i] == DialogResult.No && !string.IsNullOrEmpty(noText))
                    btn.Text = noText;
                btn.Size = new Size(Math.Max(75, btn.PreferredSize.Width + 10), 25);
                btn.Location = new Point(nRight - btn.Width, nTop);
                // TabIndex follows the array order, so Tab moves left to right even though the
                // buttons are added right to left. The check box keeps index 1.
                btn.TabIndex = 2 + i;
                btn.UseVisualStyleBackColor = true;
                btn.Click += new EventHandler(btn_Click);
                this.Controls.Add(btn);
                nRight = btn.Left - 8;

                // The first button of each set (OK, Yes, Retry or Abort) answers Enter.
                if (i == 0)
                    this.AcceptButton = btn;
                // In an OK-only box, the OK button also answers Esc.
                if (results[i] == DialogResult.Cancel || buttons == MessageBoxButtons.OK)
                    this.CancelButton = btn;
            }
            // The height is the last row's top plus the 25-pixel button row and a 12-pixel margin.
            this.ClientSize = new Size(MSG_WIDTH + 24, nTop + 25 + 12);
        }

        private void btn_Click(object sender, EventArgs e)
        {
            // Setting DialogResult ends a modal box; Close ends one shown with Show().
            this.DialogResult = (DialogResult)((Button)sender).Tag;
            this.Close();
        }

        public static DialogResult ShowEx(string msg)
        {
            bool bCheck = false;
            // A plain OK box with no check box and no owner.
            return ShowEx(msg, ref bCheck, MessageBoxButtons.OK, "", "", false, false, null, "", "");
        }

        public static DialogResult ShowEx(string msg, ref bool bCheck, string title, string checkText, bool bChecked, bool bShowCheck)
        {
            return ShowEx(msg, ref bCheck, MessageBoxButtons.OK, title, checkText, bChecked, bShowCheck, null, "", "");
        }

        public static DialogResult ShowEx(string msg, ref bool bCheck, MessageBoxButtons buttons, string title, string checkText, bool bChecked, bool bShowCheck, IWin32Window owner, string yesText, string noText, bool bScrollText = false)
        {
            using (frmMsgBox frm = new frmMsgBox(msg, ref bCheck, buttons, title, checkText, bChecked, bShowCheck, yesText, noText, bScrollText))
            {
                DialogResult rslt = (owner != null) ? frm.ShowDialog(owner) : frm.ShowDialog();
                // This is read inside the using block: after ShowDialog returns, the form is
                // hidden but not yet disposed, so its controls can still be read.
                bCheck = frm.chkDontAsk.Checked;
                return rslt;
            }
        }
    }
}
