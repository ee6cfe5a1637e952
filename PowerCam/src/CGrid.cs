/*
 * Keeps a table of contents in a ListView. Each row holds a title, a length, start and end times,
 * a URL and a date, plus an EditorTag with notes, quizzes, subtitles, theme data and chroma-key
 * settings; a separate list holds removed source ranges. Each recording edit snapshots the
 * affected row into a TAction. Undo and Redo walk those records by group id and replay them
 * through ActionUndo or ActionRedo, with m_bAction raised so the replayed edits are not recorded
 * again. After structural changes, UpdateTotalSegInfo rebuilds m_listTotalSeg, the ordered kept
 * source pieces with their played positions, which the position-mapping methods and
 * PrepareFrameSegmentInfo read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using NoteEditEngine.Notes;
using NoteEditEngine;


namespace PowerCam
{
    /// <summary>
    /// Most members read m_ListView directly, so the owner must assign it before rows are added,
    /// read or replayed.
    /// </summary>
    public class CGrid
    {
        // 目錄
        // 除了目錄本身的資料
        // 還要記錄移除段落的資訊
        const int LV_TITLE = 0; // 標題
        /// <summary>
        /// Column indexes into each item's SubItems. Append adds the sub-items in exactly this
        /// order (title, length, start, end, URL, date), so these values and that order must change
        /// together.
        /// </summary>
        const int LV_LEN = 1; // 長度
        const int LV_POS = 2; // 起始時間
        const int LV_END = 3; // 結束時間
        const int LV_URL = 4; // 網址
        const int LV_DATE = 5; // 日期

        // 紀錄被移除的位置片段
        public List<CSegment> m_RemoveSegment = new List<CSegment>();

        /// <summary>
        /// Zoom records belong to the whole table, not to a row. Undo and redo of a "zoom" action
        /// replace this reference with the stored list, so code holding an older reference will not
        /// see the restored values.
        /// </summary>
        public List<ZoomPosInfo> m_listZoomPosInfo = new List<ZoomPosInfo>();

        // History 操作堆疊
        private List<TAction> m_Action = new List<TAction>();

        // 所有目錄播出的片段
        private List<FS_FrameSegment> m_listTotalSeg = new List<FS_FrameSegment>();

        // 教材總長度影片長度
        public int m_nDuration;

        // 演示文稿實況時間
        public int m_nFsPos = -1;

        // 當前的選取的項目
        public int m_nCurrIndex;

        //目錄
        public ListView m_ListView;

        //操作的最後一項index
        private int Max_Steps;

        /// <summary>
        /// Incremented by each ActionAdd before being stored; actions that share an id are undone
        /// and redone together.
        /// </summary>
        private int m_GID; // undo 群組 index
        /// <summary>
        /// Index of the newest recorded action, or -1 when none; entries after m_Curr up to m_Top
        /// form the redo tail.
        /// </summary>
        private int m_Top; // 最後的動作
        /// <summary>
        /// m_Curr is -1 when nothing is left to undo, and equals m_Top right after ActionAdd.
        /// </summary>
        private int m_Curr; // 目前動作(當需要Do或Redo 時，需要＋１個動作；當需要undo 時需要－１個動作) 

        /// <summary>
        /// Raised while ActionUndo, ActionRedo or Import drive the edit methods, so Insert, Remove,
        /// SetTitle, Move and the setters skip ActionAdd; ActionAdd and the end of each replay
        /// lower it again.
        /// </summary>
        private bool m_bAction; //true:目錄動作; false:主動操作

        /// <summary>
        /// Lowers the counter so the next ActionAdd, which increments it, reuses the previous
        /// action's id; one Undo then reverts both. Example: last action has id 5, SetGroup makes
        /// m_GID 4, and the next ActionAdd assigns 5 again.
        /// </summary>
        public void SetGroup()
        {
            m_GID--;
        }

        /// <summary>
        /// Starts with an empty history; m_ListView is not set here.
        /// </summary>
        public CGrid()
        {
            ActionReset();
            m_Curr = -1;
        }

        #region undo回到前一個部份, 通常為非fs
        public bool CanUndo()
        {
            // m_Curr points at the last applied action, so -1 means every recorded action is
            // already undone or none exists.
            if (m_Curr == -1)
                return false;

            return true;
        }

        public void Undo()
        {
            if (!CanUndo())
                return;

            // The group id of the newest applied action decides how far this goes. It steps back,
            // newest first, over consecutive actions with that id. It stops at a different id, at
            // the bottom of the list, or when ActionUndo returns false; in the last case m_Curr
            // stays on the failed action.
            int GID = m_Action[m_Curr].m_gID;

            while (m_Curr >= 0)
            {
                if (m_Action[m_Curr].m_gID != GID)
                    return;

                else if (ActionUndo() == false)
                    return;
                else m_Curr--;
            }
        }
        #endregion

        #region redo回到下一個部份，通常為fs
        public bool CanRedo()
        {
            // Actions between m_Curr and m_Top were undone and can be reapplied; ActionAdd
            // discards that tail.
            return (m_Curr < m_Top);
        }

        public void Redo()
        {
            if (!CanRedo())
                return;

            // Takes the group id of the next action and moves forward while ids match, oldest
            // first, the reverse of Undo's order. m_Curr is advanced before ActionRedo because
            // ActionRedo reads m_Action[m_Curr].
            int GID = m_Action[m_Curr + 1].m_gID;
            while (m_Curr < m_Top)
            {
                if (m_Action[m_Curr + 1].m_gID != GID)
                    return;
                else
                {
                    m_Curr++;
                    ActionRedo();
                }
            }
        }
        #endregion

        #region 新增編輯命令到堆疊
        //新增目錄項目時，需要同時 刪掉 Undo 的所有動作，將新增的項目加入到 Do Stack 裡
        // nBeginRemoveSeg: 移化動作才使用，其他動作不使用
        // nEndRemoveSeg: 移除動作才使用，其他動作不使用
        // nInsertBefore: 移動動作才使用，其他動作不使用
        // nCurFsPos: 筆記動作才使用，其他動作不使用
        void ActionAdd(string strAction, int nRow
            , int nBeginRemoveSeg = 0, int nEndRemoveSeg = 0, int nInsertBefore = -1, int nCurFsPos = -1)
        {
            // Clears the replay flag; Import raises it only to suppress the inner insert record,
            // and its own record here ends that suppression.
            m_bAction = false;

            // A new edit throws away undone actions: for m_Curr 2 and m_Top 5 the entries at
            // indexes 3 to 5 are removed.
            if (CanRedo())
                m_Action.RemoveRange(m_Curr + 1, m_Top - m_Curr);

            // Each recorded action gets a new group id unless SetGroup lowered the counter
            // beforehand.
            m_GID++;

            m_Curr++;
            m_Top = m_Curr;

            TAction action = new TAction();
            action.m_gID = m_GID;

            action.m_action = strAction;
            action.m_nRow = nRow;

            // Insert and Import record after the row exists, while Remove, SetTitle, Move and the
            // setters record before changing it. Either way the snapshot holds the row data that
            // the opposite replay needs.
            action.m_data = new FspIndex();
            action.m_data.Title = GetTitle(nRow);
            action.m_data.Length = GetLen(nRow);
            // Pos is parsed as an integer, so the start column must hold a numeric string; untimed
            // rows hold "-1" and parse fine.
            action.m_data.Pos = Convert.ToInt32(GetPos(nRow));
            action.m_data.PosEnd = GetEnd(nRow);
            action.m_data.RecDate = GetDate(nRow);
            action.m_data.Url = GetUrl(nRow);

            action.m_ThemeID = GetThemeID(nRow);

            // Only RemoveSeg passes real bounds; redo of "removeseg" appends this segment to the
            // removal list again.
            action.m_removeSegment.m_nBeginSeg = nBeginRemoveSeg;
            action.m_removeSegment.m_nEndSeg = nEndRemoveSeg;

            // -1 means there is no player position to restore; ActionUndo and ActionRedo copy any
            // other value into m_nFsPos.
            action.m_nCurFsPos = nCurFsPos;

            // Attached lists are copied item by item through Duplicate or copy constructors, so
            // later edits to the row do not change this snapshot. A null result (row out of range)
            // leaves the action's list as TAction created it.
            List<CNoteObject> listNote = GetNote(nRow);
            if (listNote != null)
            {
                foreach (CNoteObject note in listNote)
                    action.m_listNote.Add(note.Duplicate());
            }

            List<QuizInfo> listQuiz = GetQuiz(nRow);
            if (listQuiz != null)
            {
                foreach (QuizInfo info in listQuiz)
                    action.m_listQuizInfo.Add(new QuizInfo(info));
            }

            List<SubTitleInfo> listSubTitle = GetSubTitle(nRow);
            if (listSubTitle != null)
            {
                foreach (SubTitleInfo info in listSubTitle)
                    action.m_listSubTitleInfo.Add(new SubTitleInfo(info));
            }

            List<CNoteObject> listThemeNoteModified = GetThemeNoteModified(nRow);
            if (listThemeNoteModified != null)
            {
                foreach (CNoteObject note in listThemeNoteModified)
                    action.m_listThemeNoteModified.Add(note.Duplicate());
            }

            // Zoom data is table-wide, so it is captured only for zoom actions, whatever nRow is.
            if (strAction == "zoom")
            {
                foreach (ZoomPosInfo info in m_listZoomPosInfo)
                    action.m_listZoomPosInfo.Add(new ZoomPosInfo(info));
            }

            if( strAction == "teacherchromakey" )
            {
                // The ref argument writes the row's colour-space type straight into the action.
                // The array is copied element by element because GetTeacherChromaKey returns the
                // tag's own array.
                NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo = GetTeacherChromaKey(nRow, ref action.m_nChromaKeyColorSpaceType);
                action.m_arrayChromaKeyInfo = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
                for (int i = 0; i < action.m_arrayChromaKeyInfo.Length; i++)
                    action.m_arrayChromaKeyInfo[i] = arrayChromaKeyInfo[i];
            }


            // Same capture for the slide chroma-key settings, stored in the same two action fields
            // since one action holds one kind.
            if( strAction == "Fschromakey" )
            {
                NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo = GetFsChromaKey(nRow, ref action.m_nChromaKeyColorSpaceType);
                action.m_arrayChromaKeyInfo = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
                for (int i = 0; i < action.m_arrayChromaKeyInfo.Length; i++)
                    action.m_arrayChromaKeyInfo[i] = arrayChromaKeyInfo[i];
            }

            action.m_nInsertBefore = nInsertBefore;

            // After the truncation and increment above, m_Action.Count equals m_Curr, so the
            // action lands at index m_Curr.
            m_Action.Add(action);
        }
        #endregion

        #region 實際執行Undo的動作
        // 動作可分成兩種
        // 1. 目錄相關的動作，例如insert、delete等
        // 2. 並不增減目錄資料的動作，例如更改標題、indentLeft、增減notesInfo等
        bool ActionUndo()
        {
            // Reverts the action at m_Curr without moving m_Curr; Undo decrements it only after a
            // true return.
            TAction action = m_Action[m_Curr];
            // Raised so that the insert, remove, title, move and setter calls below do not record
            // new actions while history is replayed.
            m_bAction = true;

            // This BeginUpdate is paired with EndUpdate on both the failure return and the normal
            // exit; Insert and RemoveRow nest their own pairs inside it.
            m_ListView.BeginUpdate();

            switch (action.m_action)
            {
                // Undoing a delete re-inserts the saved row with bUpdate false, so the previous
                // timed row's end and length stay as they are.
                case "delete":
                    Insert(action.m_nRow, action.m_data.Title, action.m_data.Pos.ToString()
                        , action.m_data.RecDate, action.m_data.Url, action.m_data.PosEnd
                        , action.m_listNote, action.m_listQuizInfo, action.m_listSubTitleInfo
                        , action.m_ThemeID, action.m_listThemeNoteModified, false);
                    break;
                // Undoing a remove passes bUpdate true, so Insert calls UpdateRow on the previous
                // timed row, resetting its end to this row's start and recomputing its length.
                // Example: a previous row merged to 0–1000 goes back to 0–600 when the row
                // starting at 600 returns.
                case "remove":
                    Insert(action.m_nRow, action.m_data.Title, action.m_data.Pos.ToString()
                        , action.m_data.RecDate, action.m_data.Url, action.m_data.PosEnd
                        , action.m_listNote, action.m_listQuizInfo, action.m_listSubTitleInfo
                        , action.m_ThemeID, action.m_listThemeNoteModified, true);
                    break;
                // Undoing an insert removes the row with op "remove". For a timed row this
                // refuses, with a message, when no earlier timed row exists or the ranges are not
                // contiguous, and the false return stops Undo there.
                case "insert":
                    if (Remove(action.m_nRow) == false)
                    {
                        m_ListView.EndUpdate();
                        m_bAction = false;
                        return false;
                    }
                    break;
                // Import is undone with Delete, which skips the contiguity checks and the merge
                // into the previous row.
                case "import":
                    Delete(action.m_nRow);
                    break;
                // The title is swapped: the current one goes into the action, so ActionRedo can
                // replay the same record to swap back.
                case "edit":
                    string str = GetTitle(action.m_nRow);
                    SetTitle(action.m_nRow, action.m_data.Title);
                    action.m_data.Title = str;
                    break;
                // After moveup the row sits at m_nRow - 1, so moving that position down restores
                // the order.
                case "moveup":
                    MoveDown(action.m_nRow - 1);
                    break;
                // After movedown the row sits at m_nRow + 1, so moving that position up restores
                // the order.
                case "movedown":
                    MoveUp(action.m_nRow + 1);
                    break;
                case "intentLeft":
                    SetTitle(action.m_nRow, "..." + action.m_data.Title);
                    break;
                case "intentRight":
                    SetTitle(action.m_nRow, action.m_data.Title.Substring(3));
                    break;
                // Dropping the last entry of m_RemoveSegment matches this action because Undo
                // steps back through history in reverse recording order.
                case "removeseg":
                    m_RemoveSegment.RemoveAt(m_RemoveSegment.Count - 1);
                    UpdateRowLen(action.m_nRow);
                    UpdateTotalSegInfo();
                    break;
                // A move down the list leaves the row at nInsertBefore - 1, and a move up leaves
                // it at nInsertBefore. Example: row 1 moved before 4 ends at 3, and Move(3, 1)
                // bubbles it back to 1; row 4 moved before 1 ends at 1, and Move(1, 5) returns it
                // to 4.
                case "move":
                    if (action.m_nRow < action.m_nInsertBefore)
                        Move(action.m_nInsertBefore - 1, action.m_nRow);
                    else
                        Move(action.m_nInsertBefore, action.m_nRow + 1);
                    break;
                // Notes, quizzes, subtitles, theme id, chroma keys and theme notes all swap the
                // same way. The row's current value is copied, the stored value is written, and
                // the copy stays in the action for the next replay.
                case "note":
                    {
                        // GetNote returns the tag's own list and SetNote clears it before copying,
                        // so the copy must be taken first.
                        List<CNoteObject> listNote = GetNote(action.m_nRow);
                        List<CNoteObject> listNoteUndo = new List<CNoteObject>();
                        foreach (CNoteObject note in listNote)
                            listNoteUndo.Add(note.Duplicate());

                        SetNote(action.m_nRow, action.m_listNote);

                        action.m_listNote = listNoteUndo;
                        break;
                    }
                // Zoom lists are swapped by reference: the field takes the stored list object
                // itself, and the action takes a fresh copy of the current list.
                case "zoom":
                    {
                        List<ZoomPosInfo> listZoomPosInfoUndo = new List<ZoomPosInfo>();
                        foreach (ZoomPosInfo info in m_listZoomPosInfo)
                            listZoomPosInfoUndo.Add(new ZoomPosInfo(info));

                        m_listZoomPosInfo = action.m_listZoomPosInfo;
                        action.m_listZoomPosInfo = listZoomPosInfoUndo;
                        break;
                    }
                case "quiz":
                    {
                        List<QuizInfo> listQuiz = GetQuiz(action.m_nRow);
                        List<QuizInfo> listQuizUndo = new List<QuizInfo>();

                        foreach (QuizInfo info in listQuiz)
                            listQuizUndo.Add(new QuizInfo(info));

                        SetQuiz(action.m_nRow, action.m_listQuizInfo);

                        action.m_listQuizInfo = listQuizUndo;
                        break;
                    }
                case "subtitle":
                    {
                        List<SubTitleInfo> listSubTitle = GetSubTitle(action.m_nRow);
                        List<SubTitleInfo> listSubTitleUndo = new List<SubTitleInfo>();

                        foreach (SubTitleInfo info in listSubTitle)
                            listSubTitleUndo.Add(new SubTitleInfo(info));

                        SetSubTitle(action.m_nRow, action.m_listSubTitleInfo);

                        action.m_listSubTitleInfo = listSubTitleUndo;
                        break;
                    }
                case "themeID":
                    {
                        string strThemeID = GetThemeID(action.m_nRow);

                        SetThemeID(action.m_nRow, action.m_ThemeID);

                        action.m_ThemeID = strThemeID;
                        break;
                    }
                // The current array is copied before SetTeacherChromaKey replaces the tag's array.
                // The local colour-space type starts at 0, and the getter overwrites it whenever
                // the row exists.
                case "teacherchromakey":
                    {
                        int nChromaKeyColorSpaceType = 0;
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo = GetTeacherChromaKey(action.m_nRow, ref nChromaKeyColorSpaceType);
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfoDup = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
                        for (int i = 0; i < arrayChromaKeyInfoDup.Length; i++)
                            arrayChromaKeyInfoDup[i] = arrayChromaKeyInfo[i];
                        SetTeacherChromaKey(action.m_nRow, action.m_arrayChromaKeyInfo, action.m_nChromaKeyColorSpaceType);

                        action.m_arrayChromaKeyInfo = arrayChromaKeyInfoDup;
                        action.m_nChromaKeyColorSpaceType = nChromaKeyColorSpaceType;
                        break;
                    }
                case "Fschromakey":
                    {
                        int nChromaKeyColorSpaceType = 0;
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo = GetFsChromaKey(action.m_nRow, ref nChromaKeyColorSpaceType);
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfoDup = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
                        for (int i = 0; i < arrayChromaKeyInfoDup.Length; i++)
                            arrayChromaKeyInfoDup[i] = arrayChromaKeyInfo[i];
                        SetFsChromaKey(action.m_nRow, action.m_arrayChromaKeyInfo, action.m_nChromaKeyColorSpaceType);

                        action.m_arrayChromaKeyInfo = arrayChromaKeyInfoDup;
                        action.m_nChromaKeyColorSpaceType = nChromaKeyColorSpaceType;
                        break;
                    }
                case "themenote":
                    {
                        List<CNoteObject> listNote = GetThemeNoteModified(action.m_nRow);
                        List<CNoteObject> listNoteDup = new List<CNoteObject>();
                        foreach (CNoteObject note in listNote)
                            listNoteDup.Add(note.Duplicate());

                        SetThemeNoteModified(action.m_nRow, action.m_listThemeNoteModified);

                        action.m_listThemeNoteModified = listNoteDup;
                        break;
                    }
            }

            // Restores the player position captured when the action was recorded; ActionRedo does
            // the same.
            if (action.m_nCurFsPos != -1)
                m_nFsPos = action.m_nCurFsPos;

            m_ListView.EndUpdate();
            m_bAction = false;

            return true;
        }

        #endregion

        #region 實際執行回復動作的步驟
        //目錄動作(insert, delete),用目錄作動
        void ActionRedo()
        {
            // Reapplies the action at m_Curr, which Redo has already advanced. It returns no
            // result, so Redo keeps going through the group.
            TAction action = m_Action[m_Curr];
            m_bAction = true;

            m_ListView.BeginUpdate();

            switch (action.m_action)
            {
                // Redo of insert passes bUpdate true, so the previous timed row's end is
                // recalculated when the row has no URL.
                case "insert":
                    Insert(action.m_nRow, action.m_data.Title, action.m_data.Pos.ToString()
                        , action.m_data.RecDate, action.m_data.Url, action.m_data.PosEnd
                        , action.m_listNote, action.m_listQuizInfo, action.m_listSubTitleInfo
                        , action.m_ThemeID, action.m_listThemeNoteModified, true);
                    break;
                // Import is called with m_bAction raised, so it inserts directly and records
                // nothing.
                case "import":
                    Import(action.m_nRow, action.m_data.Title, action.m_data.Pos.ToString()
                        , action.m_data.RecDate, action.m_data.Url, action.m_data.PosEnd
                        , action.m_listNote, action.m_listQuizInfo, action.m_listSubTitleInfo
                        , action.m_ThemeID, action.m_listThemeNoteModified);
                    break;
                // Remove runs its checks again here. If they fail, the row stays and a message is
                // shown, while m_Curr has already advanced.
                case "remove":
                    Remove(action.m_nRow, "remove");
                    break;
                case "delete":
                    Delete(action.m_nRow);
                    break;
                case "edit":
                    string str = GetTitle(action.m_nRow);
                    SetTitle(action.m_nRow, action.m_data.Title);
                    action.m_data.Title = str;
                    break;
                case "moveup":
                    MoveUp(action.m_nRow);
                    break;
                case "movedown":
                    MoveDown(action.m_nRow);
                    break;
                case "indentLeft":
                    SetTitle(action.m_nRow, action.m_data.Title.Substring(3));
                    break;
                case "indentRight":
                    SetTitle(action.m_nRow, "..." + action.m_data.Title);
                    break;
                // The stored segment is appended again, at the end of the list where the undo took
                // it from.
                case "removeseg":
                    m_RemoveSegment.Add(action.m_removeSegment);
                    UpdateRowLen(action.m_nRow);
                    UpdateTotalSegInfo();
                    break;
                case "move":
                    Move(action.m_nRow, action.m_nInsertBefore);
                    break;
                case "note":
                    {
                        List<CNoteObject> listNote = GetNote(action.m_nRow);
                        List<CNoteObject> listNoteUndo = new List<CNoteObject>();
                        foreach (CNoteObject note in listNote)
                            listNoteUndo.Add(note.Duplicate());

                        SetNote(action.m_nRow, action.m_listNote);

                        action.m_listNote = listNoteUndo;
                        break;
                    }
                case "zoom":
                    {
                        List<ZoomPosInfo> listZoomPosInfoUndo = new List<ZoomPosInfo>();
                        foreach (ZoomPosInfo info in m_listZoomPosInfo)
                            listZoomPosInfoUndo.Add(new ZoomPosInfo(info));

                        m_listZoomPosInfo = action.m_listZoomPosInfo;
                        action.m_listZoomPosInfo = listZoomPosInfoUndo;
                        break;
                    }
                // A null list from GetQuiz (row out of range) gives an empty copy here, and
                // SetQuiz then ignores that row.
                case "quiz":
                    {
                        List<QuizInfo> listQuiz = GetQuiz(action.m_nRow);
                        List<QuizInfo> listQuizUndo = new List<QuizInfo>();

                        if (listQuiz != null)
                        {
                            foreach (QuizInfo info in listQuiz)
                                listQuizUndo.Add(new QuizInfo(info));
                        }

                        SetQuiz(action.m_nRow, action.m_listQuizInfo);

                        action.m_listQuizInfo = listQuizUndo;
                        break;
                    }
                case "subtitle":
                    {
                        List<SubTitleInfo> listSubTitle = GetSubTitle(action.m_nRow);
                        List<SubTitleInfo> listSubTitleUndo = new List<SubTitleInfo>();

                        foreach (SubTitleInfo info in listSubTitle)
                            listSubTitleUndo.Add(new SubTitleInfo(info));

                        SetSubTitle(action.m_nRow, action.m_listSubTitleInfo);

                        action.m_listSubTitleInfo = listSubTitleUndo;
                        break;
                    }
                case "themeID":
                    {
                        string strThemeID = GetThemeID(action.m_nRow);

                        SetThemeID(action.m_nRow, action.m_ThemeID);

                        action.m_ThemeID = strThemeID;
                        break;
                    }
                case "teacherchromakey":
                    {
                        int nChromaKeyColorSpaceType = 0;
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo = GetTeacherChromaKey(action.m_nRow, ref nChromaKeyColorSpaceType);
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfoDup = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
                        for (int i = 0; i < arrayChromaKeyInfoDup.Length; i++)
                            arrayChromaKeyInfoDup[i] = arrayChromaKeyInfo[i];
                        SetTeacherChromaKey(action.m_nRow, action.m_arrayChromaKeyInfo, action.m_nChromaKeyColorSpaceType);

                        action.m_arrayChromaKeyInfo = arrayChromaKeyInfoDup;
                        action.m_nChromaKeyColorSpaceType = nChromaKeyColorSpaceType;
                        break;
                    }
                case "Fschromakey":
                    {
                        int nChromaKeyColorSpaceType = 0;
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo = GetFsChromaKey(action.m_nRow, ref nChromaKeyColorSpaceType);
                        NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfoDup = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
                        for (int i = 0; i < arrayChromaKeyInfoDup.Length; i++)
                            arrayChromaKeyInfoDup[i] = arrayChromaKeyInfo[i];
                        SetFsChromaKey(action.m_nRow, action.m_arrayChromaKeyInfo, action.m_nChromaKeyColorSpaceType);

                        action.m_arrayChromaKeyInfo = arrayChromaKeyInfoDup;
                        action.m_nChromaKeyColorSpaceType = nChromaKeyColorSpaceType;
                        break;
                    }
                case "themenote":
                    {
                        List<CNoteObject> listNote = GetThemeNoteModified(action.m_nRow);
                        List<CNoteObject> listNoteDup = new List<CNoteObject>();
                        foreach (CNoteObject note in listNote)
                            listNoteDup.Add(note.Duplicate());

                        SetThemeNoteModified(action.m_nRow, action.m_listThemeNoteModified);

                        action.m_listThemeNoteModified = listNoteDup;
                        break;
                    }
            }

            if (action.m_nCurFsPos != -1)
                m_nFsPos = action.m_nCurFsPos;

            m_ListView.EndUpdate();
            m_bAction = false;
        }

        #endregion

        #region 重置動作記錄與編輯記錄
        /// <summary>
        /// Clears the history and its counters only; rows, removed segments and zoom data keep
        /// their current values.
        /// </summary>
        public void ActionReset()
        {
            m_GID = 0;
            m_Top = -1;
            m_Curr = -1;
            m_bAction = false;
            m_Action.Clear();
        }
        #endregion

        #region 插入、匯入一筆記錄到指定目錄位置
        /// <summary>
        /// Appends the row at the end and bubbles it up to nRow with adjacent swaps, so rows from
        /// nRow onward shift down by one. Example: with 5 rows and nRow 2, the new row lands at 5
        /// and is swapped past 4, 3 and 2. Attached lists are written after the move because swap
        /// carries each tag with its row.
        /// </summary>
        public void Insert(int nRow, // 插入到指定目錄項
            string strTitle, string strPos, string strDate // 插入的資料
            ,string strUrl = "",string strEnd = "" // 插入的資料
            , List<CNoteObject> listNote = null
            , List<QuizInfo> listQuiz = null
            , List<SubTitleInfo> listSubTitle = null
            , string strThemeID = ""
            , List<CNoteObject> listThemeNoteModified = null
            , bool bUpdate = true )
        {
            Append(strTitle, strPos, strDate, strUrl, strEnd);

            m_ListView.BeginUpdate();
            // When nRow is the new last index, the row is already in place.
            if (nRow < m_ListView.Items.Count - 1) // 需要交換位置
            {
                for (int i = m_ListView.Items.Count - 1; i > nRow; i--)
                {
                    swap(i, i - 1);
                }
            }

            SetNote(nRow, listNote);
            SetQuiz(nRow, listQuiz);
            SetSubTitle(nRow, listSubTitle);
            // bSkipUndo keeps SetThemeID from recording its own action; the row is recorded once,
            // as an insert, below.
            SetThemeID(nRow, strThemeID, true);
            SetThemeNoteModified(nRow, listThemeNoteModified);

            m_ListView.EndUpdate();

            // During replay or Import nothing is recorded here; otherwise ActionAdd reads the row
            // now at nRow, which is the new one.
            if (!m_bAction)
                ActionAdd("insert", nRow);

            SelectedRow = nRow;
            m_ListView.Focus();
            // Only rows without a URL are handled by UpdateRow on the previous timed row. This
            // sets that row's end to the next timed row's start.
            if (bUpdate && strUrl == "")
                UpdateRow(GetPrevFs(nRow));
            UpdateTotalSegInfo();
        }

        //匯入，當匯入單一字串資料時，不需要做 insert 動作的 ActionAdd
        public void Import(int nRow, // 插入到指定目錄項
                string strTitle, string strPos, string strDate,
                string strUrl = "", string strEnd = ""
                , List<CNoteObject> listNote = null
                , List<QuizInfo> listQuiz = null
                , List<SubTitleInfo> listSubTitle = null
                , string strThemeID = null
                , List<CNoteObject> listThemeNoteModified = null)
        {
            // 不是動作主導時，需要作 ActionAdd
            if (m_bAction)
            {
                // During a replay the inner Insert runs without any record, because ActionRedo
                // already owns the history entry.
                Insert(nRow, strTitle, strPos, strDate, strUrl, strEnd, listNote, listQuiz, listSubTitle, strThemeID
                    , listThemeNoteModified, false);
                return;
            }

            // Raising the flag makes Insert skip its "insert" record, so history gets a single
            // "import" entry, and ActionAdd lowers the flag. bUpdate false leaves the previous
            // row's end unchanged.
            m_bAction = true;

            Insert(nRow, strTitle, strPos, strDate, strUrl, strEnd, listNote, listQuiz, listSubTitle, strThemeID
                , listThemeNoteModified, false);
            ActionAdd("import", nRow);

            UpdateTotalSegInfo();
        }
        #endregion

        #region 刪除特定目錄
        /// <summary>
        /// 刪除指定目錄項的內容，刪除後行數目錄減1
        /// </summary>
        /// <param name="nRow">刪除目錄項的索引（從0開始）</param>
        public bool Delete(int nRow)
        {
            // The "delete" op skips the contiguity checks and the merge into the previous row. Its
            // recorded action re-inserts on undo without updating neighbours.
            return Remove(nRow, "delete");
        }
        #endregion

        #region 移除指定目錄的。還可以再回復
        /// <summary>
        /// With op "remove", a timed row's range is folded into the nearest earlier timed row so
        /// the timeline keeps no gap. Rows whose start is "-1", and every "delete", are simply
        /// dropped.
        /// </summary>
        public bool Remove(int nRow, string op = "remove")
        {
            if (nRow > m_ListView.Items.Count)
                return false;
            int prevfs = GetPrevFs(nRow);
            // A timed row can be folded only when an earlier timed row exists and ends exactly
            // where this one starts; the check compares the column text.
            if (GetPos(nRow) != "-1" && op == "remove")//是fs
            {
                if (prevfs == -1)
                {
                    MessageBox.Show(Lang.GetResource("frmEditor", "msgRemoveFirstRow", ""));
                    return false;
                }
                else if (GetEnd(prevfs) != GetPos(nRow))
                {
                    MessageBox.Show(Lang.GetResource("frmEditor", "msgRemoveSave", ""));
                    return false;
                }
            }

            // Recorded before any change, so the snapshot still holds this row's own data.
            if (!m_bAction)
                ActionAdd(op, nRow);

            if (GetPos(nRow) != "-1" && op == "remove")//是fs
            {
                // The previous timed row takes over this row's end, and its length is recomputed
                // with removals applied; rows 0–600 and 600–1000 leave the previous row at 0–1000.
                m_ListView.Items[prevfs].SubItems[LV_END].Text = m_ListView.Items[nRow].SubItems[LV_END].Text;
                m_ListView.Items[prevfs].SubItems[LV_LEN].Text = FsTime.GetString(GetRemoveSegLen(prevfs), "sec");
            }

            RemoveRow(nRow);
            UpdateTotalSegInfo();
            return true;
        }
        /// <summary>
        /// Copies every column text and tag from the rows below up by one, then drops the last
        /// item. The ListViewItem objects keep their places while their contents move.
        /// </summary>
        private void RemoveRow(int nRow)
        {
            m_ListView.BeginUpdate();

            for (int i = nRow; i < m_ListView.Items.Count - 1; i++)
            {
                for (int j = 0; j < m_ListView.Columns.Count; j++)
                    m_ListView.Items[i].SubItems[j].Text = m_ListView.Items[i + 1].SubItems[j].Text;
                m_ListView.Items[i].Tag = m_ListView.Items[i + 1].Tag;
            }

            m_ListView.EndUpdate();
            m_ListView.Items.RemoveAt(m_ListView.Items.Count - 1);

            // Selection falls on the row that took the removed row's place, or on the new last row
            // when the last one was removed.
            if (nRow == m_ListView.Items.Count)
                nRow = m_ListView.Items.Count - 1;
            SelectedRow = nRow;
            m_nCurrIndex = nRow;

            m_ListView.Focus();

        }
        #endregion

        #region 新增一個目錄項
        /// <summary>
        /// 新增目錄，會回傳該目錄的index
        /// </summary>
        public int Append(string strTitle, string strPos, string strDate
            , string strUrl = "", string strEnd = "")
        {
            // nRow - 1 below equals the index the new item receives once it is added.
            int nRow = m_ListView.Items.Count + 1;
            bool bIndent = false;

            // A title starting with "..." is stored without the prefix and marked indented in the
            // tag; GetTitle puts the prefix back.
            if (strTitle.Length >= 3 && strTitle.Substring(0, 3) == "...")
            {
                bIndent = true;
                strTitle = strTitle.Substring(3);
            }
            ListViewItem listItem = null;

            listItem = new ListViewItem(strTitle);
            EditorTag tagEdit = new EditorTag();
            tagEdit.bIndent = bIndent;
            listItem.Tag = tagEdit;

            // The empty string is the length column. It is filled below only when an end is given;
            // UpdateRow fills it otherwise.
            listItem.SubItems.Add("");
            listItem.SubItems.Add(strPos);
            listItem.SubItems.Add(strEnd);
            listItem.SubItems.Add(strUrl);
            listItem.SubItems.Add(strDate);

            m_ListView.Items.Add(listItem);

            if (strEnd != "")
            {
                listItem.SubItems[LV_LEN].Text = FsTime.GetString(GetRemoveSegLen(nRow - 1), "sec");
            }

            // Returns the new item count, which is the new row's index plus one.
            return m_ListView.Items.Count;
        }
        #endregion

        #region 目錄的編輯
        /// <summary>
        /// At the top row nothing is recorded or changed. Otherwise the move is recorded, the row
        /// swaps with the one above, and the selection moves with it.
        /// </summary>
        public void MoveUp(int nRow)
        {
            if (nRow == 0)
                return;

            if (!m_bAction)
                ActionAdd("moveup", nRow);

            swap(nRow - 1, nRow);
            m_ListView.Items[nRow - 1].Selected = true;
            m_nCurrIndex = nRow - 1;
            m_ListView.Items[nRow].Selected = false;

            UpdateTotalSegInfo();
        }

        /// <summary>
        /// At the last row nothing is recorded or changed. Otherwise the row swaps with the one
        /// below, carrying selection and m_nCurrIndex.
        /// </summary>
        public void MoveDown(int nRow)
        {
            if (nRow == m_ListView.Items.Count - 1)
                return;

            if (!m_bAction)
                ActionAdd("movedown", nRow);

            swap(nRow, nRow + 1);
            m_ListView.Items[nRow + 1].Selected = true;
            m_nCurrIndex = nRow + 1;
            m_ListView.Items[nRow].Selected = false;

            UpdateTotalSegInfo();
        }

        /// <summary>
        /// Exchanges every column text and the tags of two rows but leaves their selection state;
        /// Move swaps selection itself around each call.
        /// </summary>
        private void swap(int i, int j)
        {
            if (i < 0 || j >= m_ListView.Items.Count)
                return;

            for (int k = 0; k < m_ListView.Columns.Count; k++)
            {
                string tmp = m_ListView.Items[i].SubItems[k].Text;
                m_ListView.Items[i].SubItems[k].Text = m_ListView.Items[j].SubItems[k].Text;
                m_ListView.Items[j].SubItems[k].Text = tmp;
            }

            EditorTag tagIndex = (EditorTag)m_ListView.Items[i].Tag;
            m_ListView.Items[i].Tag = m_ListView.Items[j].Tag;
            m_ListView.Items[j].Tag = tagIndex;
        }

        /// <summary>
        /// Bubbles the row one step at a time until it sits just before the original nInsertBefore
        /// position, carrying its selection and m_nCurrIndex. Example: nRow 1, nInsertBefore 4
        /// swaps (1,2) then (2,3), leaving it at 3; nRow 4, nInsertBefore 1 swaps (4,3), (3,2),
        /// (2,1), leaving it at 1.
        /// </summary>
        public void Move(int nRow, int nInsertBefore)
        {
            if (!m_bAction)
                ActionAdd("move", nRow, 0, 0, nInsertBefore);

            if (nRow < nInsertBefore)
            {
                for (int i = nRow; i < nInsertBefore - 1; i++)
                {
                    bool bChecked = m_ListView.Items[i].Selected;
                    m_ListView.Items[i].Selected = m_ListView.Items[i + 1].Selected;
                    m_ListView.Items[i + 1].Selected = bChecked;
                    // m_nCurrIndex follows the moving row only while it points at that row; the
                    // rows it passes shift by one without changing m_nCurrIndex.
                    if (m_nCurrIndex == i)
                        m_nCurrIndex = i + 1;

                    swap(i, i + 1);
                }
            }
            else
            {
                for (int i = nRow; i >= nInsertBefore + 1; i--)
                {
                    bool bChecked = m_ListView.Items[i].Selected;
                    m_ListView.Items[i].Selected = m_ListView.Items[i - 1].Selected;
                    m_ListView.Items[i - 1].Selected = bChecked;
                    if (m_nCurrIndex == i)
                        m_nCurrIndex = i - 1;

                    swap(i, i - 1);
                }
            }

            UpdateTotalSegInfo();
        }


        #endregion

        #region 取得特定目錄的資料
        /// <summary>
        /// Builds a snapshot of one row from the column texts. Unlike the getters it does no range
        /// check, and the start column is parsed with Convert.ToInt32.
        /// </summary>
        public FspIndex item(int nRow)
        {
            return new FspIndex
            {
                Title = GetTitle(nRow),
                Pos = Convert.ToInt32(m_ListView.Items[nRow].SubItems[LV_POS].Text),
                RecDate = m_ListView.Items[nRow].SubItems[LV_DATE].Text,
                Url = m_ListView.Items[nRow].SubItems[LV_URL].Text,
                PosEnd = m_ListView.Items[nRow].SubItems[LV_END].Text,
                Length = m_ListView.Items[nRow].SubItems[LV_LEN].Text
            };
        }

        /// <summary>
        /// Records an edit snapshot of the current title, so a title change made afterwards can be
        /// undone by swapping.
        /// </summary>
        public void CheckInTitle(int nRow)
        {
            ActionAdd("edit", nRow);
        }

        /// <summary>
        /// bSkipUndo writes the title without recording it; a leading "..." becomes the indent flag
        /// instead of title text.
        /// </summary>
        public void SetTitle(int nRow, string strValue, bool bSkipUndo = false)
        {
            if (!m_bAction && !bSkipUndo)
                ActionAdd("edit", nRow);

            bool bIndent = false;

            if (strValue.Length >= 3 && strValue.Substring(0, 3) == "...")
            {
                bIndent = true;
                strValue = strValue.Substring(3);
            }

            ((EditorTag)m_ListView.Items[nRow].Tag).bIndent = bIndent;
            m_ListView.Items[nRow].SubItems[LV_TITLE].Text = strValue;
        }

        /// <summary>
        /// Returns the title in the form history stores it: indented rows get "..." back, so
        /// SetTitle(n, GetTitle(n)) keeps the indent.
        /// </summary>
        public string GetTitle(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return "";

            if (m_ListView.Items[nRow].Tag is EditorTag)
            {
                if (((EditorTag)m_ListView.Items[nRow].Tag).bIndent)
                    return "..." + m_ListView.Items[nRow].SubItems[LV_TITLE].Text;
            }

            return m_ListView.Items[nRow].SubItems[LV_TITLE].Text;
        }

        /// <summary>
        /// Out-of-range rows, or no ListView, give "-2". Integer callers treat that as not timed,
        /// while "-1" in the column itself marks a row without a time range.
        /// </summary>
        public string GetPos(int nRow)
        {
            if (m_ListView == null || nRow < 0 || nRow >= m_ListView.Items.Count)
                return "-2";
            return m_ListView.Items[nRow].SubItems[LV_POS].Text;
        }

        public string GetDate(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return "";
            return m_ListView.Items[nRow].SubItems[LV_DATE].Text;
        }

        public string GetUrl(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return "";
            return m_ListView.Items[nRow].SubItems[LV_URL].Text;
        }

        /// <summary>
        /// Length is end minus start in column units, or "0" for untimed or out-of-range rows;
        /// removed segments are not subtracted. Example: start 600, end 1000 gives "400". A
        /// negative result shows a message naming the row but is still returned.
        /// </summary>
        public string GetLen(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return "0";
            if (GetPos(nRow) == "-1")  // 不是 FS 的資訊
                return "0";
            int len = Convert.ToInt32(GetEnd(nRow)) - Convert.ToInt32(GetPos(nRow));
            if (len < 0)
                MessageBox.Show(Lang.GetResource("frmEditor", "msgLenError", "").Replace("%s", GetTitle(nRow)));
            return len.ToString();
        }


        /// <summary>
        /// Out-of-range rows give "-1".
        /// </summary>
        public string GetEnd(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return "-1";
            return m_ListView.Items[nRow].SubItems[LV_END].Text;
        }
        #endregion

        #region 操作筆記
        /// <summary>
        /// Records the row's current notes, with an optional player position, before the caller
        /// edits them; undo and redo swap the stored list with the row's.
        /// </summary>
        public void CheckInNote(int nRow, int nCurFsPos = -1)
        {
            ActionAdd("note", nRow, 0, 0, -1, nCurFsPos);
        }

        /// <summary>
        /// Returns the tag's live list, not a copy; changes made through it are not recorded unless
        /// CheckInNote ran first.
        /// </summary>
        public List<CNoteObject> GetNote(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return null;

            return ((EditorTag)m_ListView.Items[nRow].Tag).listNote;
        }

        /// <summary>
        /// Replaces the list's contents in place rather than the list object, so references from
        /// GetNote see the new notes. Null input or a bad row leaves the row untouched.
        /// </summary>
        public void SetNote(int nRow, List<CNoteObject> listNote)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count || listNote == null)
                return;

            List<CNoteObject> listOrignalNote = ((EditorTag)m_ListView.Items[nRow].Tag).listNote;
            listOrignalNote.Clear();

            foreach (CNoteObject note in listNote)
                listOrignalNote.Add(note.Duplicate());
        }
        #endregion

        #region 操作隨堂練習
        /// <summary>
        /// Same snapshot as CheckInNote, for the row's quiz list.
        /// </summary>
        public void CheckInQuiz(int nRow, int nCurFsPos = -1)
        {
            ActionAdd("quiz", nRow, 0, 0, -1, nCurFsPos);
        }

        public List<QuizInfo> GetQuiz(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return null;

            return ((EditorTag)m_ListView.Items[nRow].Tag).listQuiz;
        }

        /// <summary>
        /// Same in-place replacement as SetNote, copying each entry with the QuizInfo copy
        /// constructor.
        /// </summary>
        public void SetQuiz(int nRow, List<QuizInfo> listQuiz)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count || listQuiz == null)
                return;

            List<QuizInfo> listOrignalQuiz = ((EditorTag)m_ListView.Items[nRow].Tag).listQuiz;
            listOrignalQuiz.Clear();

            foreach (QuizInfo quiz in listQuiz)
                listOrignalQuiz.Add(new QuizInfo(quiz));
        }

        #endregion

        #region 操作字幕
        public void CheckInSubTitle(int nRow, int nCurFsPos = -1)
        {
            ActionAdd("subtitle", nRow, 0, 0, -1, nCurFsPos);
        }

        public List<SubTitleInfo> GetSubTitle(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return null;

            return ((EditorTag)m_ListView.Items[nRow].Tag).listSubTitle;
        }

        /// <summary>
        /// Same in-place replacement as SetNote, copying each entry with the SubTitleInfo copy
        /// constructor.
        /// </summary>
        public void SetSubTitle(int nRow, List<SubTitleInfo> listSubTitle)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count || listSubTitle == null)
                return;

            List<SubTitleInfo> listOrignalSubTitle = ((EditorTag)m_ListView.Items[nRow].Tag).listSubTitle;
            listOrignalSubTitle.Clear();

            foreach (SubTitleInfo info in listSubTitle)
                listOrignalSubTitle.Add(new SubTitleInfo(info));
        }
        #endregion

        #region 操作主題
        /// <summary>
        /// Gives null for a bad row, unlike the empty string Insert stores by default.
        /// </summary>
        public string GetThemeID(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return null;

            return ((EditorTag)m_ListView.Items[nRow].Tag).strThemeID;
        }

        /// <summary>
        /// Records a "themeID" action unless replaying or skipped; the value is stored as given,
        /// null included.
        /// </summary>
        public void SetThemeID(int nRow, string strThemeID, bool bSkipUndo = false)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return;

            if (!m_bAction && !bSkipUndo)
                ActionAdd("themeID", nRow);

            ((EditorTag)m_ListView.Items[nRow].Tag).strThemeID = strThemeID;
        }

        /// <summary>
        /// Returns the tag's own array and writes the colour-space type through the ref argument.
        /// For a bad row the ref argument is unchanged and an empty array comes back.
        /// </summary>
        public NoteEditApi.ChromaKeyInfo[] GetTeacherChromaKey(int nRow, ref int nChromaKeyColorSpaceType)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return new NoteEditApi.ChromaKeyInfo[0];

            EditorTag tag = ((EditorTag)m_ListView.Items[nRow].Tag);

            nChromaKeyColorSpaceType = tag.m_nTeacherChromaKeyColorSpaceType;

            return tag.m_arrayTeacherChromaKeyInfo;
        }

        public void SetTeacherChromaKey(int nRow, NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo, int nChromaKeyColorSpaceType, bool bSkipUndo = false)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return;

            if (!m_bAction && !bSkipUndo)
                ActionAdd("teacherchromakey", nRow);

            EditorTag tag = ((EditorTag)m_ListView.Items[nRow].Tag);

            // A new array is made and filled element by element, so later changes to the caller's
            // array do not reach the row.
            tag.m_arrayTeacherChromaKeyInfo = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
            for (int i = 0; i < tag.m_arrayTeacherChromaKeyInfo.Length; i++)
                tag.m_arrayTeacherChromaKeyInfo[i] = arrayChromaKeyInfo[i];

            tag.m_nTeacherChromaKeyColorSpaceType = nChromaKeyColorSpaceType;
        }

        /// <summary>
        /// Same as the teacher getter, reading the slide chroma-key fields of the tag.
        /// </summary>
        public NoteEditApi.ChromaKeyInfo[] GetFsChromaKey(int nRow, ref int nChromaKeyColorSpaceType)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return new NoteEditApi.ChromaKeyInfo[0];

            EditorTag tag = ((EditorTag)m_ListView.Items[nRow].Tag);

            nChromaKeyColorSpaceType = tag.m_nFsChromaKeyColorSpaceType;

            return tag.m_arrayFsChromaKeyInfo;
        }

        public void SetFsChromaKey(int nRow, NoteEditApi.ChromaKeyInfo[] arrayChromaKeyInfo, int nChromaKeyColorSpaceType, bool bSkipUndo = false)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return;

            if (!m_bAction && !bSkipUndo)
                ActionAdd("Fschromakey", nRow);

            EditorTag tag = ((EditorTag)m_ListView.Items[nRow].Tag);

            tag.m_arrayFsChromaKeyInfo = new NoteEditApi.ChromaKeyInfo[arrayChromaKeyInfo.Length];
            for (int i = 0; i < tag.m_arrayFsChromaKeyInfo.Length; i++)
                tag.m_arrayFsChromaKeyInfo[i] = arrayChromaKeyInfo[i];

            tag.m_nFsChromaKeyColorSpaceType = nChromaKeyColorSpaceType;
        }

        public void CheckInThemeNoteModified(int nRow, int nCurFsPos = -1)
        {
            ActionAdd("themenote", nRow, 0, 0, -1, nCurFsPos);
        }

        public List<CNoteObject> GetThemeNoteModified(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return null;

            return ((EditorTag)m_ListView.Items[nRow].Tag).listThemeNoteModified;
        }

        public void SetThemeNoteModified(int nRow, List<CNoteObject> listNote)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count || listNote == null)
                return;

            List<CNoteObject> listOrignalNote = ((EditorTag)m_ListView.Items[nRow].Tag).listThemeNoteModified;
            listOrignalNote.Clear();

            foreach (CNoteObject note in listNote)
                listOrignalNote.Add(note.Duplicate());
        }

        #endregion

        #region 操作放大鏡
        /// <summary>
        /// m_nCurrIndex is passed only so the action has a row; the snapshot copies the whole
        /// m_listZoomPosInfo.
        /// </summary>
        public void CheckInZoom(int nCurFsPos = -1)
        {
            ActionAdd("zoom", m_nCurrIndex, 0, 0, -1, nCurFsPos);
        }
        #endregion

        #region 在目錄中移除一個段落
        /// <summary>
        /// Records first, then appends the source range to the removal list and refreshes the
        /// current row's length and the timeline. Undo drops the last removal, so removals come
        /// back off in reverse order.
        /// </summary>
        public void RemoveSeg(int nBeginSeg, int nEndSeg)
        {
            ActionAdd("removeseg", m_nCurrIndex, nBeginSeg, nEndSeg);

            CSegment remove = default(CSegment);
            remove.m_nBeginSeg = nBeginSeg;
            remove.m_nEndSeg = nEndSeg;
            m_RemoveSegment.Add(remove);
            UpdateRowLen(m_nCurrIndex);
            UpdateTotalSegInfo();

        }
        #endregion

        #region 處理 RemoveSegment
        /// <summary>
        /// Converts each zoom time from a source position to a played position through the current
        /// timeline, then sorts by time. Example: a segment with source 1000–3000 played from 500
        /// maps 1200 to 700; a time in no kept segment stays as it is. Each call converts whatever
        /// times are stored, including times already converted.
        /// </summary>
        public void AdjustZoomPosForSplit()
        {
            foreach (ZoomPosInfo info in m_listZoomPosInfo)
            {
                foreach (FS_FrameSegment seg in m_listTotalSeg)
                {
                    if (seg.srcPos <= info.nTime && info.nTime < seg.srcPosEnd)
                    {
                        info.nTime = (int)(info.nTime - seg.srcPos + seg.pos);
                        break;
                    }
                }
            }

            m_listZoomPosInfo.Sort((x, y) => x.nTime.CompareTo(y.nTime));
        }

        // 傳入 nFsPos 演示文稿中的實況時間，傳回目錄淨長度中的位置
        public int GetIndexByFsPos(int nFsPos)
        {
            // Maps a played position back to a source position, then finds the row whose source
            // range contains it.
            int nSrcPos = FsPosToSrcPos(nFsPos);
            return GetIndexBySrcPos(nSrcPos);
        }

        // 傳入 nPos 原始檔案的位置，傳回目錄淨長度中的位置
        public int GetIndexBySrcPos(int nPos)
        {
            bool bOverlap = false;
            return GetIndexBySrcPos(nPos, ref bOverlap);
        }

        //在起始位置上時, bOverlap = true
        public int GetIndexBySrcPos(int nPos, ref bool bOverlap)
        {
            // Scans rows with an empty URL column and returns the first whose [start, end)
            // contains nPos, setting bOverlap when nPos equals that start. If none contains it,
            // the last such row scanned is returned, or 0 when there is none. Example: rows 0–600
            // and 600–1000 give row 1 for 600, with bOverlap true, and row 1 for 1500.
            int nDefaultFs = 0;
            int nFs = -1;
            bOverlap = false;
            for (int i = 0; i < m_ListView.Items.Count; i++)
            {
                if (GetUrl(i) == "") // 這是 FS
                {
                    nDefaultFs = i;
                    int nFsPos = Convert.ToInt32(GetPos(i));
                    int nFsEnd = Convert.ToInt32(GetEnd(i));
                    if (nPos >= nFsPos && nPos < nFsEnd)
                    {
                        nFs = i;
                        bOverlap = (nPos == nFsPos);
                        break;
                    }
                }
            }

            if (nFs == -1)
                nFs = nDefaultFs;
            return nFs;
        }

        /// <summary>
        /// Marks as removed each piece whose start lies in [nBeginSeg, nEndSeg); only the start is
        /// compared. Example: cut points 0, 100, 300, 500 with removal 100–300 mark piece 1
        /// (100–300) alone, since piece 2 starts at 300.
        /// </summary>
        public void MarkSegment(List<bool> SegmentStatus, List<int> SplitSeg, int nBeginSeg, int nEndSeg)
        {
            for (int i = 0; i < SplitSeg.Count - 1; i++)
            {
                int nSegStart = SplitSeg[i];
                int nSegEnd = SplitSeg[i + 1];
                if (nBeginSeg <= nSegStart && nSegStart < nEndSeg)
                {
                    SegmentStatus[i] = false;
                }
            }
        }

        // 取得一個目錄項的開頭段、結尾段資訊，以及紀錄哪些片段實際保留哪些片段實際被刪除
        public void GenerateSegInfo(int nRow, List<bool> SegmentStatus, List<int> SplitSeg)
        {
            // Puts the row's start and end into SplitSeg, plus the bounds of every removal whose
            // start or end falls inside the row. It then adds to SegmentStatus one flag per piece
            // between consecutive cut points, true meaning kept. Both lists are appended to, so
            // callers pass fresh ones; untimed or out-of-range rows leave them empty.
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return;
            if (GetPos(nRow) == "-1")
                return;
            int nSegInBegin = Convert.ToInt32(GetPos(nRow));
            int nSegInEnd = Convert.ToInt32(GetEnd(nRow));

            Helper.Add_SplitPos(SplitSeg, nSegInBegin);
            Helper.Add_SplitPos(SplitSeg, nSegInEnd);

            // A removal reaching past the row adds a cut point outside it; the piece between the
            // row bound and that point is also marked removed, so it adds nothing to the kept
            // length. Removals entirely outside the row, and those starting before and ending
            // after it, match neither test.
            foreach (CSegment remove in m_RemoveSegment)
            {
                int nBeginSeg = remove.m_nBeginSeg;
                int nEndSeg = remove.m_nEndSeg;

                // 移除段落位在此目錄的裡面時
                if (nSegInBegin <= nBeginSeg && nBeginSeg <= nSegInEnd)
                {
                    Helper.Add_SplitPos(SplitSeg, nBeginSeg);
                    Helper.Add_SplitPos(SplitSeg, nEndSeg);
                }
                else if (nSegInBegin <= nEndSeg && nEndSeg <= nSegInEnd)
                {
                    Helper.Add_SplitPos(SplitSeg, nBeginSeg);
                    Helper.Add_SplitPos(SplitSeg, nEndSeg);
                }
            }

            // SegmentStatus 用以紀錄每一個 Segment 是否被刪除
            for (int i = 0; i < SplitSeg.Count - 1; i++)
            {
                // SplitSeg.Count - 1 pieces exist, so SegmentStatus[i] covers SplitSeg[i] to
                // SplitSeg[i + 1].
                SegmentStatus.Add(true);
            }

            foreach (CSegment remove in m_RemoveSegment)
            {
                int nBeginSeg = remove.m_nBeginSeg;
                int nEndSeg = remove.m_nEndSeg;

                // 移除段落位在此目錄的裡面時
                if (nSegInBegin <= nBeginSeg && nBeginSeg <= nSegInEnd)
                {
                    MarkSegment(SegmentStatus, SplitSeg, nBeginSeg, nEndSeg);
                }
                else if (nSegInBegin <= nEndSeg && nEndSeg <= nSegInEnd)
                {
                    MarkSegment(SegmentStatus, SplitSeg, nBeginSeg, nEndSeg);
                }
            }
        }

        /*
                只能移除位置固定的片段
                會先切成 m_SplitSeg.
         
                這是原始片段
         
                |———|———|———|———|———|
                一開頭的位置     一開頭的結束      結尾的位置
         
                然後根據切割移除片段的位置，產生的片段，這些片段都是由 nSegBegin 與 nSegEnd
                分割非固定單位。
                ，
                移除第一個片段
         
                |———|———|———|———|———|
                ↑   ，↑           ，                     
                |     |____________⊥
                |______|
         
         
                移除第二個片段
         
                |———|———|———|———|———|
                ↑   ↑   ↑        ，                     
                |   |   | ￣ ￣ ￣∥ 
                | __| __| _________⊥
                 
         
                移除第三個片段
         
                |———|———|———|———|———|
                ↑   ↑   ↑   ↑    ，                     
                |   |   |   | ￣ ￣∥
                | __| __| __| ________⊥
                 
         
                移除第四個片段
         
                |———|———|———|———|———|
                ↑   ↑   ↑   ↑   ↑，                     
                |   |   |   |   |∥
                | __| __| __| __|⊥
                 
         
                移除第五個片段
         
                |———|———|———|———|———|
                ↑   ↑   ↑   ↑   ↑     
                |   |   |   |   |↘︱
                | __| __| __| __|  ̄ ̄ ̄︱↗
                 
        */
        #endregion

        #region 位置與長度計算
        /*
         下列的 GetRemoveSegLen 獲得移除後剩下一頁演示文稿有效播放長度
        
         再將這些長度加總即為演示文稿實況總長度
         影片總長度也類似，只是 GetLen 也會將跳過播放的片段扣除
         */
        public int GetRemoveSegLen(int nRow)
        {
            // Sums the kept pieces of one row; cut points 0, 200, 400, 1000 with 200–400 removed
            // give 200 + 600 = 800. Untimed or out-of-range rows give 0.
            int nRemoveSegLen = 0;

            List<int> SplitSeg = new List<int>();
            List<bool> SegmentStatus = new List<bool>();
            GenerateSegInfo(nRow, SegmentStatus, SplitSeg);

            for (int i = 0; i < SegmentStatus.Count; i++)
            {
                if (SegmentStatus[i])
                {
                    nRemoveSegLen += (SplitSeg[i + 1] - SplitSeg[i]);
                }
            }
            return nRemoveSegLen;
        }

        // 取得演示文稿實況時間
        public int SliderPosToFsPos(int nRow, int nSlidePos)
        {
            // Adds the kept lengths of all rows before nRow to the position within the row.
            // Example: rows 0 and 1 keep 800 and 500, so slider 100 in row 2 gives 1400. Untimed
            // rows count as 0.
            int nDuration = 0;
            for (int i = 0; i < nRow; i++)
                nDuration += GetRemoveSegLen(i);
            return nDuration + nSlidePos;
        }

        public int FsPosToSlidePos(int nRow, int nFsPos)
        {
            // Inverse of SliderPosToFsPos: with the same rows, played position 1400 in row 2 gives
            // 100. A negative result means the position lies before the row.
            int nDuration = 0;
            for (int i = 0; i < nRow; i++)
                nDuration += GetRemoveSegLen(i);
            return nFsPos - nDuration;
        }

        public int FsPosToSrcPos(int nFsPos, bool bMarkOut = false)
        {
            // Finds the segment whose played range [pos, posEnd) contains nFsPos and applies that
            // segment's offset. Example: a segment played 800–1300 from source 1000–1500 maps 900
            // to 1100. With bMarkOut, a position equal to a segment's played end maps to its
            // source end.
            foreach (FS_FrameSegment seg in m_listTotalSeg)
            {
                if ((seg.pos <= nFsPos) && (nFsPos < seg.posEnd))
                {
                    return (int)(seg.srcPos + nFsPos - seg.pos);
                }
                else if (bMarkOut && (nFsPos == seg.posEnd))
                {
                    return (int)seg.srcPosEnd;
                }
            }
            // A position beyond every segment maps to the last segment's source end; this needs at
            // least one segment.
            FS_FrameSegment lastSeg = m_listTotalSeg[m_listTotalSeg.Count - 1];
            return (int)lastSeg.srcPosEnd;
        }

        public int SrcPosToFsPos(int nSrcPos, bool bMarkOut = false)
        {
            // Reverse mapping: the example above maps source 1100 to 900. Source positions inside
            // removed ranges fall in no segment and give -1, except exactly the last segment's
            // source end, which maps to the total played length.
            foreach (FS_FrameSegment seg in m_listTotalSeg)
            {
                if ((seg.srcPos <= nSrcPos) && (nSrcPos < seg.srcPosEnd))
                {
                    return (int)(seg.pos + nSrcPos - seg.srcPos);
                }
                else if (bMarkOut && (nSrcPos == seg.srcPosEnd))
                {
                    return (int)seg.posEnd;
                }
            }
            FS_FrameSegment lastSeg = m_listTotalSeg[m_listTotalSeg.Count - 1];
            if (lastSeg.srcPosEnd == nSrcPos)
                return (int)lastSeg.posEnd;
            return -1;
        }

        /* 
         下方為關於移除片段的顯示


         這是與移除片段不重疊時的顯示
          
            例如 nRow 是第一項， nSrcPos 為演示文稿實況長度的第一個位置，則第一項所映射到原始影片
                的範圍即為 |—————| 
          
             將移除片段 |×××××× | 套用到上面的影片中
         
                |××××|———|———|———|
         
            則播放時需跳播 X 所在的區間
         */
        public int FixTimeToVaild_Next(int nRow, int nTime)
        {
            // Leaves nTime unchanged unless it lies in a removed piece of the row. In that case it
            // returns the start of the first kept piece after it, or -1 when none follows. Bounds
            // are inclusive, so a removed piece's end counts as removed. Example: cut points 0,
            // 200, 400, 1000 with 200–400 removed turn 300 into 400 and leave 100 as 100.
            int nResultPos = nTime;

            List<int> SplitSeg = new List<int>();
            List<bool> SegmentStatus = new List<bool>();
            GenerateSegInfo(nRow, SegmentStatus, SplitSeg);

            int i = 0;
            // 只要簡單的判斷是不是位在指定的位置範圍內
            bool bFound = false;
            for (i = 0; i < SegmentStatus.Count; i++)
            {
                if (SegmentStatus[i] == false && SplitSeg[i] <= nTime && nTime <= SplitSeg[i + 1])
                {
                    nResultPos = -1;
                    bFound = true;
                    break;
                }
            }

            if (bFound)
            {
                for (int j = i; j < SegmentStatus.Count; j++)
                {
                    if (SegmentStatus[j])
                    {
                        nResultPos = SplitSeg[j];
                        break;
                    }
                }
            }

            return nResultPos;
        }

        public void UpdateTotalSegInfo()
        {
            // Rebuilds the timeline in row order: each kept piece of each timed row becomes a
            // segment whose played start continues from the previous played end. Example: pieces
            // 0–200 and 400–1000 give source 0–200 played 0–200, and source 400–1000 played
            // 200–800. A next row starting at source 1000 then extends the second to source
            // 400–1500, played 200–1300.
            m_listTotalSeg.Clear();
            for (int i = 0; i < Rows(); i++)
            {
                List<int> SplitSeg = new List<int>();
                List<bool> SegmentStatus = new List<bool>();
                // 取得所有分割位置以及區段的播出／跳過
                GenerateSegInfo(i, SegmentStatus, SplitSeg);

                for (int j = 0; j < SegmentStatus.Count; j++)
                {
                    if (SegmentStatus[j])
                    {
                        FS_FrameSegment seg = default(FS_FrameSegment);
                        seg.srcPos = (uint)SplitSeg[j];
                        seg.srcPosEnd = (uint)SplitSeg[j + 1];

                        if (m_listTotalSeg.Count > 0)
                            seg.pos = m_listTotalSeg[m_listTotalSeg.Count - 1].posEnd;
                        else seg.pos = 0;

                        seg.posEnd = seg.pos + seg.srcPosEnd - seg.srcPos;

                        // Pieces adjacent in source are merged into one segment. The last element
                        // is copied out, changed and put back, because FS_FrameSegment is a struct
                        // and indexing a list returns a copy.
                        if (m_listTotalSeg.Count > 0
                            && m_listTotalSeg[m_listTotalSeg.Count - 1].srcPosEnd == seg.srcPos)
                        {
                            // merge segment
                            FS_FrameSegment item = m_listTotalSeg[m_listTotalSeg.Count - 1];
                            item.srcPosEnd = seg.srcPosEnd;
                            item.posEnd = seg.posEnd;
                            m_listTotalSeg.RemoveAt(m_listTotalSeg.Count - 1);
                            m_listTotalSeg.Add(item);
                        }
                        else
                        {
                            m_listTotalSeg.Add(seg);
                        }
                    }
                }
            }
        }

        public byte[] PrepareFrameSegmentInfo()
        {
            // Copies the timeline into an array and flags only the first segment as a slide start.
            // The byte array is sized as Marshal.SizeOf of one element times the count, so at
            // least one segment must exist.
            FS_FrameSegment[] arraySeg = new FS_FrameSegment[m_listTotalSeg.Count];
            int i = 0;
            foreach (FS_FrameSegment info in m_listTotalSeg)
            {
                arraySeg[i] = info;
                if (i == 0)
                {
                    arraySeg[i].isBeginOfSlide = 1;
                }
                i++;
            }

            int size = Marshal.SizeOf(arraySeg[0]) * arraySeg.Length;
            byte[] bytes = new byte[size];
            // Pins both arrays and copies each struct into the byte buffer, so the bytes follow
            // the in-memory layout of FS_FrameSegment; the project must allow unsafe code.
            unsafe
            {
                fixed (FS_FrameSegment* ptr = arraySeg)
                {
                    fixed (byte* newptr = bytes)
                    {
                        FS_FrameSegment* p = (FS_FrameSegment*)newptr;
                        for (i = 0; i < arraySeg.Length; i++)
                            p[i] = ptr[i];
                    }
                }
            }

            return bytes;
        }

        public void Update()
        {
            // Recomputes end and length of every timed row from the next timed row's start and the
            // removal list.
            for (int i = 0; i < m_ListView.Items.Count; i++)
            {
                UpdateRow(i);
            }
        }

        public void UpdateRow(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count || m_ListView.Items[nRow].SubItems[LV_POS].Text == "-1")
                return;
            // A timed row ends where the next timed row starts, or at m_nDuration when none
            // follows. GetNextFs gives -1 or an index above nRow, so nfs > 0 separates the two.
            // Example: rows starting at 0 and 600 with duration 1000 get ends 600 and 1000.
            int nfs = GetNextFs(nRow);
            if (nfs > 0)
                m_ListView.Items[nRow].SubItems[LV_END].Text = m_ListView.Items[nfs].SubItems[LV_POS].Text;
            else
                m_ListView.Items[nRow].SubItems[LV_END].Text = m_nDuration.ToString();
            m_ListView.Items[nRow].SubItems[LV_LEN].Text = FsTime.GetString(GetRemoveSegLen(nRow), "sec");
        }

        public void UpdateRowLen(int nRow)
        {
            // Refreshes only the displayed length with removals applied; start and end are left as
            // they are.
            if (nRow < 0 || nRow >= m_ListView.Items.Count || m_ListView.Items[nRow].SubItems[LV_POS].Text == "-1")
                return;
            m_ListView.Items[nRow].SubItems[LV_LEN].Text = FsTime.GetString(GetRemoveSegLen(nRow), "sec");
        }

        // 當移除 cut 段落時，沒有移除 cut 的段落需要往前移一點
        public void ShiftPos(int nRow, int nLen)
        {
            // Untimed rows (-1) and out-of-range rows (-2) are left alone; nLen may be negative to
            // move a row earlier.
            int nPos = Convert.ToInt32(GetPos(nRow));
            if (nPos < 0)
                return;
            m_ListView.Items[nRow].SubItems[LV_POS].Text = (nPos + nLen).ToString();

            int nEnd = Convert.ToInt32(GetEnd(nRow));
            m_ListView.Items[nRow].SubItems[LV_END].Text = (nEnd + nLen).ToString();
        }

        // 移除 cut 段落時，重新計算 Pos, End, Len
        public void UpdatePos()
        {
            // Lays URL-less rows end to end in played time: each starts at the end of the previous
            // timed row, or 0, and spans its kept length. Example: kept lengths 800 and 500 give
            // 0–800 and 800–1300. Rows are visited in order, so the previous end read here is
            // already updated.
            for (int i = 0; i < m_ListView.Items.Count; i++)
            {
                if (GetUrl(i) == "")
                {
                    int nPrevFs = GetPrevFs(i);
                    int nFsPos = 0;
                    if (nPrevFs >= 0)
                        nFsPos = Convert.ToInt32(GetEnd(nPrevFs));

                    int nLen = GetRemoveSegLen(i);
                    m_ListView.Items[i].SubItems[LV_POS].Text = nFsPos.ToString();
                    m_ListView.Items[i].SubItems[LV_END].Text = (nFsPos + nLen).ToString();
                    m_ListView.Items[i].SubItems[LV_LEN].Text = FsTime.GetString(nLen, "sec");
                }
            }
        }
        #endregion

        #region 查詢目錄項

        // [Caution!] nRow 有可能為負!!
        public int GetNextFs(int nRow)
        {
            // Returns the first row after nRow whose start is 0 or more, or -1. A negative nRow
            // works because out-of-range indexes read as "-2" and are skipped.
            if (nRow >= m_ListView.Items.Count - 1)
                return -1;
            else
            {
                for (int i = nRow + 1; i < m_ListView.Items.Count; i++)
                    if (Convert.ToInt32(GetPos(i)) >= 0)
                        return i;
                return -1;
            }
        }

        // [Caution!] nRow 有可能為負!!
        public int GetPrevFs(int nRow)
        {
            // Returns the nearest earlier row whose start is 0 or more, or -1; nRow 0 or below
            // gives -1 at once.
            if (nRow <= 0)
                return -1;
            else
            {
                for (int i = nRow - 1; i >= 0; i--)
                    if (Convert.ToInt32(GetPos(i)) >= 0)
                        return i;
                return -1;
            }
        }

        #endregion

        public bool Selected(int nRow)
        {
            if (nRow < 0 || nRow >= m_ListView.Items.Count)
                return false;
            return m_ListView.Items[nRow].Selected;
        }

        // 帶回目錄長
        public int Rows()
        {
            return m_ListView.Items.Count;
        }

        // 取得所選到的目錄
        public int SelectedRow
        {
            // The getter returns the first selected index, or -1 when nothing is selected. The
            // setter stores the index in m_nCurrIndex, clears the selection and selects that row,
            // which must be in range.
            get
            {
                if (m_ListView.SelectedIndices.Count > 0)
                    return m_ListView.SelectedIndices[0];
                else
                    return -1;
            }
            set
            {
                m_nCurrIndex = value;
                m_ListView.SelectedItems.Clear();
                m_ListView.Items[value].Selected = true;
            }
        }

        public bool Redraw
        {
            // false starts a batch update and true ends it, so calls must pair like BeginUpdate
            // and EndUpdate.
            set
            {
                if (value)
                    m_ListView.EndUpdate();
                else m_ListView.BeginUpdate();
            }
        }

        // 取得編輯目錄的焦點
        public void SetFocus()
        {
            m_ListView.Focus();
        }

        public int GetTotalDuration()
        {
            // UpdateTotalSegInfo lays segments end to end from 0, so the last played end is the
            // total kept length; an empty timeline gives 0.
            if (m_listTotalSeg.Count == 0)
                return 0;
            return (int)(m_listTotalSeg[m_listTotalSeg.Count - 1].posEnd);

        }
    }
}
