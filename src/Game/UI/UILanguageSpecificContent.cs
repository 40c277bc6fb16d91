/*
 * Shows or hides Target, or this object when Target is unset, according to the current language.
 * Start subscribes to language changes and applies the current language at once; OnDestroy
 * unsubscribes.
 */
using System;
using UnityEngine;

namespace Game.UI
{
    public class UILanguageSpecificContent : MonoBehaviour
    {
        public String[] LanguageNames;
        public MatchMode Mode;
        public GameObject Target;

        public enum MatchMode
        {
            AnyOf,
            NoneOf
        }

        void Start()
        {
            StringTableManager.OnLanguageChanged += OnLanguageChanged;
            OnLanguageChanged(StringTableManager.CurrentLanguage);
        }


        void OnDestroy()
        {
            StringTableManager.OnLanguageChanged -= OnLanguageChanged;
            Target = null;
        }

        /// <summary>
        /// Names are compared ordinally, ignoring case. With AnyOf a listed language activates the
        /// object, and with NoneOf it deactivates it; for example, NoneOf with "german" hides the
        /// object when the language is German.
        /// </summary>
        private void OnLanguageChanged(Language newLang)
        {
            foreach (String str in LanguageNames)
            {
                if (str.Equals(newLang.Name, StringComparison.OrdinalIgnoreCase))
                {
                    (Target ? Target : this.gameObject).SetActive(Mode == MatchMode.AnyOf);
                    return;
                }
            }

            (Target ? Target : this.gameObject).SetActive(Mode == MatchMode.NoneOf);
        }
    }
}
