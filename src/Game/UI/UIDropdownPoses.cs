/*
 * Fills a dropdown with the personality poses that are available in character creation. Each read
 * of s_defaultPoses reloads every PersonalityGameData from ResourceManager and filters it, and
 * Awake reads it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent( typeof( UIDropdownMenu ) )]
    public class UIDropdownPoses : MonoBehaviour
    {
        private List<PersonalityGameData> s_personalityGameData = new List<PersonalityGameData>();

        private Func<PersonalityGameData, bool> s_validInCharacterCreation = personality => personality.AvailableInCharacterCreation;

        private List<PersonalityGameData> s_defaultPoses
        {
            get
            {
                // The shared list is emptied first, so repeated reads do not pile up duplicate
                // entries.
                s_personalityGameData.Clear();
                ResourceManager.GetGameDataObjects<PersonalityGameData>(s_personalityGameData);
                // Returns a new filtered list, leaving the shared buffer to hold every loaded
                // personality.
                return s_personalityGameData.Where(s_validInCharacterCreation).ToList();
            }
        }

        private void Awake()
        {
            m_Dropdown = GetComponent<UIDropdownMenu>();
            m_Dropdown.Options = s_defaultPoses.Cast<object>().ToArray();
        }

        private UIDropdownMenu m_Dropdown;
    }
}
