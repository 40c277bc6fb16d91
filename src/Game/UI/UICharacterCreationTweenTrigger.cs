using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Tweens a <see cref="UITweener"/> when it receives a character creation value changed event.
    /// </summary>
    public class UICharacterCreationTweenTrigger : UICharacterCreationElement
    {
        /// <summary>
        /// The tween to trigger upon receiving the event.
        /// </summary>
        public UITweener Tween;

        /// <summary>
        /// When true, the monobehaviour will only play its animation once.
        /// </summary>
        public bool PlayOnce;

        // private variable to track if the monobehaviour already played
        private bool m_alreadyPlayed;

        /// <summary>
        /// A flag which contains all of the value changes that would cause this tween to trigger.
        /// </summary>
        [EnumFlags]
        public CharacterCreationValueType TriggerEvent = CharacterCreationValueType.All;

        /// <summary>
        /// Called when there is a change to a part of the character.
        /// </summary>
        /// <param name="type">The type of change that was made.</param>
        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);

            if ((TriggerEvent & type) != 0)
            {
                if (!PlayOnce || !m_alreadyPlayed)
                {
                    Tween.Play(true);
                    m_alreadyPlayed = true;
                }
            }
        }

        /// <summary>
        /// Resets the tween to its starting point.
        /// </summary>
        /// <param name="allowPlayAgain">True to allow the tween to be played more than once even if PlayOnce is set to true.</param>
        public void ResetTween(bool allowPlayAgain = false)
        {
            Tween.Play(false);

            if (allowPlayAgain)
            {
                m_alreadyPlayed = false;
            }
        }

        /// <summary>
        /// Prepares the tween so it can be played once again.
        /// </summary>
        public void ResetPlayed()
        {
            m_alreadyPlayed = false;
        }

        /// <summary>
        /// Resets the tween back to its starting value.
        /// </summary>
        public void ResetToStart()
        {
            ResetPlayed();

            Tween.ResetToStart();
        }

        /// <summary>
        /// Resets the tween to its end value.
        /// </summary>
        public void ResetToEnd()
        {
            ResetPlayed();

            Tween.ResetTo(1.0f);
        }
    }
}
