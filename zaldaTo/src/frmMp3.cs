/*
 * Exports the open project's audio as one mp3 per chapter into a new folder beside the project
 * file. Load picks a folder name that is not yet taken and starts a one-shot timer. The tick
 * handler collects the chapters and runs SplitAndConvertFile, which extracts each chapter to a wav
 * and then encodes it to mp3. Each wait loop polls its worker, pumps messages with
 * Application.DoEvents and checks m_bCancel, which the Cancel button sets in the meantime. The
 * button's text doubles as state: until it equals m_strExit, a click only requests cancellation
 * and closing the form is refused.
 */
using PowerCam;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace zaldaTo
{
	public class frmMp3 : Form
	{
		private IContainer components;

		private Label lPath;

		private Label txtSplit;

		private Label txtConvert;

		private ProgressBar ProgressBar1;

		private Label Line1;

		private Button cmdCancel;

		private Label lNote;

		private System.Windows.Forms.Timer Timer1;

		/// <summary>
		/// Placed at x=1000, beyond the 441-pixel-wide client area, so the control is not visible;
		/// its OnSplitFinished event is what SplitFile waits for.
		/// </summary>
		private AxFSEDITORLib.AxEditor fsEditor;

		/// <summary>
		/// Set in Load, for example "&lt;project file&gt;.mp3" or "&lt;project file&gt;.mp3(2)"
		/// when earlier names exist.
		/// </summary>
		private string m_strMp3Folder;

		private string m_strFinish;

		private string m_strCancel;

		/// <summary>
		/// Comparing cmdCancel.Text with this text tells the handlers whether the job has ended.
		/// </summary>
		private string m_strExit;

		/// <summary>
		/// Copied from Global.Fsp.Duration; the last chapter ends here and every progress
		/// percentage divides by it.
		/// </summary>
		private int m_nTotalDuration;

		private bool m_bCancel;

		/// <summary>
		/// Cleared by SplitFile before the split starts and set by fsEditor_OnSplitFinished to end
		/// its wait loop.
		/// </summary>
		private bool m_bFinish;

		/// <summary>
		/// ConvertFile starts a conversion here, then polls Fs2Mp3FrameTime until it returns -1.
		/// </summary>
		[DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
		private static extern int Fs2Mp3(string strFsName, string strMp3Name);

		[DllImport("fsOptimize.dll")]
		private static extern int StopFs2Mp3();

		[DllImport("fsOptimize.dll")]
		private static extern int Fs2Mp3FrameTime();

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(frmMp3));
			this.lPath = new System.Windows.Forms.Label();
			this.txtSplit = new System.Windows.Forms.Label();
			this.txtConvert = new System.Windows.Forms.Label();
			this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
			this.Line1 = new System.Windows.Forms.Label();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.lNote = new System.Windows.Forms.Label();
			this.Timer1 = new System.Windows.Forms.Timer(this.components);
			this.fsEditor = new AxFSEDITORLib.AxEditor();
			((System.ComponentModel.ISupportInitialize)(this.fsEditor)).BeginInit();
			base.SuspendLayout();
			this.lPath.Font = new System.Drawing.Font("PMingLiU", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 136);
			this.lPath.Location = new System.Drawing.Point(8, 8);
			this.lPath.Name = "lPath";
			this.lPath.Size = new System.Drawing.Size(425, 25);
			this.lPath.TabIndex = 0;
			this.lPath.Text = "Publish Path:";
			this.txtSplit.AutoSize = true;
			this.txtSplit.Location = new System.Drawing.Point(8, 37);
			this.txtSplit.Name = "txtSplit";
			this.txtSplit.Size = new System.Drawing.Size(90, 12);
			this.txtSplit.TabIndex = 1;
			this.txtSplit.Text = "1. Split media file.";
			this.txtConvert.AutoSize = true;
			this.txtConvert.Location = new System.Drawing.Point(8, 61);
			this.txtConvert.Name = "txtConvert";
			this.txtConvert.Size = new System.Drawing.Size(143, 12);
			this.txtConvert.TabIndex = 2;
			this.txtConvert.Text = "2. Convert media file to mp3.";
			this.ProgressBar1.Location = new System.Drawing.Point(8, 88);
			this.ProgressBar1.Name = "ProgressBar1";
			this.ProgressBar1.Size = new System.Drawing.Size(425, 17);
			this.ProgressBar1.TabIndex = 3;
			this.Line1.BackColor = System.Drawing.Color.Gray;
			this.Line1.Location = new System.Drawing.Point(8, 152);
			this.Line1.Name = "Line1";
			this.Line1.Size = new System.Drawing.Size(424, 1);
			this.Line1.TabIndex = 4;
			this.Line1.Text = "label1";
			this.cmdCancel.Location = new System.Drawing.Point(368, 112);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(65, 25);
			this.cmdCancel.TabIndex = 5;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			this.lNote.AutoSize = true;
			this.lNote.ForeColor = System.Drawing.Color.Teal;
			this.lNote.Location = new System.Drawing.Point(8, 160);
			this.lNote.Name = "lNote";
			this.lNote.Size = new System.Drawing.Size(147, 12);
			this.lNote.TabIndex = 6;
			this.lNote.Text = "1. fill URL, account, password";
			this.Timer1.Interval = 300;
			this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
			this.fsEditor.Enabled = true;
			this.fsEditor.Location = new System.Drawing.Point(1000, 8);
			this.fsEditor.Name = "fsEditor";
			this.fsEditor.OcxState = (System.Windows.Forms.AxHost.State)componentResourceManager.GetObject("fsEditor.OcxState");
			this.fsEditor.Size = new System.Drawing.Size(192, 192);
			this.fsEditor.TabIndex = 7;
			this.fsEditor.OnSplitFinished += new System.EventHandler(this.fsEditor_OnSplitFinished);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(441, 274);
			base.Controls.Add(this.fsEditor);
			base.Controls.Add(this.lNote);
			base.Controls.Add(this.cmdCancel);
			base.Controls.Add(this.Line1);
			base.Controls.Add(this.ProgressBar1);
			base.Controls.Add(this.txtConvert);
			base.Controls.Add(this.txtSplit);
			base.Controls.Add(this.lPath);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "frmMp3";
			base.ShowInTaskbar = false;
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Convert to Mp3";
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMp3_FormClosing);
			base.Load += new System.EventHandler(this.frmMp3_Load);
			base.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmMp3_KeyUp);
			((System.ComponentModel.ISupportInitialize)(this.fsEditor)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Chapters to export, filled in Timer1_Tick; each entry's Pos is where its chapter starts,
		/// and the next entry's Pos is where it ends.
		/// </summary>
		private List<FspIndex> m_listIndex = new List<FspIndex>();

		public frmMp3()
		{
			this.InitializeComponent();
		}

		private void frmMp3_Load(object sender, EventArgs e)
		{
			base.ControlBox = false;
			this.m_strMp3Folder = Global.SingleProjectFile + ".mp3";
			int nSuffix = 0;
			// Tries "X.mp3", then "X.mp3(1)", "X.mp3(2)" and so on until no directory of that name
			// exists.
			while (Directory.Exists(this.m_strMp3Folder))
			{
				nSuffix++;
				this.m_strMp3Folder = Global.SingleProjectFile + ".mp3(" + nSuffix.ToString() + ")";
			}
			this.m_strFinish = Lang.GetResource("frmCommon", "msgFinish", "");
			this.m_strCancel = Lang.GetResource("frmCommon", "msgCancel", "");
			this.m_strExit = Lang.GetResource("frmCommon", "btnExit", "");
			Lang.FormCultureLanguage(this);
			this.lPath.Text = this.lPath.Text + " " + this.m_strMp3Folder;
			// The export begins from the timer's first tick, after Load has returned.
			this.Timer1.Enabled = true;
		}

		private void Timer1_Tick(object sender, EventArgs e)
		{
			// Disabled first so the tick runs once; the DoEvents calls in the wait loops would
			// otherwise let it fire again inside itself.
			this.Timer1.Enabled = false;
			if (File.Exists(Global.ProjectFolder + "\\BGM.fsa"))
			{
				MessageBox.Show(this, Lang.GetResource(this.Name, "msgNotSupportBGM", ""));
			}
			foreach (FspIndex fspIndex in Global.Fsp.IndexList)
			{
				// Only entries with an empty Url become chapters, copied with empty strings for
				// their last two fields.
				if (fspIndex.Url == "")
				{
					this.m_listIndex.Add(new FspIndex(fspIndex.Title, fspIndex.Pos, fspIndex.RecDate, "", ""));
				}
			}
			this.m_nTotalDuration = Global.Fsp.Duration;
			Global.FsCreateFolder(this.m_strMp3Folder, true);
			this.m_bCancel = false;
			// On failure or cancel the button becomes an exit button so the form can close, and
			// the partly written folder is deleted.
			if (!this.SplitAndConvertFile())
			{
				this.cmdCancel.Text = this.m_strExit;
				Global.FsDeleteFolder(this.m_strMp3Folder);
				return;
			}
			this.cmdCancel.Enabled = true;
			this.cmdCancel.Text = this.m_strExit;
			// Because the button text now equals m_strExit, FormClosing allows the Close that
			// follows.
			MessageBox.Show(this, Lang.GetResource(this.Name, "frmMp3", "") + " ... " + this.m_strFinish);
			base.Close();
		}

		private void fsEditor_OnSplitFinished(object sender, EventArgs e)
		{
			this.m_bFinish = true;
		}

		private bool SplitFile()
		{
			// Writes one "start,end,path" line per chapter; with positions 0 and 200 and a
			// duration of 500, the lines are "0,200,...\media0.ecmx" and
			// "200,500,...\media1.ecmx".
			using (StreamWriter streamWriter = new StreamWriter(this.m_strMp3Folder + "\\split.txt", false, Encoding.Unicode))
			{
				for (int i = 0; i < this.m_listIndex.Count - 1; i++)
				{
					streamWriter.WriteLine(this.m_listIndex[i].Pos.ToString() + "," + this.m_listIndex[i + 1].Pos.ToString() + "," + this.m_strMp3Folder + "\\media" + i.ToString() + ".ecmx");
				}
				streamWriter.WriteLine(this.m_listIndex[this.m_listIndex.Count - 1].Pos.ToString() + "," + this.m_nTotalDuration.ToString() + "," + this.m_strMp3Folder + "\\media" + (this.m_listIndex.Count - 1).ToString() + ".ecmx");
			}
			this.m_bFinish = false;
			this.fsEditor.Split(Global.SingleProjectFile, this.m_strMp3Folder + "\\split.txt");
			int splitFrameTime = this.fsEditor.SplitFrameTime;
			string strSplit = Lang.GetResource(this.Name, "txtSplit", "");
			this.txtSplit.ForeColor = Color.Black;
			while (!this.m_bFinish)
			{
				// The 100L makes the product long, so it cannot overflow int before the division.
				this.ProgressBar1.Value = (int)(splitFrameTime * 100L / this.m_nTotalDuration);
				double dPercent = 100.0 * splitFrameTime / this.m_nTotalDuration;
				this.txtSplit.Text = strSplit + " ... " + dPercent.ToString("00.00") + "%";
				if (this.m_bCancel)
				{
					this.fsEditor.CancelSplit();
					this.txtSplit.ForeColor = Color.FromArgb(96, 96, 96);
					this.txtSplit.Text = strSplit + " ... " + this.m_strCancel;
					return false;
				}
				Application.DoEvents();
				Thread.Sleep(300);
				splitFrameTime = this.fsEditor.SplitFrameTime;
			}
			this.ProgressBar1.Value = 100;
			this.txtSplit.ForeColor = Color.FromArgb(96, 96, 96);
			this.txtSplit.Text = strSplit + " ... " + this.m_strFinish;
			Global.FsDeleteFile(this.m_strMp3Folder + "\\split.txt");
			return true;
		}

		private bool SpecialCharExists(string strFileName)
		{
			// Checks for the characters \ / : * ? " < > |, which Windows does not allow in file
			// names.
			return strFileName.IndexOf('\\') >= 0 || strFileName.IndexOf('/') >= 0 || strFileName.IndexOf(':') >= 0 || strFileName.IndexOf('*') >= 0 || strFileName.IndexOf('?') >= 0 || strFileName.IndexOf('"') >= 0 || strFileName.IndexOf('<') >= 0 || strFileName.IndexOf('>') >= 0 || strFileName.IndexOf('|') >= 0;
		}

		private bool ConvertFile()
		{
			int nProcessedTime = 0;
			string strConvert = Lang.GetResource(this.Name, "txtConvert", "");
			this.txtConvert.ForeColor = Color.Black;
			for (int i = 0; i < this.m_listIndex.Count; i++)
			{
				string strMediaFile = this.m_strMp3Folder + "\\media" + i.ToString() + ".ecmx";
				string strMp3File = this.m_strMp3Folder + "\\" + (i + 1).ToString() + "_" + this.m_listIndex[i].Title + ".mp3";
				// Titles that cannot be used in a file name, or paths over 250 characters, fall
				// back to a name such as "3_index_3.mp3".
				if (this.SpecialCharExists(this.m_listIndex[i].Title) || strMp3File.Length > 250)
				{
					strMp3File = this.m_strMp3Folder + "\\" + (i + 1).ToString() + "_index_" + (i + 1).ToString() + ".mp3";
				}
				int length = FsApi.GetLength(strMediaFile);
				int nFrameTime = Fs2Mp3(strMediaFile, strMp3File);
				nFrameTime = Fs2Mp3FrameTime();
				// Fs2Mp3FrameTime returns -1 when the current conversion is over.
				while (nFrameTime != -1)
				{
					this.ProgressBar1.Value = (int)((nFrameTime + nProcessedTime) * 100L / this.m_nTotalDuration);
					double dPercent = 100.0 * (nFrameTime + nProcessedTime) / this.m_nTotalDuration;
					this.txtConvert.Text = strConvert + " ... " + dPercent.ToString("00.00") + "%";
					if (this.m_bCancel)
					{
						StopFs2Mp3();
						this.txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
						this.txtConvert.Text = strConvert + " ... " + this.m_strCancel;
						return false;
					}
					Application.DoEvents();
					Thread.Sleep(300);
					nFrameTime = Fs2Mp3FrameTime();
				}
				Global.FsDeleteFile(strMediaFile);
				// Adds the chapter's media length so the next chapter's frame time is measured
				// from where this one ended.
				nProcessedTime += length;
			}
			this.ProgressBar1.Value = 100;
			this.txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
			this.txtConvert.Text = strConvert + " ... " + this.m_strFinish;
			this.cmdCancel.Enabled = false;
			return true;
		}

		private bool SplitAndConvertFile()
		{
			int nProcessedTime = 0;
			string strConvert = Lang.GetResource(this.Name, "txtConvert", "");
			this.txtConvert.ForeColor = Color.Black;
			float fExtractShare = 0.4f;
			float fEncodeShare = 0.6f;
			for (int i = 0; i < this.m_listIndex.Count; i++)
			{
				string strWavFile = this.m_strMp3Folder + "\\" + (i + 1).ToString() + "_" + this.m_listIndex[i].Title + ".wav";
				// Uses the same naming rule as ConvertFile; the mp3 takes the wav's name with only
				// the extension changed.
				if (this.SpecialCharExists(this.m_listIndex[i].Title) || strWavFile.Length > 250)
				{
					strWavFile = this.m_strMp3Folder + "\\" + (i + 1).ToString() + "_index_" + (i + 1).ToString() + ".wav";
				}
				string strMp3File = Path.ChangeExtension(strWavFile, "mp3");
				int nStartPos = this.m_listIndex[i].Pos;
				// The last chapter runs to the end of the project, and every other chapter runs to
				// the next chapter's start.
				int nEndPos = (i == this.m_listIndex.Count - 1) ? this.m_nTotalDuration : this.m_listIndex[i + 1].Pos;
				int nSpan = nEndPos - nStartPos;
				int nStatus = FsApi.fs2wav(Global.ProjectFolder + "\\project.fsp", strWavFile, "", 0, 0, nStartPos, nEndPos);
				// The wait loop runs until getFs2wavStatus returns -1.
				nStatus = FsApi.getFs2wavStatus();
				while (nStatus != -1)
				{
					// Extraction counts as the first 40% of each chapter's span, and the status is
					// read as a position on the project timeline. For example, with a total of
					// 1000, a chapter from 200 to 500 (nProcessedTime 200) and status 350, the bar
					// shows 100 * (200 + 150 * 0.4) / 1000 = 26%.
					double dPercent = 100.0 * (nProcessedTime + (nStatus - nProcessedTime) * fExtractShare) / this.m_nTotalDuration;
					this.ProgressBar1.Value = (int)dPercent;
					this.txtConvert.Text = strConvert + " ... " + dPercent.ToString("00.00") + "%";
					if (this.m_bCancel)
					{
						FsApi.stopFs2wav();
						this.txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
						this.txtConvert.Text = strConvert + " ... " + this.m_strCancel;
						return false;
					}
					Application.DoEvents();
					Thread.Sleep(300);
					nStatus = FsApi.getFs2wavStatus();
				}
				CFFmpegAudioDecoder decoder = new CFFmpegAudioDecoder();
				// Encodes this chapter's wav into the mp3 path; GetProgress is then polled every
				// 100 ms.
				decoder.Start(strWavFile, strMp3File);
				int nProgress = 0;
				// The loop ends when the decoder reports 100. A negative value is a failed chapter,
				// and a cancel stops the export; both end it with no mp3 for this chapter.
				while (nProgress < 100)
				{
					nProgress = decoder.GetProgress();
					if (nProgress < 0)
					{
						return false;
					}
					if (this.m_bCancel)
					{
						this.txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
						this.txtConvert.Text = strConvert + " ... " + this.m_strCancel;
						return false;
					}
					// Encoding fills the remaining 60% of the span. With span 300, nProcessedTime 200
					// and decoder progress 50, this gives 100 * (200 + 120 + 90) / 1000 = 41%.
					double dPercent = 100.0 * (nProcessedTime + nSpan * fExtractShare + nSpan * nProgress * fEncodeShare / 100.0) / this.m_nTotalDuration;
					this.ProgressBar1.Value = (int)dPercent;
					this.txtConvert.Text = strConvert + " ... " + dPercent.ToString("00.00") + "%";
					Application.DoEvents();
					Thread.Sleep(100);
				}
				// The wav is deleted once its mp3 is complete, so a finished folder holds only mp3
				// files.
				Global.FsDeleteFile(strWavFile);
				// nProcessedTime holds the total span of finished chapters and is the base for the
				// progress figures.
				nProcessedTime += nSpan;
			}
			this.ProgressBar1.Value = 100;
			this.txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
			this.txtConvert.Text = strConvert + " ... " + this.m_strFinish;
			// Disabled once the work is done; Timer1_Tick re-enables it with the exit text.
			this.cmdCancel.Enabled = false;
			return true;
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			// While a job runs, a click only sets the flag; the active wait loop sees it on its
			// next pass and stops its worker.
			if (this.cmdCancel.Text != this.m_strExit)
			{
				this.m_bCancel = true;
				return;
			}
			base.Close();
		}

		private void frmMp3_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// Escape goes through the same button logic; KeyPreview lets the form see the key
				// before its controls do.
				this.cmdCancel.PerformClick();
			}
		}

		private void frmMp3_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Refuses to close while the export runs; Load also hides the ControlBox so the
			// title-bar close button is not shown.
			if (this.cmdCancel.Text != this.m_strExit)
			{
				e.Cancel = true;
				MessageBox.Show(this, Lang.GetResource("frmCommon", "unload", "Please cancel executing process before close window"));
			}
		}
	}
}
