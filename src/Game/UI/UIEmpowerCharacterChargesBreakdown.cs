/*
 * Keeps a TextMeshPro label listing what the selected character would regain from empowering. The
 * text is rebuilt whenever the parent selection changes or the selected character raises a
 * spellcast or power pool change event. Subscriptions follow the selection: the previous
 * character's handlers are removed before the new one's are added, and removed again on destroy.
 * Each restore source becomes one green "+n" line, and a fallback text is shown when no line is
 * written.
 */
using System.Text;

using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.UI
{
    [RequireComponent(typeof(TMPro.TextMeshPro))]
    public class UIEmpowerCharacterChargesBreakdown : UIParentSelectorListener<CharacterStats>
    {
        private TMPro.TextMeshPro m_label;
        /// <summary>
        /// Character whose events are currently subscribed; it is set only after RebuildText, so
        /// UnsubscribeEvents can still reach the previous character.
        /// </summary>
        private CharacterStats m_lastSelection;
        /// <summary>
        /// Set by AppendChargeLine during a rebuild, telling RebuildText whether any line was
        /// written.
        /// </summary>
        private bool hasEffect = false;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_label = GetComponent<TMPro.TextMeshPro>();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            UnsubscribeEvents();
        }
        
        private void UnsubscribeEvents()
        {
            if (m_lastSelection != null)
            {
                OnyxEventUtility.UnsubscribeSafe(m_lastSelection.OnSpellcastsChanged, OnSpellcastsChanged);
                OnyxEventUtility.UnsubscribeSafe(m_lastSelection.OnPowerPoolChanged, OnPowerPoolChanged);
            }
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
            // Unsubscribing before subscribing means reselecting the same character does not add
            // its handlers twice.
            UnsubscribeEvents();
            if (selection != null)
            {
                selection.OnSpellcastsChanged.Subscribe(OnSpellcastsChanged);
                selection.OnPowerPoolChanged.Subscribe(OnPowerPoolChanged);
            }
            RebuildText();
            m_lastSelection = selection;
        }
        
        private void OnSpellcastsChanged(CharacterClassGameData cclass, int spellLevel)
        {
            RebuildText();
        }
        
        private void OnPowerPoolChanged(CharacterClassGameData cclass)
        {
            RebuildText();
        }

        /// <summary>
        /// Reads the parent selector's current object rather than a parameter, so the event
        /// handlers can call it with no arguments; a null selection clears the label.
        /// </summary>
        private void RebuildText()
        {
            hasEffect = false;
            CharacterStats selected = ParentSelector.SelectedObject;
            if (selected == null)
            {
                m_label.text = string.Empty;
            }
            else
            {
                StringBuilder builder = new StringBuilder();

                System.Collections.Generic.IEnumerable<AccruedResourceTrait> accrueList = selected.AbilityList.FindAbilitiesByType<AccruedResourceTrait>();
                foreach (var accrue in accrueList)
                {
                    // An accrued-resource trait contributes a line only when it would restore at
                    // least one charge.
                    var charges = accrue.GetSelfEmpowerRestoreCount();
                    if (charges > 0)
                    {
                        CharacterClassGameData characterClass = accrue.AbilityClass;
                        AppendChargeLine(builder, characterClass.GetAccruedResourceName(), charges);
                    }
                }

                var classes = CustomGameDataLookup.GetAllClasses();
                foreach (var characterClass in classes)
                {
                    if (!selected.HasClass(characterClass))
                    {
                        continue;
                    }

                    // Stops at the first spell level with consumed, finite casts, so each class
                    // adds at most one line, with a restore of 1, however many levels were used.
                    for (int spellLevel = 1; spellLevel <= GlobalGameSettingsGameData.Instance.MaxSpellLevel; ++spellLevel)
                    {
                        OnyxInt spellCastsConsumed = selected.GetSpellCastsConsumed(characterClass, spellLevel);
                        OnyxInt spellCastsRemaining = selected.GetSpellCastsRemaining(characterClass, spellLevel);
                        if (spellCastsConsumed > 0 && !spellCastsRemaining.IsPositiveInfinity)
                        {
                            AppendChargeLine(builder, GuiStringTable.Format(4569, IDisplayNameUtilities.GetName(characterClass)), 1);
                            break;
                        }
                    }

                    // Non-spellcaster classes can instead add a line for their power pool when any
                    // points have been used.
                    if (!characterClass.IsSpellcaster)
                    {
                        OnyxInt powerPointsUsed = selected.GetPowerPointsUsed(characterClass);
                        if (powerPointsUsed > 0)
                        {
                            OnyxInt maxPowerPointsAtLevel = selected.GetMaxPowerPoolPoints(characterClass);
                            // Half the maximum, rounded up when the division truncates, e.g. a
                            // maximum of 7 gives 8 / 2 = 4 and a maximum of 8 gives 9 / 2 = 4.
                            OnyxInt powerPointsRestored = (maxPowerPointsAtLevel + 1) / 2;
                            AppendChargeLine(builder, characterClass.GetPowerPoolName(), powerPointsRestored);
                        }
                    }
                }
                
                m_label.text = hasEffect ? builder.ToString() : GuiStringTable.GetText(4574);
            }
        }

        private void AppendChargeLine(StringBuilder builder, string name, OnyxInt restore)
        {
            hasEffect = true;
            string restoreString = TextTagging.CreateColorTag(UnityEngine.Color.green) + "+" + restore + "</color>";
            builder.AppendGuiFormatLine(2586, name, restoreString);
        }
    }
}
