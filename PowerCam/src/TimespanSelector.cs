using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Edits a time in milliseconds, shown as seconds with one decimal (0.1 s steps of the
    /// value); the up/down arrows change it by ChangeUnit seconds. Minimum and Maximum are in ms.
    /// </summary>
    public class TimespanSelector : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private NumericUpDown numSec;
        private int m_nChangeUnit = 1;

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
            this.numSec = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numSec)).BeginInit();
            this.SuspendLayout();
            // 
            // numSec
            // 
            this.numSec.DecimalPlaces = 1;
            this.numSec.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numSec.Maximum = 359999.9m;
            this.numSec.Name = "numSec";
            this.numSec.TabIndex = 0;
            this.numSec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // TimespanSelector
            // 
            this.Controls.Add(this.numSec);
            this.Name = "TimespanSelector";
            this.Size = new System.Drawing.Size(96, 22);
            ((System.ComponentModel.ISupportInitialize)(this.numSec)).EndInit();
            this.ResumeLayout(false);
        }

        public TimespanSelector()
        {
            InitializeComponent();
        }

        public int TimespanInMs
        {
            get
            {
                return (int)Math.Round(numSec.Value * 1000);
            }
            set
            {
                decimal dSec = value / 1000m;
                numSec.Value = Math.Max(numSec.Minimum, Math.Min(numSec.Maximum, dSec));
            }
        }

        public int Maximum
        {
            get
            {
                return (int)(numSec.Maximum * 1000);
            }
            set
            {
                // NumericUpDown moves Value (and Minimum) into the new range itself.
                numSec.Maximum = value / 1000m;
            }
        }

        public int Minimum
        {
            get
            {
                return (int)(numSec.Minimum * 1000);
            }
            set
            {
                numSec.Minimum = value / 1000m;
            }
        }

        /// <summary>
        /// Seconds added or taken by one click of the arrows.
        /// </summary>
        public int ChangeUnit
        {
            get
            {
                return m_nChangeUnit;
            }
            set
            {
                m_nChangeUnit = value;
                numSec.Increment = value;
            }
        }
    }
}
