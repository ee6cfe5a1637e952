using System;
using System.Drawing;
using System.Windows.Forms;

namespace SymeRex
{
  partial class frmCreateVideoPreview
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public Form m_frmPreviewVideo = null;
    public PowerCam.frmHidePreviewVideo m_frmHidePreviewVideo = null;

    Rectangle m_rcParent;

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
      this.lMsg = new System.Windows.Forms.Label();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lMsg
      // 
      this.lMsg.AutoSize = true;
      this.lMsg.Font = new System.Drawing.Font("PMingLiU", 13F);
      this.lMsg.ForeColor = System.Drawing.Color.White;
      this.lMsg.Location = new System.Drawing.Point(12, 21);
      this.lMsg.Name = "lMsg";
      this.lMsg.Size = new System.Drawing.Size(319, 18);
      this.lMsg.TabIndex = 0;
      this.lMsg.Text = " 請先確認影像位置、大小後再進行錄影";
      // 
      // btnOK
      // 
      this.btnOK.BackColor = System.Drawing.Color.White;
      this.btnOK.Location = new System.Drawing.Point(77, 53);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(86, 29);
      this.btnOK.TabIndex = 1;
      this.btnOK.Text = "開始錄影";
      this.btnOK.UseVisualStyleBackColor = false;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.BackColor = System.Drawing.Color.White;
      this.btnCancel.Location = new System.Drawing.Point(175, 53);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(86, 29);
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "取消";
      this.btnCancel.UseVisualStyleBackColor = false;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // frmCreateVideoPreview
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(98)))), ((int)(((byte)(98)))));
      this.ClientSize = new System.Drawing.Size(355, 104);
      this.ControlBox = false;
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.lMsg);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "frmCreateVideoPreview";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "frmCreateVideoPreview";
      this.Load += new System.EventHandler(this.frmCreateVideoPreview_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.Label lMsg;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
  }
}
