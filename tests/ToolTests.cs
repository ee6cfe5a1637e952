/*
 * Runs the external programs the library drives. frmExecCmd and CExec start programs from
 * Global.AppPath and return when they exit. CVideoInfo, CFFmpegAudioDecoder, CKeyframeInfo and
 * CSplitVideoHandler work on a clip that ffmpeg generates at the start of the test. Each tool run
 * writes a line with the program name and its arguments to the file named by PCSTUB_LOG, which the
 * checks read back. Part of the media test runs under de-DE to check how times are written and
 * read.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace PowerCam.Tests
{
    public class ToolTests
    {
        // The maker's tools run with their arguments and the call returns once they exit.
        [Fact]
        public void ExecCmdRunsToolAndWaits()
        {
            string strDir = TestDir.Make();
            string strLog = Path.Combine(strDir, "stubs.log");
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            Environment.SetEnvironmentVariable("PCSTUB_LOG", strLog);
            try
            {
                // The arguments hold a file name with a space, so each path is quoted; the log
                // line shows the argument string passed through unchanged.
                frmExecCmd.Start(Global.AppPath + "\\fseditor.exe", "\"" + strDir + "\\My lesson.ecmx\" \"" + strDir + "\"");
                Assert.Equal("fseditor.exe \"" + strDir + "\\My lesson.ecmx\" \"" + strDir + "\"", File.ReadAllText(strLog).Trim());

                // CExec takes one command line with the program itself quoted; its run is the
                // second line of the same log.
                Assert.True(CExec.Exec("\"" + Global.AppPath + "\\fsECT.exe\" \"" + strDir + "\""));
                Assert.Equal("fsECT.exe \"" + strDir + "\"", File.ReadAllLines(strLog)[1]);
            }
            finally
            {
                // Cleared in the finally so a failed check cannot leave later runs logging into
                // this folder.
                Environment.SetEnvironmentVariable("PCSTUB_LOG", null);
            }

            Assert.Empty(boxes.Texts);

            // A missing program is reported in a message box.
            frmExecCmd.Start(Global.AppPath + "\\missing.exe", "");
            // Exactly one message box, with the program path in quotes.
            Assert.Equal("Execution failed because \"" + Global.AppPath + "\\missing.exe\" does not exist!", boxes.Texts.Single());
            // CExec gives up at once on a program that cannot start.
            Assert.True(Task.Run(() => Assert.False(CExec.Exec("\"" + Global.AppPath + "\\missing.exe\""))).Wait(10000));
        }

        // Probe, decode, keyframes and cut on a 4 s clip (keyframe each second, mono 44.1 kHz audio).
        [Fact]
        public void MediaHelpersOnClip()
        {
            string strDir = TestDir.Make();
            string strClip = strDir + "\\clip.mp4";
            // At 25 fps, -g 25 puts a keyframe at 0, 1, 2 and 3 s; -bf 0 leaves out B-frames, and
            // -ac 1 makes the audio mono.
            Process proc = Process.Start(new ProcessStartInfo(Global.AppPath + "/ffmpeg.exe",
                "-v error -f lavfi -i testsrc=duration=4:size=160x120:rate=25 -f lavfi -i sine=duration=4:sample_rate=44100 " +
                "-c:v libx264 -g 25 -bf 0 -pix_fmt yuv420p -c:a aac -ac 1 \"" + strClip + "\"") { UseShellExecute = false });
            proc.WaitForExit();

            CVideoInfo info = new CVideoInfo();
            // The checks read width, height, frame rate, whole seconds, sample rate and channel
            // count.
            Assert.True(info.GetInfo(strClip, true));
            Assert.Equal(new object[] { 160, 120, 25f, 4, 44100, 1 },
                new object[] { info.Width, info.Height, info.FPS, info.DurationInSec, info.AudioSampleRate, info.AudioChannel });
            Assert.False(info.IsSupportedFormat());
            // A file that does not exist makes GetInfo return false.
            Assert.False(new CVideoInfo().GetInfo(strDir + "\\none.mp4", false));

            CFFmpegAudioDecoder dec = new CFFmpegAudioDecoder();
            dec.Start(strClip, strDir + "\\audio.wav");
            // Polls at most 300 times 100 ms, about 30 s, until progress reaches 100.
            for (int i = 0; i < 300 && dec.GetProgress() < 100; i++)
                Thread.Sleep(100);
            dec.Stop();
            // The 4 s clip must decode to between 4000 and 4100 ms.
            Assert.InRange(dec.GetDurationMs(), 4000, 4100);
            CVideoInfo wav = new CVideoInfo();
            Assert.True(wav.GetInfo(strDir + "\\audio.wav", false));
            // The wav has 48000 Hz and 2 channels although the source is 44100 Hz mono.
            Assert.Equal(new[] { 48000, 2 }, new[] { wav.AudioSampleRate, wav.AudioChannel });
            CFFmpegAudioDecoder none = new CFFmpegAudioDecoder();
            none.Start(strDir + "\\none.mp4", strDir + "\\none.wav");
            // A missing input gives progress -1 right after Start.
            Assert.Equal(-1, none.GetProgress());
            none.Stop();

            // CKeyframeInfo is internal to the library (CSplitVideoHandler uses it), so it is reached by reflection.
            Type tKeyframe = typeof(CVideoInfo).Assembly.GetType("PowerCam.CKeyframeInfo");
            object keyframe = Activator.CreateInstance(tKeyframe);
            tKeyframe.GetMethod("GetKeyframe").Invoke(keyframe, new object[] { strClip });
            Func<string, double, double> nearest = (m, t) => Convert.ToDouble(tKeyframe.GetMethod(m).Invoke(keyframe, new object[] { t }), CultureInfo.InvariantCulture);
            // Trace: keyframes sit at whole seconds, so after 1.5 is 2.0 and before 1.5 is 1.0.
            // After 3.5 there is none, because the last keyframe is at 3.0, and -1 is returned.
            Assert.Equal(new[] { 2.0, 1.0, -1.0 },
                new[] { nearest("GetNearestKeyframeAfter", 1.5), nearest("GetNearestKeyframeBefore", 1.5), nearest("GetNearestKeyframeAfter", 3.5) });

            // A cut from 1.5 s (between keyframes) to 3.5 s re-encodes up to the next keyframe and
            // copies the rest, with the audio of the same range.
            Global.ProjectFolder = strDir;
            // The project folder is set to the test folder; the file listing below shows which
            // files are left there.
            CSplitVideoHandler split = new CSplitVideoHandler();
            split.SplitVideo(strClip, strDir + "\\cut.mp4", 1500, 3500, false);
            // At most 600 polls of 100 ms, about 60 s.
            for (int i = 0; i < 600 && !split.IsSplitFinished(); i++)
                Thread.Sleep(100);
            Assert.True(split.IsSplitFinished());
            CVideoInfo cut = new CVideoInfo();
            Assert.True(cut.GetInfo(strDir + "\\cut.mp4", true));
            // The 1500 to 3500 ms cut should last 2000 ms, with 1900 to 2200 ms accepted.
            Assert.InRange(cut.DurationInMs, 1900, 2200);
            Assert.Equal(1, cut.AudioChannel);
            // Only the source, the cut and the wav remain, so the split leaves no other file in
            // the folder.
            Assert.Equal(new[] { "clip.mp4", "cut.mp4", "audio.wav" }.OrderBy(s => s), Directory.GetFiles(strDir).Select(Path.GetFileName).OrderBy(s => s));

            // Under a culture with a decimal comma, times still go to and come from the tools with a point.
            CultureInfo ciOld = Thread.CurrentThread.CurrentCulture;
            // Setting DefaultThreadCurrentCulture as well as the current thread's culture makes
            // threads created from now on use de-DE too.
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // A new instance reads the keyframes again under the comma culture.
                keyframe = Activator.CreateInstance(tKeyframe);
                tKeyframe.GetMethod("GetKeyframe").Invoke(keyframe, new object[] { strClip });
                Assert.Equal(new[] { 2.0, 1.0 }, new[] { nearest("GetNearestKeyframeAfter", 1.5), nearest("GetNearestKeyframeBefore", 1.5) });

                CFFmpegAudioDecoder dec2 = new CFFmpegAudioDecoder();
                // DataReceivedEventArgs has no public constructor, so its non-public string
                // constructor builds an ffmpeg-style progress line.
                DataReceivedEventArgs line = (DataReceivedEventArgs)typeof(DataReceivedEventArgs).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance,
                    null, new[] { typeof(string) }, null).Invoke(new object[] { "size=  128kB time=00:00:02.50 bitrate= 411.2kbits/s" });
                dec2.exeProcess_FFmpegDataReceived(null, line);
                // The 2.50 s time is read with its point under de-DE; on a decoder never started,
                // this gives 200.
                Assert.Equal(200, dec2.GetProgress());

                split = new CSplitVideoHandler();
                split.SplitVideo(strClip, strDir + "\\cut2.mp4", 1500, 3500, false);
                for (int i = 0; i < 600 && !split.IsSplitFinished(); i++)
                    Thread.Sleep(100);
                cut = new CVideoInfo();
                Assert.True(cut.GetInfo(strDir + "\\cut2.mp4", true));
                Assert.InRange(cut.DurationInMs, 1900, 2200);
            }
            finally
            {
                // Both cultures are put back so later tests run under the culture they started
                // with.
                CultureInfo.DefaultThreadCurrentCulture = null;
                Thread.CurrentThread.CurrentCulture = ciOld;
            }
        }
    }
}
