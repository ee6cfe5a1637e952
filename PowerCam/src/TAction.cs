/*
 * Plain data holders with public fields and no methods, so any code that holds an instance can
 * read or change its state directly; TAction groups one action's notes, overlay info and
 * chroma-key settings, and EditorTag groups similar editor data with its own defaults.
 */
using System.Collections.Generic;
using NoteEditEngine.Notes;
// using NoteEditEngine.NoteEditApi;

namespace PowerCam
{
	internal class TAction
	{

		public int						m_gID;
		public string					m_action;
		public int						m_nRow;
		public FspIndex					m_data;
		/// <summary>
		/// The collections start empty rather than null, so callers can add or enumerate at once;
		/// reference fields without an initializer, such as m_data, start null.
		/// </summary>
		public List<CNoteObject>		m_listNote = new List<CNoteObject>();
		public List<ZoomPosInfo>		m_listZoomPosInfo = new List<ZoomPosInfo>();
		public List<QuizInfo>			m_listQuizInfo = new List<QuizInfo>();
		public List<SubTitleInfo>		m_listSubTitleInfo = new List<SubTitleInfo>();
		public NoteEditEngine.NoteEditApi.ChromaKeyInfo[] m_arrayChromaKeyInfo = new NoteEditEngine.NoteEditApi.ChromaKeyInfo[0];
		public CSegment					m_removeSegment;
		public string					m_ThemeID;
		public List<CNoteObject>		m_listThemeNoteModified = new List<CNoteObject>();
		public int						m_nChromaKeyColorSpaceType;
		public int						m_nInsertBefore;
		public int						m_nCurFsPos = 0;
	}

	public class EditorTag
	{
		public List<CNoteObject>	listNote = new List<CNoteObject>();
		public List<QuizInfo>		listQuiz = new List<QuizInfo>();
		public List<SubTitleInfo>	listSubTitle = new List<SubTitleInfo>();
		public NoteEditEngine.NoteEditApi.ChromaKeyInfo[] m_arrayTeacherChromaKeyInfo = new NoteEditEngine.NoteEditApi.ChromaKeyInfo[0];
		/// <summary>
		/// Defaults to 1, while TAction's color-space field starts at 0.
		/// </summary>
		public int m_nTeacherChromaKeyColorSpaceType = 1;
		public NoteEditEngine.NoteEditApi.ChromaKeyInfo[] m_arrayFsChromaKeyInfo = new NoteEditEngine.NoteEditApi.ChromaKeyInfo[0];
		public int m_nFsChromaKeyColorSpaceType = 1;
		public bool					bIndent = false;
		/// <summary>
		/// Starts as an empty string, whereas TAction's m_ThemeID starts null.
		/// </summary>
		public string				strThemeID = "";
		public List<CNoteObject>	listThemeNoteModified = new List<CNoteObject>();
	}
}
