/*
 * A borderless, topmost pop-up for picking one string from a list filtered by case-insensitive
 * substring match on what the user types. SetDataSource and SetDefaultValue load it, and each key
 * release refilters the list. Arrow keys move the selection; Enter or a click copies the selected
 * item into strFinalResult and closes the form, while Escape restores the default text. While
 * loaded, the form is an application message filter and closes on any message that arrives when it
 * is visible but not the active form, so it dismisses like a drop-down when focus leaves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PowerCam
{
    public class frmSearchableDropDown : Form, IMessageFilter
    {

        /// <summary>
        /// These are the form heights with and without the list, taken from control bottoms at
        /// load; switching Height between them shows or hides the list area.
        /// </summary>
        private int m_nFullHeight;
        private int m_nSmallHeight;

        private IContainer components;
        private ListBox listResults;
        private TextBox txtInput;

        List<string> m_listDataSource = new List<string>();
        /// <summary>
        /// The text Escape restores; a confirmed choice first overwrites it with the text typed
        /// before the choice.
        /// </summary>
        public string m_strDefaultValue = string.Empty;
        /// <summary>
        /// Stays empty unless an item is confirmed by Enter or a click.
        /// </summary>
        public string strFinalResult = "";

        public frmSearchableDropDown()
        {
            this.InitializeComponent();
        }

        private void frmSearchableDropDown_Load(object sender, EventArgs e)
        {
            // The matching removal in FormClosing stops the application from calling into this
            // form after it closes.
            Application.AddMessageFilter(this);

            m_nFullHeight = listResults.Bottom;
            m_nSmallHeight = txtInput.Bottom;
        }

        private void frmSearchableDropDown_FormClosing(object sender, FormClosingEventArgs e)
        {
            Application.RemoveMessageFilter(this);
        }

        private void txtInput_Enter(object sender, EventArgs e)
        {
            listResults.Visible = true;
            this.Height = m_nFullHeight;
        }

        /// <summary>
        /// Because this runs on KeyUp, FilterList sees the text after the key's edit has been
        /// applied.
        /// </summary>
        private void txtInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
                {
                    // Move the selection down when the down arrow is pressed
                    if (listResults.SelectedIndex < listResults.Items.Count - 1)
                    {
                        listResults.SelectedIndex++;
                    }
                    e.Handled = true; // Prevent the keypress from being processed further
                }
                else if (e.KeyCode == Keys.Up)
                {
                    // Move the selection up when the up arrow is pressed
                    if (listResults.SelectedIndex > 0)
                    {
                        listResults.SelectedIndex--;
                    }
                    e.Handled = true; // Prevent the keypress from being processed further
                }
                else if (e.KeyCode == Keys.Return)
                {
                    if (listResults.SelectedItem != null)
                    {
                        // The typed text becomes the new default before the chosen item replaces
                        // it.
                        m_strDefaultValue = txtInput.Text;
                        txtInput.Text = listResults.SelectedItem.ToString();
                        txtInput.SelectionStart = txtInput.Text.Length;
                        strFinalResult = txtInput.Text;
                        Close();
                    }
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    txtInput.Text = m_strDefaultValue;
                    // Refilters so the list matches the restored text.
                    FilterList(txtInput.Text);
                    txtInput.SelectionStart = txtInput.Text.Length;
                    e.Handled = true;
                }
                else
                    FilterList(txtInput.Text);
        }

        private void listResult_Click(object sender, EventArgs e)
        {
            if (listResults.SelectedItem != null)
            {
                m_strDefaultValue = txtInput.Text;
                txtInput.Text = listResults.SelectedItem.ToString();
                strFinalResult = txtInput.Text;
                Close();
            }
        }

        /// <summary>
        /// Rebuilds the list from items containing keyword regardless of case; an empty keyword
        /// matches every item. The first match is preselected, so Enter picks it without using the
        /// arrows.
        /// </summary>
        private void FilterList(String keyword)
        {
                List<string> filteredItems = m_listDataSource
                    .Where(item => item.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                    .ToList(); // Filter items

                listResults.Items.Clear();
                foreach (var item in filteredItems) // Add matching items
                {
                    listResults.Items.Add(item);
                }

                listResults.Visible = filteredItems.Any();
                if (listResults.Visible)
                    this.Height = m_nFullHeight;
                else
                    this.Height = m_nSmallHeight;

                if (listResults.Items.Count > 0)
                {
                    listResults.SelectedIndex = 0;
                }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (Visible)
            {
                if (Form.ActiveForm == null || !Form.ActiveForm.Equals(this))
                {
                    Close();
                }
            }
            // Returning false lets every message continue to normal dispatch; the check above only
            // closes the form.
            return false;
        }

        private Control FindControlAtPoint(Form form, Point point)
        {
            Point pt = form.PointToClient(point);
            return form.GetChildAtPoint(pt);
        }

        public void SetDataSource(List<string> items)
        {
            // The caller's list is kept by reference and immediately filtered by the current text.
            m_listDataSource = items;
            FilterList(txtInput.Text);
        }

        public void SetDefaultValue(string value)
        {
            m_strDefaultValue = value;
            // Setting Text here does not refilter; the list is rebuilt on the next key release or
            // SetDataSource call.
            txtInput.Text = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listResults = new ListBox();
            this.txtInput = new TextBox();
            this.SuspendLayout();
            // 
            // listResults
            // 
            this.listResults.FormattingEnabled = true;
            this.listResults.ItemHeight = 12;
            this.listResults.Location = new Point(0, 24);
            this.listResults.Name = "listResults";
            this.listResults.Size = new Size(247, 100);
            this.listResults.TabIndex = 1;
            this.listResults.TabStop = false;
            this.listResults.Click += new EventHandler(this.listResult_Click);
            // 
            // txtInput
            // 
            this.txtInput.Location = new Point(0, 0);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new Size(247, 22);
            this.txtInput.TabIndex = 0;
            this.txtInput.Enter += new EventHandler(this.txtInput_Enter);
            this.txtInput.KeyUp += new KeyEventHandler(this.txtInput_KeyUp);
            // 
            // frmSearchableDropDown
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(250, 124);
            this.Controls.Add(this.txtInput);
            this.Controls.Add(this.listResults);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmSearchableDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "frmSearchableDropDown";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.frmSearchableDropDown_FormClosing);
            this.Load += new EventHandler(this.frmSearchableDropDown_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
