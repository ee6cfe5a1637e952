using System;

namespace NoteEditEngine
{
    public class NoteEditApi
    {
        /// <summary>
        /// One chroma-key setting of a clip; a value type, so arrays of it are copied element by
        /// element.
        /// </summary>
        public struct ChromaKeyInfo
        {
        }
    }
}
