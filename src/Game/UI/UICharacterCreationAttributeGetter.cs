/*
 * Writes one attribute's number into a TextMesh Pro label whenever the race, culture or attribute
 * values of the character being created change. A flag picks what is shown: only the racial
 * adjustment, formatted as a bonus, or the full score, which is the base value plus the racial
 * adjustment plus any cultural bonus.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using TMPro;
    using UnityEngine;

    public class UICharacterCreationAttributeGetter : UICharacterCreationElement
    {
        private TextMeshPro m_Label;
        public AttributeType DataSource;
        public bool RaceAdjustment;

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);
            // The type is a set of flags, so any overlap with these three triggers one refresh,
            // even if a signal carries several changes.
            if ((type & (CharacterCreationValueType.Race | CharacterCreationValueType.Culture | CharacterCreationValueType.Attribute)) != CharacterCreationValueType.None)
            {
                // The label component is fetched on the first relevant signal and cached.
                if (!(bool) this.m_Label)
                {
                    this.m_Label = base.GetComponent<TextMeshPro>();
                }
                CharacterCreationCharacter selectedObject = base.Owner.SelectedObject;
                if (selectedObject != null)
                {
                    if (this.RaceAdjustment)
                    {
                        this.m_Label.text = TextUtils.NumberBonus(CharacterStatsUtility.GetAttributeAdjustmentFromRace(selectedObject.Race, this.DataSource));
                    }
                    else
                    {
                        // Despite its name, this variable collects the combined race and culture
                        // adjustment. Example: base 10, race +1 and culture +1 give a label of 12;
                        // with no culture set, the cultural bonus is skipped and the label shows
                        // 11.
                        int raceType = CharacterStatsUtility.GetAttributeAdjustmentFromRace(selectedObject.Race, this.DataSource);
                        if (!DataObject.IsNullOrEmpty(selectedObject.Culture))
                        {
                            raceType += selectedObject.Culture.GetAttributeBonus(this.DataSource);
                        }
                        // Base stats are indexed by the attribute's enum value.
                        this.m_Label.text = (selectedObject.BaseStats[(int) this.DataSource] + raceType).ToString();
                    }
                }
            }
        }
    }
}
