/*
 * A singleton HUD window that shows a titled list of options, one button each. It reports the
 * choice once through Callback when the window hides.
 */
using Onyx;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UISelectorWindow : UISingletonHudWindow<UISelectorWindow>
    {
        [SerializeField]
        private TextMeshPro m_titleLabel;
        [SerializeField]
        private TextMeshPro m_textLabel;
        [SerializeField]
        private UIPopulator m_buttonPopulator;

        public readonly OnyxEvent<IDisplayName> Callback = new OnyxEvent<IDisplayName>();

        private IDisplayName m_selectedOption;

        /// <summary>
        /// Clears any earlier choice and removes the old buttons before cloning one button per
        /// option.
        /// </summary>
        public void Set(IEnumerable<IDisplayName> options, string windowTitle, string windowText)
        {
            m_selectedOption = null;
            m_buttonPopulator.Populate(0);
            foreach (var option in options)
            {
                var button = m_buttonPopulator.ActivateClone<UISelectorWindowButton>();
                button.Set(option);
            }

            m_titleLabel.text = windowTitle;
            m_textLabel.text = windowText;
        }

        public void Select(IDisplayName option)
        {
            m_selectedOption = option;
            HideWindow();
        }

        /// <summary>
        /// Every hide fires Callback, with null when the window closed without a choice. The
        /// subscribers are then cleared, so a listener must resubscribe for each use.
        /// </summary>
        protected override bool Hide(bool forced)
        {
            Callback.Trigger(m_selectedOption);
            Callback.Clear();
            m_selectedOption = null;
            return base.Hide(forced);
        }
    }

    public class UISelectorWindowButton : OnyxBehavior
    {
        [SerializeField]
        private TextMeshPro m_label;

        private IDisplayName m_option;

        /// <summary>
        /// Throws on null, so every button shows a name and passes a real option to Select.
        /// </summary>
        public void Set(IDisplayName content)
        {
            if (content == null) { throw new ArgumentNullException("content"); }
            m_option = content;
            m_label.text = IDisplayNameUtilities.GetName(content);
        }

        private void OnClick()
        {
            UISelectorWindow.Instance.Select(m_option);
        }
    }
}
