/*
 * Keeps a set of legend toggles keyed by sprite name, plus an optional all toggle that switches
 * every entry at once and follows their combined state. Changes from the entries or the all toggle
 * only raise flags; Update then rebuilds the key-to-state dictionary and resyncs the all toggle at
 * most once per frame, and GetToggleState answers lookups from that dictionary.
 */
using System.Collections.Generic;

namespace Game.UI
{
    using UnityEngine;

    public class UIWorldMapOverviewLegend : MonoBehaviour
    {
        public UIWorldMapOverviewLegendToggle PlayerToggle;
        public UIWorldMapOverviewLegendToggle[] Toggles;
        public UIWorldMapOverviewLegendToggle AllToggle;

        private bool m_updateToggles = false;
        private bool m_updateAllToggle = false;

        private Dictionary<string, bool> m_toggleStates = new Dictionary<string, bool>();

        private void Awake()
        {
            for (int i = 0; i < Toggles.Length; ++i)
            {
                Toggles[i].OnToggleStateChanged.Subscribe(OnToggleStateChanged);
            }

            if (AllToggle != null)
            {
                AllToggle.OnToggleStateChanged.Subscribe(OnToggleStateChanged);
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < Toggles.Length; ++i)
            {
                Toggles[i].OnToggleStateChanged.UnsubscribeSafe(OnToggleStateChanged);
            }

            if (AllToggle != null)
            {
                AllToggle.OnToggleStateChanged.UnsubscribeSafe(OnToggleStateChanged);
            }
        }

        private void OnEnable()
        {
            if (PlayerToggle != null)
            {
                PlayerToggle.SetText(GameState.PlayerCharacter.Stats.GetName());
            }
            
            for (int i = 0; i < Toggles.Length; ++i)
            {
                // An entry that needs to have been seen stays hidden until the player has seen its
                // sprite; the all toggle is then resynced because it only counts active entries.
                Toggles[i].gameObject.SetActive(!Toggles[i].RequiresPlayerToHaveSeen || GameState.PlayerCharacter.HasSeenCaptainSprite(Toggles[i].SpriteName));
            }

            m_updateAllToggle = true;
        }

        private void Update()
        {
            if (m_updateToggles)
            {
                m_updateToggles = false;
                RefreshToggleStates();
            }

            if (m_updateAllToggle)
            {
                m_updateAllToggle = false;
                RefreshAllToggle();
            }
        }

        public bool GetToggleState(string key)
        {
            if (m_toggleStates == null || m_toggleStates.Count == 0)
            {
                RefreshToggleStates();
            }

            // Keys with no toggle count as shown, so unknown sprite names default to true.
            return !m_toggleStates.ContainsKey(key) || m_toggleStates[key];
        }

        private void OnToggleStateChanged(Game.UIMultiSpriteImageButton sender, bool toggleState)
        {
            // The all toggle's event carries its checkbox as sender; it pushes its new state onto
            // every entry through their silent setter, which raises no further events, so a single
            // refresh follows.
            if (AllToggle != null && sender == AllToggle.Checkbox)
            {
                SetToggleStates(toggleState);
            }
            else
            {
                m_updateToggles = true;
                m_updateAllToggle = true;
            }
        }

        private void RefreshToggleStates()
        {
            m_toggleStates = new Dictionary<string, bool>();

            for (int i = 0; i < Toggles.Length; ++i)
            {
                // Sprite names must be distinct across Toggles, since Dictionary.Add throws on a
                // duplicate key.
                m_toggleStates.Add(Toggles[i].SpriteName, Toggles[i].State);
            }
        }

        private void SetToggleStates(bool state)
        {
            for (int i = 0; i < Toggles.Length; ++i)
            {
                Toggles[i].SetToggleState(state);
            }
            
            m_updateToggles = true;
        }

        private void RefreshAllToggle()
        {
            // isFirst marks that the first active entry has been read; the loop stops at the first
            // active entry that disagrees with it.
            bool hasClashes = false, isFirst = false, firstValue = false;
            for (int i = 0; i < Toggles.Length; ++i)
            {
                if (Toggles[i].gameObject.activeSelf)
                {
                    if (!isFirst)
                    {
                        isFirst = true;
                        firstValue = Toggles[i].State;
                    }
                    else
                    {
                        hasClashes = Toggles[i].State != firstValue;
                    }
                }

                if (hasClashes)
                {
                    break;
                }
            }

            if (AllToggle != null)
            {
                // Mixed entries leave the all toggle checked; otherwise it mirrors their shared
                // value, which stays false when no entry is active.
                if (hasClashes)
                {
                    AllToggle.SetToggleState(true);
                }
                else
                {
                    AllToggle.SetToggleState(firstValue);
                }
            }
        }
    }
}
