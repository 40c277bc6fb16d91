/*
 * Holds a free-text note for editors of an object in the Unity inspector and adds no game
 * behavior.
 */
using UnityEngine;

namespace Game
{
    [ClassTooltip("This component is a place to leave notes/comments for other designers/programmers." +
                  "\n" +
                  "It does not actually have any game functionality.")]
    public class Notes : Onyx.OnyxBehavior
    {
        /// <summary>
        /// Shown as a text area that grows from 3 to 10 lines, and empty until someone writes a
        /// note.
        /// </summary>
        [TextArea(3, 10)]
        [Tooltip("Leave a comment for other designers/programmers editing this object.")]
        [SerializeField]
        private string m_comment = string.Empty;
    }
}
