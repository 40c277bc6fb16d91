/*
 * Base for every character-creation widget. It finds its owning controller by walking up the
 * transform hierarchy and reads the character being edited from that controller. When there is no
 * owner it falls back to the creation manager's active character. On start it signals a change of
 * all values so each widget can refresh once, and the three signal methods are empty hooks for
 * subclasses.
 */
using System;
using UnityEngine;
using Game.GameData;
using Game;
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Class that manages the state of the character creation lab.
    /// Basically uses all the data gathered in the selection to and passes on up the information learned to the owning controller.
    /// </summary>
    [Game.Serialization.AutoSerialize(AutoBinSerializer.OptInMemberInclusion.Self)]
    public class UICharacterCreationElement : OnyxBehavior
    {
        UICharacterCreationController m_Owner;
        protected UICharacterCreationController Owner
        {
            get
            {
                if (!m_Owner)
                {
                    // Checks this transform and each ancestor that has a parent, stopping at the
                    // first controller found. The result is cached, but when none is found the
                    // walk repeats on every read.
                    for (Transform parent = transform; parent.parent != null; parent = parent.parent)
                    {
                        if (m_Owner = parent.GetComponent<UICharacterCreationController>())
                            break;
                    }
                }
                return m_Owner;
            }
        }

        protected CharacterCreationCharacter m_character
        {
            get 
            {
                if(Owner != null)
                {
                    return Owner.SelectedObject;
                }

                return UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter; 
            }
        }

        protected UICharacterCreationController.ControllerType m_characterCreationStage
        {
            get
            {
                return Owner.Type;
            }
        }


        protected override void OnyxStart()
        {
            base.OnyxStart();

            SignalValueChanged(CharacterCreationValueType.All);
        }

        public virtual void SignalValueChanged(CharacterCreationValueType type)
        {
        }

        public virtual void SignalCustomizationCategoryChanged(UICharacterCreationCustomizationCategory.CustomizationCategory category)
        {
        }

        public virtual void OnNextPressed()
        {
        }
    }
}
