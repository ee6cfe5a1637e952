/*
 * Dialog for editing the project attributes held in Global.Fsp. On load it copies the seven fields
 * into text boxes. Save refuses a blank title; otherwise it writes all seven back, persists them
 * through Global.FspSaveInSingleProj and closes. Cancel or Escape closes without touching
 * Global.Fsp.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PowerCam
{
    public class frmAbstract : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lTitle;
		private Label lAuthor;
		private Label lManager;
		private Label lCompany;
		private Label lCategory;
		private Label lKeywords;
		private Label lComments;
		private TextBox txtTitle;
		private TextBox txtAuthor;
		private TextBox txtManager;
		private TextBox txtCompany;
		private TextBox txtCategory;
		private TextBox txtKeywords;
		private TextBox txtComments;
		private Button cmdSave;
		private Button cmdCancel;

		public frmAbstract()
        {
            InitializeComponent();
        }

        private void frmAbstract_Load(object sender, EventArgs e)
        {
            txtTitle.Text = Global.Fsp.Title;
            txtAuthor.Text = Global.Fsp.Author;
            txtManager.Text = Global.Fsp.Manager;
            txtCompany.Text = Global.Fsp.Company;
            txtCategory.Text = Global.Fsp.Category;
            txtKeywords.Text = Global.Fsp.Keywords;
            txtComments.Text = Global.Fsp.Comments;
            // Runs after the boxes are filled, once the form is shown.
            Lang.FormCultureLanguage(this);
        }

        private void cmdSave_Click(object sender, EventArgs e)
        {
            // Trim makes a whitespace-only title count as blank, but the untrimmed text is what
            // gets stored.
            if (txtTitle.Text.Trim() == "")
            {
                MessageBox.Show(Lang.GetResource(this.Name, "msgTitle", ""));
                // Returning here leaves the dialog open with focus on the title box, so nothing is
                // written.
                this.txtTitle.Focus();
                return;
            }
            else
            {
                Global.Fsp.Title = txtTitle.Text;
                Global.Fsp.Author = txtAuthor.Text;
                Global.Fsp.Manager = txtManager.Text;
                Global.Fsp.Company = txtCompany.Text;
                Global.Fsp.Category = txtCategory.Text;
                Global.Fsp.Keywords = txtKeywords.Text;
                Global.Fsp.Comments = txtComments.Text;
                // The fields are assigned first so that this save sees the edited values.
                Global.FspSaveInSingleProj();
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CancelButton together with DialogResult.Cancel lets Escape or Cancel close the dialog
        /// with no handler running.
        /// </summary>
        private void InitializeComponent()
        {
            this.lTitle = new System.Windows.Forms.Label();
            this.lAuthor = new System.Windows.Forms.Label();
            this.lManager = new System.Windows.Forms.Label();
            this.lCompany = new System.Windows.Forms.Label();
            this.lCategory = new System.Windows.Forms.Label();
            this.lKeywords = new System.Windows.Forms.Label();
            this.lComments = new System.Windows.Forms.Label();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.txtAuthor = new System.Windows.Forms.TextBox();
            this.txtManager = new System.Windows.Forms.TextBox();
            this.txtCompany = new System.Windows.Forms.TextBox();
            this.txtCategory = new System.Windows.Forms.TextBox();
            this.txtKeywords = new System.Windows.Forms.TextBox();
            this.txtComments = new System.Windows.Forms.TextBox();
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lTitle
            // 
            this.lTitle.ForeColor = System.Drawing.Color.Teal;
            this.lTitle.Location = new System.Drawing.Point(16, 16);
            this.lTitle.Name = "lTitle";
            this.lTitle.Size = new System.Drawing.Size(57, 17);
            this.lTitle.TabIndex = 0;
            this.lTitle.Text = "Title";
            this.lTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lAuthor
            // 
            this.lAuthor.ForeColor = System.Drawing.Color.Teal;
            this.lAuthor.Location = new System.Drawing.Point(16, 40);
            this.lAuthor.Name = "lAuthor";
            this.lAuthor.Size = new System.Drawing.Size(57, 17);
            this.lAuthor.TabIndex = 1;
            this.lAuthor.Text = "Author";
            this.lAuthor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lManager
            // 
            this.lManager.ForeColor = System.Drawing.Color.Teal;
            this.lManager.Location = new System.Drawing.Point(16, 64);
            this.lManager.Name = "lManager";
            this.lManager.Size = new System.Drawing.Size(57, 17);
            this.lManager.TabIndex = 2;
            this.lManager.Text = "Manager";
            this.lManager.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lCompany
            // 
            this.lCompany.ForeColor = System.Drawing.Color.Teal;
            this.lCompany.Location = new System.Drawing.Point(16, 88);
            this.lCompany.Name = "lCompany";
            this.lCompany.Size = new System.Drawing.Size(57, 17);
            this.lCompany.TabIndex = 3;
            this.lCompany.Text = "Company";
            this.lCompany.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lCategory
            // 
            this.lCategory.ForeColor = System.Drawing.Color.Teal;
            this.lCategory.Location = new System.Drawing.Point(16, 128);
            this.lCategory.Name = "lCategory";
            this.lCategory.Size = new System.Drawing.Size(57, 17);
            this.lCategory.TabIndex = 4;
            this.lCategory.Text = "Category";
            this.lCategory.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lKeywords
            // 
            this.lKeywords.ForeColor = System.Drawing.Color.Teal;
            this.lKeywords.Location = new System.Drawing.Point(16, 152);
            this.lKeywords.Name = "lKeywords";
            this.lKeywords.Size = new System.Drawing.Size(57, 17);
            this.lKeywords.TabIndex = 5;
            this.lKeywords.Text = "Keywords";
            this.lKeywords.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lComments
            // 
            this.lComments.ForeColor = System.Drawing.Color.Teal;
            this.lComments.Location = new System.Drawing.Point(16, 176);
            this.lComments.Name = "lComments";
            this.lComments.Size = new System.Drawing.Size(57, 17);
            this.lComments.TabIndex = 6;
            this.lComments.Text = "Comments";
            this.lComments.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTitle
            // 
            this.txtTitle.Location = new System.Drawing.Point(80, 15);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(273, 22);
            this.txtTitle.TabIndex = 7;
            // 
            // txtAuthor
            // 
            this.txtAuthor.Location = new System.Drawing.Point(80, 39);
            this.txtAuthor.Name = "txtAuthor";
            this.txtAuthor.Size = new System.Drawing.Size(273, 22);
            this.txtAuthor.TabIndex = 8;
            // 
            // txtManager
            // 
            this.txtManager.Location = new System.Drawing.Point(80, 63);
            this.txtManager.Name = "txtManager";
            this.txtManager.Size = new System.Drawing.Size(273, 22);
            this.txtManager.TabIndex = 9;
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(80, 87);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.Size = new System.Drawing.Size(273, 22);
            this.txtCompany.TabIndex = 10;
            // 
            // txtCategory
            // 
            this.txtCategory.Location = new System.Drawing.Point(80, 127);
            this.txtCategory.Name = "txtCategory";
            this.txtCategory.Size = new System.Drawing.Size(273, 22);
            this.txtCategory.TabIndex = 11;
            // 
            // txtKeywords
            // 
            this.txtKeywords.Location = new System.Drawing.Point(80, 151);
            this.txtKeywords.Name = "txtKeywords";
            this.txtKeywords.Size = new System.Drawing.Size(273, 22);
            this.txtKeywords.TabIndex = 12;
            // 
            // txtComments
            // 
            this.txtComments.Location = new System.Drawing.Point(80, 175);
            this.txtComments.Multiline = true;
            this.txtComments.Name = "txtComments";
            this.txtComments.Size = new System.Drawing.Size(273, 140);
            this.txtComments.TabIndex = 13;
            // 
            // cmdSave
            // 
            this.cmdSave.Location = new System.Drawing.Point(216, 328);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(65, 25);
            this.cmdSave.TabIndex = 14;
            this.cmdSave.Text = "Save";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(288, 328);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(65, 25);
            this.cmdCancel.TabIndex = 15;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // frmAbstract
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(368, 367);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.txtComments);
            this.Controls.Add(this.txtKeywords);
            this.Controls.Add(this.txtCategory);
            this.Controls.Add(this.txtCompany);
            this.Controls.Add(this.txtManager);
            this.Controls.Add(this.txtAuthor);
            this.Controls.Add(this.txtTitle);
            this.Controls.Add(this.lComments);
            this.Controls.Add(this.lKeywords);
            this.Controls.Add(this.lCategory);
            this.Controls.Add(this.lCompany);
            this.Controls.Add(this.lManager);
            this.Controls.Add(this.lAuthor);
            this.Controls.Add(this.lTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbstract";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Project Attributes";
            this.Load += new System.EventHandler(this.frmAbstract_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
