/*
 * Pairs a borderless percentage text box with a narrow NumericUpDown and keeps them in step.
 * Spinner changes rewrite the text, and typed digits set the spinner. A shared flag stops each
 * update from echoing back. Callers read and write the spinner value.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
	public class PercentNumericUpDown : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// 設計工具所需的變數。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel PanelText;
		private System.Windows.Forms.TextBox txtVolPct;
		private System.Windows.Forms.NumericUpDown VolUpDown;

		private System.Windows.Forms.Label lPercent;

		/// <summary>
		/// Set while one control is updated from the other, so the resulting change event returns
		/// early.
		/// </summary>
		private bool m_bChangingVol = false;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 元件設計工具產生的程式碼
		/// <summary> 
		/// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
		/// 這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{
            this.PanelText = new System.Windows.Forms.Panel();
            this.lPercent = new System.Windows.Forms.Label();
            this.txtVolPct = new System.Windows.Forms.TextBox();
            this.VolUpDown = new System.Windows.Forms.NumericUpDown();
            this.PanelText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.VolUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // PanelText
            // 
            this.PanelText.BackColor = System.Drawing.Color.White;
            this.PanelText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.PanelText.Controls.Add(this.lPercent);
            this.PanelText.Controls.Add(this.txtVolPct);
            this.PanelText.Location = new System.Drawing.Point(0, 0);
            this.PanelText.Name = "PanelText";
            this.PanelText.Size = new System.Drawing.Size(65, 25);
            this.PanelText.TabIndex = 0;
            // 
            // lPercent
            // 
            this.lPercent.AutoSize = true;
            this.lPercent.Font = new System.Drawing.Font("PMingLiU", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lPercent.Location = new System.Drawing.Point(42, 3);
            this.lPercent.Name = "lPercent";
            this.lPercent.Size = new System.Drawing.Size(17, 13);
            this.lPercent.TabIndex = 1;
            this.lPercent.Text = "%";
            // 
            // txtVolPct
            // 
            this.txtVolPct.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtVolPct.Font = new System.Drawing.Font("PMingLiU", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.txtVolPct.Location = new System.Drawing.Point(0, 3);
            this.txtVolPct.MaxLength = 4;
            this.txtVolPct.Name = "txtVolPct";
            this.txtVolPct.ShortcutsEnabled = false;
            this.txtVolPct.Size = new System.Drawing.Size(42, 16);
            this.txtVolPct.TabIndex = 0;
            this.txtVolPct.Text = "100";
            this.txtVolPct.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtVolPct.TextChanged += new System.EventHandler(this.txtVolPct_TextChanged);
            this.txtVolPct.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtVolPct_KeyDown);
            this.txtVolPct.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtVolPct_KeyPress);
            this.txtVolPct.Leave += new System.EventHandler(this.txtVolPct_Leave);
            // 
            // VolUpDown
            // 
            this.VolUpDown.Increment = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.VolUpDown.Location = new System.Drawing.Point(66, 1);
            this.VolUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.VolUpDown.Name = "VolUpDown";
            this.VolUpDown.Size = new System.Drawing.Size(18, 22);
            this.VolUpDown.TabIndex = 1;
            this.VolUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.VolUpDown.ValueChanged += new System.EventHandler(this.VolUpDown_ValueChanged);
            // 
            // PercentNumericUpDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.VolUpDown);
            this.Controls.Add(this.PanelText);
            this.Name = "PercentNumericUpDown";
            this.Size = new System.Drawing.Size(84, 25);
            this.PanelText.ResumeLayout(false);
            this.PanelText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.VolUpDown)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		public PercentNumericUpDown()
		{
			// 此為 Windows Form 設計工具所需的方法。
			InitializeComponent();
		}

		private void VolUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_bChangingVol) return;
			m_bChangingVol = true;
			txtVolPct.Text = VolUpDown.Value.ToString();
			m_bChangingVol = false;
		}

		private void txtVolPct_TextChanged(object sender, System.EventArgs e)
		{
			if (m_bChangingVol) return;
			if (txtVolPct.Text == "") return;
			m_bChangingVol = true;
			// Only digits can be typed, up to four, so the text converts to a whole number.
			VolUpDown.Value = System.Convert.ToInt32(txtVolPct.Text);
			m_bChangingVol = false;
		}

		/// <summary>
		/// Setting Value raises ValueChanged, which also rewrites the text.
		/// </summary>
		public void SetVolume(int nValue)
		{
			VolUpDown.Value = nValue;
		}

		public int GetVolume()
		{
			return System.Convert.ToInt32(VolUpDown.Value);
		}

		/// <summary>
		/// Arrow keys step the spinner by 25, and its handler then updates the text.
		/// </summary>
		private void txtVolPct_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case System.Windows.Forms.Keys.Up:
					VolUpDown.UpButton();
					break;
				case System.Windows.Forms.Keys.Down:
					VolUpDown.DownButton();
					break;
			}
		}

		private void txtVolPct_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (('0' <= e.KeyChar && e.KeyChar <= '9') || char.IsControl(e.KeyChar))
			{
				e.Handled = false;
			}
			else
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// An emptied box gets the spinner value back, with the flag set so the text handler
		/// ignores it.
		/// </summary>
		private void txtVolPct_Leave(object sender, System.EventArgs e)
		{
			if (txtVolPct.Text == "")
			{
				m_bChangingVol = true;
				txtVolPct.Text = VolUpDown.Value.ToString();
				m_bChangingVol = false;
			}
		}
	}
}
