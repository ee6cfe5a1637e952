/*
 * A dialog that chooses the project's background music, previews it over the project in an
 * embedded player, and saves the file, volume and repeat flag into Global.Fsp. A chosen file is
 * either copied or transcoded into an MP3 in the project folder. m_dicTable remembers that result
 * per source path, so choosing the same file again reuses it and Save can find it. Changes to the
 * file, volume or repeat flag are sent to the player through SetFileAndVolume.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PowerCam;
using AxPLAYERLib;


namespace zaldaTo
{
	public class frmConfigSound : Form
	{
		private IContainer components;
		private Button cmdBrowse;
		private Button cmdExit;
		private Button cmdSave;
		private Label lFile;
		private Label lVolume;
		private TrackBar sldVolume;
		private TextBox txtFile;
		private GroupBox UniFrame1;
		private Label lNote;
		private AxocxPlayer fsPlayer;
		private Panel PanelForPlayerHighDpiPos;
		private Label lVolumePercentage;
		private Button cmdPlay;
		private CheckBox chkRepeat;

		/// <summary>
		/// True from MouseDown until MouseUp, so MouseMove changes the volume only while the button
		/// is held on the slider.
		/// </summary>
		private bool m_bMouseClickOnTrackBar;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfigSound));
			cmdBrowse = new System.Windows.Forms.Button();
			cmdExit = new System.Windows.Forms.Button();
			cmdSave = new System.Windows.Forms.Button();
			lFile = new System.Windows.Forms.Label();
			lVolume = new System.Windows.Forms.Label();
			sldVolume = new System.Windows.Forms.TrackBar();
			txtFile = new System.Windows.Forms.TextBox();
			UniFrame1 = new System.Windows.Forms.GroupBox();
			lNote = new System.Windows.Forms.Label();
			fsPlayer = new AxocxPlayer();
			PanelForPlayerHighDpiPos = new System.Windows.Forms.Panel();
			lVolumePercentage = new System.Windows.Forms.Label();
			cmdPlay = new System.Windows.Forms.Button();
			chkRepeat = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(sldVolume)).BeginInit();
			UniFrame1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(fsPlayer)).BeginInit();
			SuspendLayout();
			cmdBrowse.Location = new System.Drawing.Point(223, 8);
			cmdBrowse.Name = "cmdBrowse";
			cmdBrowse.Size = new System.Drawing.Size(54, 21);
			cmdBrowse.TabIndex = 0;
			cmdBrowse.Text = "Browse";
			cmdBrowse.UseVisualStyleBackColor = true;
			cmdBrowse.Click += new System.EventHandler(cmdBrowse_Click);
			cmdExit.Location = new System.Drawing.Point(284, 64);
			cmdExit.Name = "cmdExit";
			cmdExit.Size = new System.Drawing.Size(65, 25);
			cmdExit.TabIndex = 1;
			cmdExit.Text = "Exit";
			cmdExit.UseVisualStyleBackColor = true;
			cmdExit.Click += new System.EventHandler(cmdExit_Click);
			cmdSave.Location = new System.Drawing.Point(212, 64);
			cmdSave.Name = "cmdSave";
			cmdSave.Size = new System.Drawing.Size(65, 25);
			cmdSave.TabIndex = 2;
			cmdSave.Text = "Save";
			cmdSave.UseVisualStyleBackColor = true;
			cmdSave.Click += new System.EventHandler(cmdSave_Click);
			lFile.ForeColor = System.Drawing.Color.Teal;
			lFile.Location = new System.Drawing.Point(8, 8);
			lFile.Name = "lFile";
			lFile.Size = new System.Drawing.Size(41, 17);
			lFile.TabIndex = 3;
			lFile.Text = "File";
			lFile.TextAlign = System.Drawing.ContentAlignment.TopRight;
			lVolume.ForeColor = System.Drawing.Color.Teal;
			lVolume.Location = new System.Drawing.Point(0, 40);
			lVolume.Name = "lVolume";
			lVolume.Size = new System.Drawing.Size(49, 17);
			lVolume.TabIndex = 4;
			lVolume.Text = "Volume";
			lVolume.TextAlign = System.Drawing.ContentAlignment.TopRight;
			sldVolume.AutoSize = false;
			sldVolume.LargeChange = 0;
			sldVolume.Location = new System.Drawing.Point(56, 40);
			sldVolume.Maximum = 100;
			sldVolume.Name = "sldVolume";
			sldVolume.Size = new System.Drawing.Size(300, 17);
			sldVolume.TabIndex = 5;
			sldVolume.TickFrequency = 10;
			sldVolume.Scroll += new System.EventHandler(sldVolume_Scroll);
			sldVolume.MouseDown += new System.Windows.Forms.MouseEventHandler(sldVolume_MouseDown);
			sldVolume.MouseMove += new System.Windows.Forms.MouseEventHandler(sldVolume_MouseMove);
			sldVolume.MouseUp += new System.Windows.Forms.MouseEventHandler(sldVolume_MouseUp);
			txtFile.Location = new System.Drawing.Point(56, 8);
			txtFile.Name = "txtFile";
			txtFile.Size = new System.Drawing.Size(160, 22);
			txtFile.TabIndex = 6;
			UniFrame1.Controls.Add(lNote);
			UniFrame1.Location = new System.Drawing.Point(364, 3);
			UniFrame1.Name = "UniFrame1";
			UniFrame1.Size = new System.Drawing.Size(308, 87);
			UniFrame1.TabIndex = 7;
			UniFrame1.TabStop = false;
			lNote.ForeColor = System.Drawing.Color.Teal;
			lNote.Location = new System.Drawing.Point(10, 15);
			lNote.Name = "lNote";
			lNote.Size = new System.Drawing.Size(286, 67);
			lNote.TabIndex = 0;
			lNote.Text = "description";
			fsPlayer.Enabled = true;
			fsPlayer.Location = new System.Drawing.Point(8, 104);
			fsPlayer.Name = "fsPlayer";
			fsPlayer.OcxState = (System.Windows.Forms.AxHost.State)(resources.GetObject("fsPlayer.OcxState"));
			fsPlayer.Size = new System.Drawing.Size(664, 445);
			fsPlayer.TabIndex = 8;
			fsPlayer.OnPlayStateChange += new AxPLAYERLib._IocxPlayerEvents_OnPlayStateChangeEventHandler(fsPlayer_OnPlayStateChange);
			PanelForPlayerHighDpiPos.Location = new System.Drawing.Point(8, 104);
			PanelForPlayerHighDpiPos.Name = "PanelForPlayerHighDpiPos";
			PanelForPlayerHighDpiPos.Size = new System.Drawing.Size(664, 445);
			PanelForPlayerHighDpiPos.TabIndex = 9;
			lVolumePercentage.AutoSize = true;
			lVolumePercentage.Location = new System.Drawing.Point(59, 70);
			lVolumePercentage.Name = "lVolumePercentage";
			lVolumePercentage.Size = new System.Drawing.Size(33, 12);
			lVolumePercentage.TabIndex = 10;
			lVolumePercentage.Text = "label1";
			cmdPlay.Location = new System.Drawing.Point(140, 64);
			cmdPlay.Name = "cmdPlay";
			cmdPlay.Size = new System.Drawing.Size(65, 25);
			cmdPlay.TabIndex = 11;
			cmdPlay.Text = "Play";
			cmdPlay.UseVisualStyleBackColor = true;
			cmdPlay.Click += new System.EventHandler(cmdPlay_Click);
			chkRepeat.AutoSize = true;
			chkRepeat.Location = new System.Drawing.Point(297, 10);
			chkRepeat.Name = "chkRepeat";
			chkRepeat.Size = new System.Drawing.Size(52, 16);
			chkRepeat.TabIndex = 12;
			chkRepeat.Text = "repeat";
			chkRepeat.UseVisualStyleBackColor = true;
			chkRepeat.Click += new System.EventHandler(chkRepeat_Click);
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(680, 557);
			Controls.Add(chkRepeat);
			Controls.Add(cmdPlay);
			Controls.Add(lVolumePercentage);
			Controls.Add(fsPlayer);
			Controls.Add(UniFrame1);
			Controls.Add(txtFile);
			Controls.Add(sldVolume);
			Controls.Add(lVolume);
			Controls.Add(lFile);
			Controls.Add(cmdSave);
			Controls.Add(cmdExit);
			Controls.Add(cmdBrowse);
			Controls.Add(PanelForPlayerHighDpiPos);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "frmConfigSound";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Set background music";
			Load += new System.EventHandler(frmConfigSound_Load);
			((System.ComponentModel.ISupportInitialize)(sldVolume)).EndInit();
			UniFrame1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(fsPlayer)).EndInit();
			ResumeLayout(false);
			PerformLayout();

		}

		/// <summary>
		/// Maps a source path as shown in txtFile to the MP3 prepared for it in the project folder.
		/// Load adds the saved file mapped to itself, so Save works without browsing.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> m_dicTable = new System.Collections.Generic.Dictionary<string, string>();
		private string m_strBGMFile = "";
		/// <summary>
		/// Localized captions for cmdPlay, loaded in frmConfigSound_Load; both are empty before
		/// that.
		/// </summary>
		private string m_strPlay = "";
		private string m_strStop = "";

		public frmConfigSound()
		{
			InitializeComponent();
		}

		private void frmConfigSound_Load(object sender, System.EventArgs e)
		{
			sldVolume.Value = System.Convert.ToInt32(Global.Fsp.SoundVolume);
			chkRepeat.Checked = System.Convert.ToBoolean(System.Convert.ToInt32(Global.Fsp.SoundRepeat));

			string strFile = Global.ProjectFolder + @"\" + Global.Fsp.SoundFile;
			if (System.IO.File.Exists(strFile))
			{
				txtFile.Text = strFile;
				m_strBGMFile = strFile;
				// SoundRepeat is stored as text "0" or "1", converted here to an int and in the
				// load above to a bool.
				fsPlayer.SetBGMFile(m_strBGMFile, System.Convert.ToInt32(Global.Fsp.SoundVolume), System.Convert.ToInt32(Global.Fsp.SoundBitrate), System.Convert.ToInt32(Global.Fsp.SoundRepeat));
				m_dicTable[txtFile.Text] = m_strBGMFile;
			}
			PowerCam.Lang.FormCultureLanguage(this);

			m_strPlay = PowerCam.Lang.GetResource(Name, "cmdPlay", "");
			m_strStop = PowerCam.Lang.GetResource(Name, "cmdStop", "");

			// for high-dpi
			fsPlayer.Location = PanelForPlayerHighDpiPos.Location;
			fsPlayer.Size = PanelForPlayerHighDpiPos.Size;
			fsPlayer.SetFile(Global.ProjectFolder + @"\project.fsp");
			fsPlayer.SetAutoVideoWindow(1);
			fsPlayer.Size = new System.Drawing.Size(fsPlayer.Width - 1, fsPlayer.Height - 1); // for show
			fsPlayer.ResizeTo(fsPlayer.Width, fsPlayer.Height);
			fsPlayer.SetPos(0);
			UpdateVolumePercentage();
		}

		private void SetFileAndVolume()
		{
			// A PlayState of 1 means playing, so the player is paused before the BGM is replaced.
			if (fsPlayer.PlayState == 1)
			{
				fsPlayer.Pause();
			}

			int nVolume = sldVolume.Value;
			fsPlayer.SetBGMFile(m_strBGMFile, nVolume, System.Convert.ToInt32(Global.Fsp.SoundBitrate), System.Convert.ToInt32(chkRepeat.Checked));
			// Seeks to the current position after the BGM settings are replaced.
			fsPlayer.SetPos(fsPlayer.GetPos());
		}

		private void cmdBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = FsRegistry.UGetSetting("configure", "bgMusic", "");
			dialog.Filter = "music (*.mid, *.mp3, *.wma)|*.mid;*.mp3;*.wma";
			dialog.Title = "Select a background music file";
			if (dialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			string destFile = "";

			// The file is prepared again if it was never seen or if its prepared copy has been
			// deleted.
			if (!m_dicTable.ContainsKey(dialog.FileName) || !System.IO.File.Exists(m_dicTable[dialog.FileName]))
			{
				CVideoInfo audioInfo = new CVideoInfo();
				if (!audioInfo.GetInfo(dialog.FileName, false))
				{
					MessageBox.Show(this, Lang.GetResource(Name, "msgAudioFormatNotSupported", ""));
					return;
				}
				// 360 seconds matches the "6" placed in the warning text, which is 6 minutes.
				if (audioInfo.DurationInSec > 360)
				{
					MessageBox.Show(this, Lang.GetResource(Name, "FileDurationWarning", "").Replace("%s", "6"));
					return;
				}
				destFile = Global.ProjectFolder + @"\" + System.IO.Path.GetFileNameWithoutExtension(dialog.FileName) + ".mp3";
				int index = 0;
				// Finds a free name: name.mp3, then name(0).mp3, name(1).mp3, and so on.
				while (System.IO.File.Exists(destFile))
				{
					destFile = Global.ProjectFolder + @"\" + System.IO.Path.GetFileNameWithoutExtension(dialog.FileName) + "(" + index.ToString() + ").mp3";
					++index;
				}

				// Only MP3 at 48000 Hz stereo is copied as it is; every other input is transcoded.
				if (audioInfo.AudioFormatString == "mp3" && audioInfo.AudioSampleRate == 48000 && audioInfo.AudioChannel == 2)
				{
					System.IO.File.Copy(dialog.FileName, destFile);
				}
				else
				{
					string strTitle = Lang.GetResource("frmAdvEditor", "msgImportAudio", "Import Audio");
					string strMsg = Lang.GetResource("frmAdvEditor", "msgTranscoding", "Transcoding... (%s%)");
					bool bOldEnabled = Enabled;
					Enabled = false;
					frmProgress progress = new frmProgress(strTitle, strMsg.Replace("%s", "0"));
					progress.Show(this);
					System.Windows.Forms.Application.DoEvents();
					CFFmpegAudioDecoder decoder = new CFFmpegAudioDecoder();
					decoder.Start(dialog.FileName, destFile);
					int progressValue = 0;
					// Polls the decoder until it reports 100 or a negative value, which means
					// failure. DoEvents keeps the disabled form painting meanwhile.
					while (progressValue < 100)
					{
						progressValue = decoder.GetProgress();
						if (progressValue < 0)
						{
							break;
						}
						progress.SetProgress(progressValue);
						progress.SetStatus(strMsg.Replace("%s", progressValue.ToString()));
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(100);
					}
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(1500);
					Enabled = bOldEnabled;
					progress.Close();
				}

				// Catches both a failed copy and a failed transcode, since either leaves no output
				// file.
				if (!System.IO.File.Exists(destFile))
				{
					MessageBox.Show(this, Lang.GetResource(Name, "msgAudioFormatNotSupported", ""));
					return;
				}

				m_dicTable[dialog.FileName] = destFile;
			}
			else
			{
				destFile = m_dicTable[dialog.FileName];
			}
			FsRegistry.USaveSetting("configure", "bgMusic", System.IO.Path.GetDirectoryName(dialog.FileName));

			txtFile.Text = dialog.FileName;
			m_strBGMFile = destFile;

			SetFileAndVolume();
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			if (m_dicTable.ContainsKey(txtFile.Text) && System.IO.File.Exists(m_dicTable[txtFile.Text]))
			{
				// Copies to BGM.mp3 unless the mapped file already is BGM.mp3, which happens when
				// the saved music was kept.
				if (m_dicTable[txtFile.Text] != Global.ProjectFolder + @"\BGM.mp3")
				{
					System.IO.File.Copy(m_dicTable[txtFile.Text], Global.ProjectFolder + @"\BGM.mp3", true);
				}
				Global.Fsp.SoundFile = @"BGM.mp3";
			}
			else
			{
				// With no valid selection, the current music file is deleted and the project is
				// left without background music.
				string strFile = Global.ProjectFolder + @"\" + Global.Fsp.SoundFile;
				if (System.IO.File.Exists(strFile))
				{
					System.IO.File.Delete(strFile);
				}
				Global.Fsp.SoundFile = "";
			}

			Global.Fsp.SoundVolume = sldVolume.Value.ToString();
			Global.Fsp.SoundRepeat = System.Convert.ToInt32(chkRepeat.Checked).ToString();
			Global.FspSaveInSingleProj();
			Close();
		}

		private void cmdExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void sldVolume_Scroll(object sender, System.EventArgs e)
		{
			SetFileAndVolume();
			UpdateVolumePercentage();
		}

		private void HandleValueByMouse(int nX)
		{
			// Turns a mouse x into a slider value. Example: width 300, X 150, range 0 to 100 gives
			// round(0.5 * 100) = 50. The clamps handle drags outside the control. This sets only
			// the value and the label, not the player volume.
			int nValue = (int)System.Math.Round((double)nX / sldVolume.Width * (sldVolume.Maximum - sldVolume.Minimum));
			nValue = System.Math.Min(nValue, sldVolume.Maximum);
			nValue = System.Math.Max(nValue, sldVolume.Minimum);
			sldVolume.Value = nValue;
			UpdateVolumePercentage();
		}

		private void sldVolume_MouseDown(object sender, MouseEventArgs e)
		{
			m_bMouseClickOnTrackBar = true;
			HandleValueByMouse(e.X);
		}

		private void sldVolume_MouseMove(object sender, MouseEventArgs e)
		{
			if (m_bMouseClickOnTrackBar)
			{
				HandleValueByMouse(e.X);
			}
		}

		private void sldVolume_MouseUp(object sender, MouseEventArgs e)
		{
			if (m_bMouseClickOnTrackBar)
			{
				HandleValueByMouse(e.X);
			}
			m_bMouseClickOnTrackBar = false;
		}

		private void UpdateVolumePercentage()
		{
			lVolumePercentage.Text = sldVolume.Value.ToString() + "%";
		}

		private void cmdPlay_Click(object sender, System.EventArgs e)
		{
			if (fsPlayer.PlayState == 1)
			{
				fsPlayer.Pause();
				cmdPlay.Text = m_strPlay;
			}
			else
			{
				// Rewinds so each press of Play starts from the beginning rather than resuming.
				if (fsPlayer.GetPos() != 0)
				{
					fsPlayer.SetPos(0);
				}
				fsPlayer.Play();
				cmdPlay.Text = m_strStop;
			}
		}

		private void fsPlayer_OnPlayStateChange(object sender, AxPLAYERLib._IocxPlayerEvents_OnPlayStateChangeEvent e)
		{
			// Keeps the button caption in step with the player's own state changes, such as
			// playback ending.
			if (e.nPlayState == 1)
			{
				cmdPlay.Text = m_strStop;
			}
			else
			{
				cmdPlay.Text = m_strPlay;
			}
		}

		private void chkRepeat_Click(object sender, System.EventArgs e)
		{
			SetFileAndVolume();
		}
	}
}
