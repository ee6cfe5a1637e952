using System;

namespace NoteEditEngine.Notes
{
    /// <summary>
    /// A note object of a chapter, kept in the chapter's note list and in undo/redo snapshots.
    /// </summary>
    public class CNoteObject
    {
        /// <summary>
        /// A copy that shares nothing with this object, so later edits do not reach a snapshot.
        /// </summary>
        public CNoteObject Duplicate()
        {
            return (CNoteObject)this.MemberwiseClone();
        }
    }
}
