using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PowerCam;
using System.Drawing;

namespace SymeRex 
{
  partial class frmRecStatus
  {
    [DllImport("gdi32")]
    private static extern int GetDeviceCaps(int hdc, int nIndex);
    [DllImport("User32.dll")]
    private static extern int GetWindowDC(int hWnd);
    [DllImport("User32.dll")]
    public static extern int GetDesktopWindow();
    [DllImport("User32.dll")]
    private static extern int ReleaseDC(int hWnd, int hDC);

    [DllImport("user32.dll")]
    public static extern void mouse_event(long dwFlags, long dx, long dy, long cButtons, long dwExtraInfo);
 
    private int _formWidth = 69;
    private int _formHeight = 16;

    private Stopwatch watch;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public frmRecStatus()
    {
      InitializeComponent();

      int x, y;
      int hdc = GetWindowDC(GetDesktopWindow());
      x = GetDeviceCaps(hdc, 8);
      y = GetDeviceCaps(hdc, 10);
      ReleaseDC(GetDesktopWindow(), hdc);

      WindowState = FormWindowState.Normal;
      
      BackColor = Color.White;
      this.Opacity = 0.6;
      
      this.labelRecTime.Visible = true;
      TopMost = true;

      _formWidth = this.labelRecTime.Width + this.labelRecTime.Left * 2;
      _formHeight = this.labelRecTime.Height + this.labelRecTime.Top * 4;
      
      this.Left = x - _formWidth - 10;
      this.Top = y - _formHeight - 10;
    }

    private void frmRecStatus_Load(object sender, EventArgs e)
    {
      this.Width = _formWidth;
      this.Height = _formHeight;

      watch = new Stopwatch();
      watch.Start();

      this.timerFocus.Enabled = true;
      this.timerClock.Enabled = true;
    }

    private void frmRecStatus_FormClosing(object sender, FormClosingEventArgs e)
    {
      watch.Stop();
    }  

    private void timerClock_Tick(object sender, EventArgs e)
    {
      this.labelRecTime.Text = "REC " + watch.Elapsed.ToString(@"h\:mm\:ss");
    }

    private void timerFocus_Tick(object sender, EventArgs e)
    {
      this.timerFocus.Enabled = false;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.labelRecTime = new System.Windows.Forms.Label();
      this.timerClock = new System.Windows.Forms.Timer(this.components);
      this.timerFocus = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      // 
      // labelRecTime
      // 
      this.labelRecTime.AutoSize = true;
      this.labelRecTime.ForeColor = System.Drawing.Color.Red;
      this.labelRecTime.Location = new System.Drawing.Point(1, 1);
      this.labelRecTime.Margin = new System.Windows.Forms.Padding(0);
      this.labelRecTime.Name = "labelRecTime";
      this.labelRecTime.Size = new System.Drawing.Size(67, 12);
      this.labelRecTime.TabIndex = 0;
      this.labelRecTime.Text = "REC 0:00:00";
      this.labelRecTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.labelRecTime.Visible = false;
      // 
      // timerClock
      // 
      this.timerClock.Interval = 500;
      this.timerClock.Tick += new System.EventHandler(this.timerClock_Tick);
      // 
      // timerFocus
      // 
      this.timerFocus.Interval = 450;
      this.timerFocus.Tick += new System.EventHandler(this.timerFocus_Tick);
      // 
      // frmRecStatus
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
      this.ClientSize = new System.Drawing.Size(69, 16);
      this.Controls.Add(this.labelRecTime);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "frmRecStatus";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmRecStatus_FormClosing);
      this.Load += new System.EventHandler(this.frmRecStatus_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.Label labelRecTime;
    private System.Windows.Forms.Timer timerClock;
    private System.Windows.Forms.Timer timerFocus;

  }
}
