/*
 * Small tool window that wraps a TimespanSelector. It exposes the selector's value and limits in
 * milliseconds and raises TimespanChanged when Set is pressed. The properties pass straight
 * through to the selector, and pressing Set does not close the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PowerCam
{
    public class frmSetPos : Form
    {
        private System.ComponentModel.IContainer components;
        private TimespanSelector TimespanSelect;
        private Button cmdSet;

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
            this.TimespanSelect = new TimespanSelector();
            this.cmdSet = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TimespanSelect
            // 
            this.TimespanSelect.ChangeUnit = 1;
            this.TimespanSelect.Location = new System.Drawing.Point(4, 5);
            this.TimespanSelect.Margin = new System.Windows.Forms.Padding(0);
            this.TimespanSelect.Maximum = 359999900;
            this.TimespanSelect.Minimum = 0;
            this.TimespanSelect.Name = "TimespanSelect";
            this.TimespanSelect.Size = new System.Drawing.Size(96, 22);
            this.TimespanSelect.TabIndex = 0;
            this.TimespanSelect.TimespanInMs = 0;
            // 
            // cmdSet
            // 
            this.cmdSet.Location = new System.Drawing.Point(103, 4);
            this.cmdSet.Name = "cmdSet";
            this.cmdSet.Size = new System.Drawing.Size(53, 23);
            this.cmdSet.TabIndex = 1;
            this.cmdSet.Text = "設定";
            this.cmdSet.UseVisualStyleBackColor = true;
            this.cmdSet.Click += new System.EventHandler(this.cmdSet_Click);
            // 
            // frmSetPos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(161, 33);
            this.Controls.Add(this.cmdSet);
            this.Controls.Add(this.TimespanSelect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmSetPos";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSetPos";
            this.Load += new System.EventHandler(this.frmSetPos_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Raised only from cmdSet_Click, carrying the selector's current value in milliseconds.
        /// </summary>
        public event EventHandler<SetPosEventArgs> TimespanChanged;

        /// <summary>
        /// Reads and writes the selector directly; this form does no range checking of its own.
        /// </summary>
        public int Timespan
        {
            set
            {
                TimespanSelect.TimespanInMs = value;
            }
            get
            {
                return TimespanSelect.TimespanInMs;
            }
        }

        /// <summary>
        /// Sets the selector's upper bound; the designer starts it at 359999900.
        /// </summary>
        public int MaxTimespan
        {
            set
            {
                TimespanSelect.Maximum = value;
            }
            get
            {
                return TimespanSelect.Maximum;
            }
        }

        /// <summary>
        /// Sets the selector's lower bound, which starts at 0.
        /// </summary>
        public int MinTimespan
        {
            set
            {
                TimespanSelect.Minimum = value;
            }
            get
            {
                return TimespanSelect.Minimum;
            }
        }

        public frmSetPos()
        {
            InitializeComponent();
        }

        private void frmSetPos_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);
        }

        /// <summary>
        /// With no subscribers, pressing Set does nothing.
        /// </summary>
        private void cmdSet_Click(object sender, EventArgs e)
        {
            //將設定的位置回傳
            if (TimespanChanged != null)
                TimespanChanged(this, new SetPosEventArgs(TimespanSelect.TimespanInMs));
        }

    }
}
