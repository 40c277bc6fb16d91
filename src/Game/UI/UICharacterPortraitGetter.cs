/*
 * Shows a character portrait texture in the attached UITexture, driven by the nearest ancestor
 * that selects either CharacterStats or PartyMemberData. FindParent walks up the transform
 * hierarchy, drops any earlier subscription, subscribes to the first matching selector and
 * refreshes immediately. For a CharacterStats selection, the Portrait component is tracked and its
 * OnPortraitChanged event re-renders the texture in the configured Style. For PartyMemberData, the
 * SmallPortrait texture is used directly. OnyxEnable enables and refreshes the widget, and
 * OnyxDisable disables it.
 */
using Onyx;
using System;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Makes the attached UITexture show the thumbnail portrait of the character selected by a parent
    /// UISelector
    /// </summary>
    [RequireComponent(typeof(UITexture))]
    public class UICharacterPortraitGetter : OnyxBehavior, IParentDependentBehaviour
    {
        #region Fields
        /// <summary>
        /// The Portrait which is currently loaded in the UITexture.  Null if nothing has been loaded
        /// yet.
        /// </summary>
        private Portrait m_loadedCharacter;

        /// <summary>
        /// The UITexture which has this componetn loaded.
        /// </summary>
        private UITexture m_textureWidget;

        /// <summary>
        /// The parent ISelectAnObject which drives this UI component.
        /// </summary>
        private ISelectAnObject<CharacterStats> m_parentCharacterSelector;

        /// <summary>
        /// The parent ISelectAnObject which drives this UI component.
        /// </summary>
        private ISelectAnObject<PartyMemberData> m_parentPartyDataSelector;
        #endregion


        #region Exposed Service Parameters
        /// <summary>
        /// Portrait rendersettings style to use
        /// </summary>
        public Portrait.Style Style;
        #endregion

        #region Service Lifetime
        /// <summary>
        /// Called when the attached GameObject wakes for the first time.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_textureWidget = GetComponent<UITexture>();
            m_textureWidget.material = null;
            // The parent is found once at wake; moving the object under a different selector needs
            // another FindParent call.
            FindParent();
        }

        /// <summary>
        /// Called whenever the attached GameObject wakes up.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            // At most one of the two selectors is non-null, because FindParent returns after the
            // first match and clears the other field along the way.
            if (m_parentCharacterSelector != null)
            {
                NotifyCharacterStatsSelectionChanged();
            }

            if (m_parentPartyDataSelector != null)
            {
                NotifyPartyMemberDataSelectionChanged();
            }

            // Enabled after the refresh, so the widget becomes visible with the current texture
            // already assigned.
            m_textureWidget.enabled = true;
        }

        /// <summary>
        /// Called whenever the attached GameObject goes to sleep.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            m_textureWidget.enabled = false;
        }
        #endregion


        #region IParentDependentBehaviour
        public virtual void FindParent()
        {
            // Comparing this with null uses Unity's overloaded equality, so a destroyed component
            // skips the whole search.
            if (this != null)
            {
                // Clear any previous subscriptions
                if (m_parentCharacterSelector != null)
                {
                    // Unsubscribing first means repeated FindParent calls never leave handlers
                    // attached to an old selector.
                    m_parentCharacterSelector.OnSelectedObjectChanged.Unsubscribe(NotifyCharacterStatsSelectionChanged);
                    m_parentCharacterSelector = null;
                }

                if (m_parentPartyDataSelector != null)
                {
                    m_parentPartyDataSelector.OnSelectedObjectChanged.Unsubscribe(NotifyPartyMemberDataSelectionChanged);
                    m_parentPartyDataSelector = null;
                }

                Transform aParent;
                // The search starts at the direct parent, not at this object, and stops at the
                // first ancestor carrying either selector type.
                for (aParent = this.transform.parent; aParent != null; aParent = aParent.parent)
                {
                    // On each ancestor, the CharacterStats selector is checked before the
                    // PartyMemberData selector, so an ancestor carrying both binds to
                    // CharacterStats.
                    m_parentCharacterSelector = aParent.GetComponent<ISelectAnObject<CharacterStats>>();
                    if (m_parentCharacterSelector != null)
                    {
                        m_parentCharacterSelector.OnSelectedObjectChanged.Subscribe(NotifyCharacterStatsSelectionChanged);
                        NotifyCharacterStatsSelectionChanged();
                        return;
                    }

                    m_parentPartyDataSelector = aParent.GetComponent<ISelectAnObject<PartyMemberData>>();
                    if (m_parentPartyDataSelector != null)
                    {
                        m_parentPartyDataSelector.OnSelectedObjectChanged.Subscribe(NotifyPartyMemberDataSelectionChanged);
                        NotifyPartyMemberDataSelectionChanged();
                        return;
                    }
                }
                // Reached only when no ancestor has either selector, and both selector fields are
                // null at this point.
                Debug.LogError("UIParentCharacterSelectorListener '" + name + "' does not have an appropriate ISelectAnObject in its parents.", this);
            }
            return;
        }
        #endregion


        #region Helpers
        /// <summary>
        /// Sets the object of the attached UITexture to the portrait from the
        /// selected character.
        /// </summary>
        private void NotifyCharacterStatsSelectionChanged()
        {
            // If we previously subscribed to a portrait, unsubscribe
            if (m_loadedCharacter)
            {
                // Detaching from the old portrait keeps its later changes from overwriting the
                // texture for the new selection.
                m_loadedCharacter.OnPortraitChanged -= OnPortraitChanged;
            }

            // Get the new portrait
            m_loadedCharacter = ComponentUtils.GetComponent<Portrait>(m_parentCharacterSelector.SelectedObject);

            // Update our UI value
            OnPortraitChanged();

            // If we were given a new portrait, subscribe to it
            if (m_loadedCharacter)
            {
                // Subscribed after the immediate refresh, so later portrait changes also update
                // the texture.
                m_loadedCharacter.OnPortraitChanged += OnPortraitChanged;
            }
        }

        /// <summary>
        /// Sets the object of the attached UITexture to the portrait from the
        /// selected character.
        /// </summary>
        private void NotifyPartyMemberDataSelectionChanged()
        {
            // If we previously subscribed to a portrait, unsubscribe
            if (m_loadedCharacter)
            {
                // The party path tracks no Portrait, so one left over from a CharacterStats
                // selection is released here.
                m_loadedCharacter.OnPortraitChanged -= OnPortraitChanged;
                m_loadedCharacter = null;
            }

            // Show the new portrait
            if (m_parentPartyDataSelector.SelectedObject != null)
            {
                if(Style != Portrait.Style.Small)
                {
                    m_textureWidget.mainTexture = null;
                    throw new NotSupportedException();
                }
                // PartyMemberData supplies its own SmallPortrait texture, so no Portrait component
                // is involved and only the Small style is supported.
                m_textureWidget.mainTexture = m_parentPartyDataSelector.SelectedObject.SmallPortrait;
            }
            else
            {
                // No selection clears the texture.
                m_textureWidget.mainTexture = null;
            }
        }

        private void OnPortraitChanged()
        {
            if (m_textureWidget)
            {
                // A missing Portrait, for example when nothing is selected, clears the texture.
                if (m_loadedCharacter)
                {
                    m_textureWidget.mainTexture = m_loadedCharacter.GetTexture(Style);
                }
                else
                {
                    m_textureWidget.mainTexture = null;
                }
            }
        }
        #endregion
    }
}
