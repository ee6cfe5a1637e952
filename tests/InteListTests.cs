/*
 * Loads an index text file made of a version line, a lastFinalPos line and "position,title" lines,
 * then checks the entry count, keyword filtering, and that saving after a delete writes the header
 * back with the remaining entries in order. TestDir gives each test its own fresh temporary
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PowerCam.Tests
{
    public class InteListTests
    {
        // An index file is loaded, filtered by keyword and saved back.
        [Fact]
        public void LoadFilterAndSave()
        {
            string strDir = TestDir.Make();
            string strFile = Path.Combine(strDir, "inte.txt");
            File.WriteAllText(strFile, "ver=1.0\nlastFinalPos=20000\n0,Intro slide\n5000,Sales chart\n12000,Sales summary\n20000,End\n");

            CInteList list = new CInteList();
            Assert.True(list.Load(strFile, 30000));
            // Only the four position lines count as entries; the two header lines do not.
            Assert.Equal(4, list.Count());

            List<CInteItem> sifted = new List<CInteItem>();
            // Keywords are separated by commas, and "Sales chart" matches only its own entry, not
            // "Sales summary".
            list.GetSiftedInteAry(sifted, "Sales chart, End");
            Assert.Equal(new[] { "Sales chart", "End" }, sifted.ConvertAll(i => i.m_strTitle));

            // With no match the result is one placeholder entry at position -1, not an empty list.
            list.GetSiftedInteAry(sifted, "missing");
            Assert.Single(sifted);
            Assert.Equal(-1, sifted[0].m_nPos);

            string strOut = Path.Combine(strDir, "out.txt");
            list.Delete(0);
            list.Save(strOut);
            Assert.Equal("ver=1.0\nlastFinalPos=20000\n5000,Sales chart\n12000,Sales summary\n20000,End\n", File.ReadAllText(strOut));
        }
    }

    static class TestDir
    {
        public static string Make()
        {
            // A GUID without hyphens makes the folder name unique across runs and tests.
            string strDir = Path.Combine(Path.GetTempPath(), "pctest_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            return strDir;
        }
    }
}
