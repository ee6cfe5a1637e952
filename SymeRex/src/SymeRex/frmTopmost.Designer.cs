using System;
using System.Windows.Forms;

namespace SymeRex
{
  partial class frmTopmost
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tmrUnload = new System.Windows.Forms.Timer();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // tmrUnload
      // 
      this.tmrUnload.Interval = 3000;
      this.tmrUnload.Tick += new System.EventHandler(this.tmrUnload_Tick);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Microsoft JhengHei", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
      this.label1.ForeColor = System.Drawing.Color.White;
      this.label1.Location = new System.Drawing.Point(29, 15);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(130, 19);
      this.label1.TabIndex = 0;
      this.label1.Text = "開始播放投影片 ...";
      // 
      // frmTopmost
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.Color.Black;
      this.ClientSize = new System.Drawing.Size(310, 262);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "frmTopmost";
      this.ShowInTaskbar = false;
      this.Text = "frmTopmost";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTopmost_FormClosing);
      this.Load += new System.EventHandler(this.frmTopmost_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private Timer tmrUnload;
    private Label label1;
  }
}
