/*
 * Turns Unity's mouse callbacks for this object into Onyx events, held back while the pointer is
 * over in-game UI. OnMouseEnter and OnMouseExit only set m_unityMouseOver; OnyxUpdate then
 * compares IsMouseOver with the previous update's value to fire enter and exit, and fires the over
 * event on each update while hovering. Down, up and up-as-button fire straight from Unity's
 * callbacks, but only while IsMouseOver holds.
 */
using Game.UI;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Since Unity uses the MonoBehavior Update method for the SendMessage functions,
    ///     we have to wrap each unity function, then expose it in our fixed update
    ///     so that we can make sure neither Unity nor Onyx messages get missed.
    /// </summary>
	public class UnityMouseListener : Onyx.OnyxBehavior
	{
        public Onyx.LazyOnyxEvent<GameObject> OnMouseDownEvent;
        public Onyx.LazyOnyxEvent<GameObject> OnMouseEnterEvent;
        public Onyx.LazyOnyxEvent<GameObject> OnMouseExitEvent;
        public Onyx.LazyOnyxEvent<GameObject> OnMouseOverEvent;
        public Onyx.LazyOnyxEvent<GameObject> OnMouseUpEvent;
        public Onyx.LazyOnyxEvent<GameObject> OnMouseUpAsButtonEvent;

        /// <summary>
        /// Unity's hover flag counts only while InGameUIManager.MouseOverUI is false, so moving
        /// onto UI above the object produces an exit event and leaving that UI again produces an
        /// enter event.
        /// </summary>
        public bool IsMouseOver { get { return m_unityMouseOver && !InGameUIManager.MouseOverUI; } }

        bool m_mouseDownWasValid = false;
        bool m_unityMouseOver = false;
        bool m_wasMouseOver = false;

        override protected void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (!m_wasMouseOver && IsMouseOver)
            {
                OnMouseEnterEvent.Trigger(this.gameObject);
            }
            else if (m_wasMouseOver && !IsMouseOver)
            {
                OnMouseExitEvent.Trigger(this.gameObject);
            }

            // Stored after the edge checks so the next update compares against this update's
            // state.
            m_wasMouseOver = IsMouseOver;

            if (IsMouseOver)
            {
                OnMouseOverEvent.Trigger(this.gameObject);
            }
        }

        void OnMouseEnter()
        {
            m_unityMouseOver = true;
        }

        void OnMouseExit()
        {
            m_unityMouseOver = false;
        }

        void OnMouseDown()
        {
            // Recorded even when false, so a press that began over UI cannot later raise the
            // up-as-button event.
            m_mouseDownWasValid = IsMouseOver;

            if (IsMouseOver)
            {
                OnMouseDownEvent.Trigger(this.gameObject);
            }
        }

        void OnMouseUp()
        {
            if (IsMouseOver)
            {
                OnMouseUpEvent.Trigger(this.gameObject);
            }
        }

        void OnMouseUpAsButton()
        {
            // Both the press and the release must have been valid for a button click to be
            // reported.
            if (m_mouseDownWasValid && IsMouseOver)
            {
                OnMouseUpAsButtonEvent.Trigger(this.gameObject);
            }
        }
	}
}
