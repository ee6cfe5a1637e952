namespace PowerCam
{
    partial class frmSetVol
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
            this.cmdSet = new System.Windows.Forms.Button();
            this.optApplyCurSlide = new System.Windows.Forms.RadioButton();
            this.optApplyAllSlide = new System.Windows.Forms.RadioButton();
            this.VolUpDown = new PowerCam.PercentNumericUpDown();
            this.SuspendLayout();
            // 
            // cmdSet
            // 
            this.cmdSet.Location = new System.Drawing.Point(96, 9);
            this.cmdSet.Name = "cmdSet";
            this.cmdSet.Size = new System.Drawing.Size(49, 22);
            this.cmdSet.TabIndex = 0;
            this.cmdSet.Text = "Set";
            this.cmdSet.UseVisualStyleBackColor = true;
            this.cmdSet.Click += new System.EventHandler(this.cmdSet_Click);
            // 
            // optApplyCurSlide
            // 
            this.optApplyCurSlide.AutoSize = true;
            this.optApplyCurSlide.Checked = true;
            this.optApplyCurSlide.Location = new System.Drawing.Point(6, 39);
            this.optApplyCurSlide.Name = "optApplyCurSlide";
            this.optApplyCurSlide.Size = new System.Drawing.Size(107, 16);
            this.optApplyCurSlide.TabIndex = 1;
            this.optApplyCurSlide.TabStop = true;
            this.optApplyCurSlide.Text = "Apply to this slide";
            this.optApplyCurSlide.UseVisualStyleBackColor = true;
            // 
            // optApplyAllSlide
            // 
            this.optApplyAllSlide.AutoSize = true;
            this.optApplyAllSlide.Location = new System.Drawing.Point(5, 61);
            this.optApplyAllSlide.Name = "optApplyAllSlide";
            this.optApplyAllSlide.Size = new System.Drawing.Size(102, 16);
            this.optApplyAllSlide.TabIndex = 2;
            this.optApplyAllSlide.Text = "Apply to all slide";
            this.optApplyAllSlide.UseVisualStyleBackColor = true;
            // 
            // VolUpDown
            // 
            this.VolUpDown.Location = new System.Drawing.Point(6, 8);
            this.VolUpDown.Name = "VolUpDown";
            this.VolUpDown.Size = new System.Drawing.Size(84, 25);
            this.VolUpDown.TabIndex = 0;
            // 
            // frmSetVol
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(155, 85);
            this.Controls.Add(this.optApplyAllSlide);
            this.Controls.Add(this.optApplyCurSlide);
            this.Controls.Add(this.VolUpDown);
            this.Controls.Add(this.cmdSet);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Name = "frmSetVol";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSetVol";
            this.Load += new System.EventHandler(this.frmSetVol_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmSetVol_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button cmdSet;
        private PercentNumericUpDown VolUpDown;
        private System.Windows.Forms.RadioButton optApplyCurSlide;
        private System.Windows.Forms.RadioButton optApplyAllSlide;


    }
}
