/*
 * Fills a text label with the build version. The label is blank while GameUtilities reports a game
 * instance, and holds a formatted string-table entry when m_includeDLC is off. Otherwise it shows
 * the version followed by owned package digits, mode tags, the process's command-line arguments
 * and the test arguments. The text is built on OnyxStart and again whenever UpdateAll walks every
 * instance in the scene. The builder is a reused field, so it is cleared first to keep repeated
 * calls from accumulating text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(IUIText))]
    public class UIVersionNumber : OnyxBehavior
    {
        private string[] m_commandLineArgs;
        private IUIText m_label;
        private StringBuilder m_stringBuilder = new StringBuilder();

        [SerializeField] private bool m_includeDLC = true;  // should the DLC information be appended to the version number?

        public static void UpdateAll()
        {
            var versionNumbers = UnityEngine.Object.FindObjectsOfType<UIVersionNumber>();
            for (int i = 0; i < versionNumbers.Length; ++i)
            {
                versionNumbers[i].UpdateText();
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            UpdateText();
        }

        public void UpdateText()
        {
            // Read once and cached for later calls.
            if (m_commandLineArgs == null)
            {
                m_commandLineArgs = System.Environment.GetCommandLineArgs();
            }
            if (m_label == null)
            {
                m_label = GetComponent<IUIText>();
            }

            if (GameUtilities.InstanceExists)
            {
                // we're currently in game so no need to display the version number
                m_label.text = string.Empty;
            }
            else if (!m_includeDLC)
            {
                m_label.text = GuiStringTable.Format(4914, ProductConfiguration.GetVersion());
            }
            else
            {
                m_stringBuilder.Remove(0, m_stringBuilder.Length);
                if (GameUtilities.HasAnyLAX())
                {
                    m_stringBuilder.Append(" LAX");
                    foreach (GameData.ProductPackage pp in Enum.GetValues(typeof(GameData.ProductPackage)))
                    {
                        string ppString = pp.ToString();
                        // Only owned ProductPackage values whose names contain "LAX" add anything,
                        // and only their final character is appended, so an owned name ending in 3
                        // adds "3" straight after " LAX".
                        if (ppString.Contains("LAX") && GameUtilities.HasPackage(pp))
                        {
                            // grab just the DLC number from the end of the pp string name and flag that we have it
                            m_stringBuilder.Append(ppString[(ppString.Length - 1)]);
                        }
                    }
                }
                if (GameState.BackerBetaMode)
                {
                    m_stringBuilder.Append("[BB]");
                }
                m_stringBuilder.Append("[TB]");
                // Starts at 1 because element 0 is the executable's name; each argument gets a
                // leading space.
                for (int i = 1; i < m_commandLineArgs.Length; ++i)
                {
                    m_stringBuilder.Append(' ');
                    m_stringBuilder.Append(m_commandLineArgs[i]);
                }
                foreach (var t in Conditionals.s_TestCommandLineArgs)
                {
                    m_stringBuilder.Append(' ');
                    m_stringBuilder.Append(t);
                }

                // Example: version "1.0" with no LAX packages, no beta mode and no extra arguments
                // gives "1.0 [TB]". With LAX packages, the builder's own leading space makes two
                // spaces after the version.
                m_label.text = ProductConfiguration.GetVersion() + " " + m_stringBuilder;
            }
        }
    }
}
