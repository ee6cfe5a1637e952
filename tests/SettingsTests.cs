/*
 * Checks two stores kept across runs: FsRegistry settings and its recent-project list, and the
 * trial state Register keeps in the TrialFile ini. The settings test works in a section named
 * fresh for each run, so no earlier value can satisfy its checks. The trial test moves the stored
 * install date to set offsets from today and reads CheckExpireDate, which gives the days left or a
 * negative code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace PowerCam.Tests
{
    public class SettingsTests
    {
        // Plain and hex-encoded settings, and the recent-project list.
        [Fact]
        public void SettingsAndRecentProjects()
        {
            // A new GUID per run makes the section empty, so the default "none" below proves the
            // key was absent.
            string strSection = "test_" + Guid.NewGuid().ToString("N");
            using (new RegSnapshot(strSection, "lastOpenedProj"))
            {
                Assert.Equal("none", FsRegistry.GetSetting(strSection, "chkAutoRecord", "none"));
                FsRegistry.SaveSetting(strSection, "chkAutoRecord", "1");
                Assert.Equal("1", FsRegistry.GetSetting(strSection, "chkAutoRecord"));

                // Non-ASCII text must come back unchanged through the U pair.
                FsRegistry.USaveSetting(strSection, "account", "Zoë 林");
                Assert.Equal("Zoë 林", FsRegistry.UGetSetting(strSection, "account"));

                string strDir = TestDir.Make();
                List<string> listEcmx = new List<string>();
                // Seven empty .ecmx files are saved to the recent list in order p1 to p7; each
                // file exists before it is saved.
                for (int i = 1; i <= 7; i++)
                {
                    listEcmx.Add(Path.Combine(strDir, "p" + i + ".ecmx"));
                    File.WriteAllText(listEcmx[i - 1], "");
                    FsRegistry.USaveProjSetting(listEcmx[i - 1]);
                }
                // Reopening p5 moves it to the front; a project whose file is gone is left out.
                FsRegistry.USaveProjSetting(listEcmx[4]);
                File.Delete(listEcmx[5]);
                List<string> listProj = new List<string>(), listDt = new List<string>();
                FsRegistry.UGetAllProjSetting(listProj, listDt);
                // Trace: p5 now comes first, then p7, p6, p4, p3, p2, p1. p6 is gone, and the
                // result stops at five entries, so p1 is not returned.
                Assert.Equal(new[] { 5, 7, 4, 3, 2 }.Select(i => listEcmx[i - 1]), listProj);
                // All five dates parse and lie within five minutes of now, so each entry's date
                // was written during this test.
                Assert.Equal(5, listDt.Count(s => DateTime.Now.Subtract(DateTime.Parse(s)).TotalMinutes < 5));
            }
        }

        // The 30-day trial counts from the install date and cannot be restarted.
        [Fact]
        public void TrialRules()
        {
            string strIni = TrialFile.Path;
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            using (new TrialFile())
            {
                // With no ini at all, the first check starts a 30-day trial; the second check
                // still gives 30, so checking uses no days.
                Global.FsDeleteFile(strIni);
                Assert.Equal(30, Register.CheckExpireDate());
                Assert.Equal(30, Register.CheckExpireDate());

                // Trace: 30 days minus 12 already used leaves 18.
                Register.SetInstallDate(DateTime.Now.AddDays(-12).ToString("yyyy/M/d"));
                Assert.Equal(18, Register.CheckExpireDate());
                Register.SetInstallDate(DateTime.Now.AddDays(-31).ToString("yyyy/M/d"));
                Assert.Equal(-1, Register.CheckExpireDate());
                // 91 days back gives -2, a different code from the -1 for 31 days back.
                Register.SetInstallDate(DateTime.Now.AddDays(-91).ToString("yyyy/M/d"));
                Assert.Equal(-2, Register.CheckExpireDate());

                // The clock turned back behind the last day the program ran.
                Register.SetInstallDate(DateTime.Now.AddDays(-2).ToString("yyyy/M/d"));
                // Install two days back would leave 28 days, but a last-run date three days ahead
                // of now gives -1.
                Register.WriteRegINI("LastDate5", DateTime.Now.AddDays(3).ToString("yyyy/M/d"));
                Assert.Equal(-1, Register.CheckExpireDate());

                // Deleting the stored install date ends the trial instead of restarting it.
                File.WriteAllLines(strIni, File.ReadAllLines(strIni).Where(s => !s.StartsWith("DateP5=") && !s.StartsWith("LastDate5=")).ToArray());
                Assert.True(Register.CheckExpireDate() < 0);
                Assert.Empty(boxes.Texts);
            }
        }
    }
}
