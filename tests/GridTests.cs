using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PowerCam.Tests
{
    public class GridTests
    {
        // A chapter grid as the editor sets it up: six columns (title, length, start, end, url,
        // date), three chapters over 30 s.
        static CGrid MakeGrid()
        {
            ListView lv = new ListView();
            for (int i = 0; i < 6; i++)
                lv.Columns.Add("c" + i);
            CGrid grid = new CGrid();
            grid.m_ListView = lv;
            // Under Mono a list view keeps its selection only once its window exists.
            lv.CreateControl();
            grid.m_nDuration = 30000;
            grid.Insert(0, "Intro", "0", "2024/3/1", "", "30000");
            grid.Insert(1, "Chart", "10000", "2024/3/1", "", "30000");
            grid.Insert(2, "End", "20000", "2024/3/1", "", "30000");
            return grid;
        }

        static string[] Titles(CGrid grid)
        {
            return Enumerable.Range(0, grid.Rows()).Select(i => grid.GetTitle(i)).ToArray();
        }

        // Insert, edit and delete chapters, then undo and redo them step by step.
        [Fact]
        public void EditUndoRedo()
        {
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            CGrid grid = MakeGrid();
            Assert.Equal(new[] { "10000", "20000", "30000" }, Enumerable.Range(0, 3).Select(i => grid.GetEnd(i)));
            Assert.Equal(30000, grid.GetTotalDuration());

            grid.SetTitle(1, "Sales chart");
            grid.Delete(1);
            Assert.Equal(new[] { "Intro", "End" }, Titles(grid));
            Assert.Equal(20000, grid.GetTotalDuration());

            grid.Undo();
            Assert.Equal(new[] { "Intro", "Sales chart", "End" }, Titles(grid));
            Assert.Equal(30000, grid.GetTotalDuration());
            grid.Undo();
            Assert.Equal("Chart", grid.GetTitle(1));
            grid.Redo();
            grid.Redo();
            Assert.Equal(new[] { "Intro", "End" }, Titles(grid));
            Assert.False(grid.CanRedo());

            // A new action after an undo drops what could have been redone.
            grid.Undo();
            grid.MoveUp(2);
            Assert.Equal(new[] { "Intro", "End", "Sales chart" }, Titles(grid));
            Assert.False(grid.CanRedo());

            // Undoing the last insert gives the removed chapter's time back to the one before it.
            for (int i = 0; i < 3; i++)
                grid.Undo();
            Assert.Equal(new[] { "Intro", "Chart" }, Titles(grid));
            Assert.Equal("30000", grid.GetEnd(1));

            // Deleting the last chapter selects the one that is now last.
            grid.Delete(1);
            Assert.Equal(0, grid.SelectedRow);
            Assert.Equal(0, grid.m_nCurrIndex);
            Assert.Empty(boxes.Texts);
        }

        // A cut inside a chapter shortens the timeline and shifts the time mapping; grouped
        // actions undo and redo as one step.
        [Fact]
        public void CutSegmentMapsTimeAndUndoesAsGroup()
        {
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            CGrid grid = MakeGrid();
            grid.SelectedRow = 1;
            grid.RemoveSeg(12000, 15000);
            grid.SetGroup();
            grid.SetTitle(1, "Chart (cut)");

            Assert.Equal(27000, grid.GetTotalDuration());
            Assert.Equal(7000, grid.GetRemoveSegLen(1));
            Assert.Equal(15000, grid.FsPosToSrcPos(12000));
            Assert.Equal(-1, grid.SrcPosToFsPos(13000));
            Assert.Equal(17000, grid.SrcPosToFsPos(20000));
            Assert.Equal(15000, grid.FixTimeToVaild_Next(1, 13000));
            Assert.Equal(2, grid.GetIndexByFsPos(17000));

            grid.Undo();
            Assert.Equal("Chart", grid.GetTitle(1));
            Assert.Equal(30000, grid.GetTotalDuration());
            grid.Redo();
            Assert.Equal("Chart (cut)", grid.GetTitle(1));
            Assert.Equal(27000, grid.GetTotalDuration());

            // A cut from inside one chapter to exactly the next one's end removes all of that one.
            grid = MakeGrid();
            grid.RemoveSeg(15000, 30000);
            Assert.Equal(15000, grid.GetTotalDuration());
            Assert.Empty(boxes.Texts);
        }
    }
}
