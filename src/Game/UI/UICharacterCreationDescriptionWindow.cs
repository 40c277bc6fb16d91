/*
 * Fills the side panel that describes whatever is inspected during character creation. Set takes
 * an inspectable item and decides what appears in each part: a colour-stripped stat block, a
 * skill-assist breakdown for skills, a button that opens the ability tree preview for classes and
 * subclasses, and a long description with its divider. Subraces also get a description and an
 * effects block. SetDefaultString shows plain text only, and Clear hides every part. The last item
 * passed to Set is kept so the button handler knows which preview to open, and every unassigned
 * part is skipped.
 */
using UnityEngine;
using Game.GameData;
using Onyx;
using TMPro;

namespace Game.UI
{
    [AddComponentMenu("Scripts/Game/UI/CharacterCreation/UICharacterCreationDescriptionWindow")]
    public class UICharacterCreationDescriptionWindow : OnyxBehavior
    {
        [SerializeField] private UISkillAssistContent m_skillAssistContent;
        [SerializeField] private TextMeshPro m_summaryLabel;
        [SerializeField] private BoxCollider m_summaryCollider;
        [SerializeField] private TextMeshPro m_bulletsLabel;
        [SerializeField] private BoxCollider m_bulletsCollider;
        [SerializeField] private UIMultiSpriteImageButton m_button1;
        [SerializeField] private GameObject m_longDescDivider;
        [SerializeField] private UICapitularLabel m_longDescLabel;
        [SerializeField] private TextMeshPro m_bonusDescLabel;

        /// <summary>
        /// Last item passed to Set, or null after SetDefaultString; the button handler reads it.
        /// </summary>
        private IInspectable m_content;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // Subscribed on awake; the handler acts only while the stored item is a class or
            // subclass.
            m_button1.onClick += OnButton1Click;
        }

        public void SetDefaultString(string text)
        {
            // Dropping the stored item makes a later button press do nothing until Set is called
            // again.
            m_content = null;

            if (m_skillAssistContent)
                m_skillAssistContent.gameObject.SetActive(false);
            if (m_summaryLabel)
                m_summaryLabel.gameObject.SetActive(false);
            if (m_summaryCollider)
                m_summaryCollider.gameObject.SetActive(false);
            if (m_bulletsLabel)
                m_bulletsLabel.gameObject.SetActive(false);
            if (m_bulletsCollider)
                m_bulletsCollider.gameObject.SetActive(false);
            if (m_button1)
                m_button1.gameObject.SetActive(false);
            if (m_longDescDivider)
                m_longDescDivider.gameObject.SetActive(false);
            if (m_longDescLabel)
            {
                m_longDescLabel.text = text;
                // Empty or null text hides the label, which leaves the panel blank.
                m_longDescLabel.gameObject.SetActive(!string.IsNullOrEmpty(m_longDescLabel.text));              
            }
            if (m_bonusDescLabel)
                m_bonusDescLabel.gameObject.SetActive(false);
        }

        public void Set(IInspectable content)
        {
            m_content = content;
            // Null content is stored as well, then every part is hidden.
            if (content == null)
            {
                Clear();
                return;
            }
            
            if (m_summaryLabel)
                m_summaryLabel.gameObject.SetActive(false);
            if (m_summaryCollider)
                m_summaryCollider.gameObject.SetActive(false);

            // Starts true so the bullets collider is hidden when no bullets label is assigned.
            bool skipBullets = true;
            if (m_bulletsLabel)
            {
                // Classes use their skill stat block, which also needs to know whether the active
                // character is multiclass. Every other item uses its plain stat block for the
                // target character. Colour symbols are stripped and the text is trimmed, so a
                // block of only whitespace counts as empty.
                if (content is CharacterClassGameData)
                {
                    m_bulletsLabel.text = NGUITools.StripColorSymbols((content as CharacterClassGameData).
                        GetSkillStatBlock(UISingletonHudWindow<UICharacterCreationManager>.Instance.TargetCharacter, UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.IsMulticlassCharacter).Trim());
                }
                else
                {
                    m_bulletsLabel.text = NGUITools.StripColorSymbols(content.GetStatBlock(UISingletonHudWindow<UICharacterCreationManager>.Instance.TargetCharacter).Trim());
                }

                skipBullets = string.IsNullOrEmpty(m_bulletsLabel.text);
                m_bulletsLabel.gameObject.SetActive(!skipBullets);
            }
            if (m_bulletsCollider)
                m_bulletsCollider.gameObject.SetActive(!skipBullets);

            if (content is SkillGameData)
            {
                SetSkillAssistContent((SkillGameData)content);
            }
            else if (m_skillAssistContent)
            {
                m_skillAssistContent.gameObject.SetActive(false);
            }

            if (m_button1)
            {
                if (content is CharacterClassGameData || content is CharacterSubClassGameData)
                {
                    m_button1.gameObject.SetActive(true);
                    // The button caption comes from the Gui string table in its neuter gender
                    // form.
                    ResourceManager.GetOrAddComponent<DatabaseStringLabel>(m_button1.TextLabel.gameObject).SetString(StringTableType.Gui, 2912, Gender.Neuter);
                }
                else
                {
                    m_button1.gameObject.SetActive(false);
                }
            }

            if (m_longDescLabel)
            {
                UIGlossaryEnabledLabel label = m_longDescLabel.TextLabel.GetComponent<UIGlossaryEnabledLabel>();
                if (label != null)
                {
                    // The content's own glossary entry becomes the term the label ignores. Items
                    // without one clear it, so an earlier item's term does not linger.
                    IHasGlossaryEntry hasGlossaryEntry = content as IHasGlossaryEntry;

                    if (hasGlossaryEntry != null)
                        label.IgnoreTerm.Assign(hasGlossaryEntry.GetGlossaryEntry());
                    else
                        label.IgnoreTerm.Clear();
                }


                // Set Long Description
                m_longDescLabel.text = IInspectableUtility.GetFlavorTextObfuscated(content);
                m_longDescLabel.gameObject.SetActive(!string.IsNullOrEmpty(m_longDescLabel.text));
            }

            if (m_longDescDivider)
            {
                // Subclasses never get the divider; otherwise it follows whether the long
                // description has text.
                if (content is CharacterSubClassGameData)
                    m_longDescDivider.gameObject.SetActive(false);
                else
                    m_longDescDivider.gameObject.SetActive(!string.IsNullOrEmpty(m_longDescLabel.text));
            }


            if (m_bonusDescLabel)
            {
                m_bonusDescLabel.gameObject.SetActive(false);
            }

            // Subraces replace the long description with their own description text, but its
            // visibility stays as it was set from the flavor text above. The effects text is
            // prefixed with a newline, so the bonus label is shown whenever this branch runs.
            if (m_longDescLabel && m_bulletsLabel && m_bonusDescLabel && content is SubraceGameData)
            {
                m_longDescLabel.text = ((SubraceGameData)content).GetDescriptionText();
                m_bonusDescLabel.text = '\n' + ((SubraceGameData)content).GetSubraceEffects();
                m_bonusDescLabel.gameObject.SetActive(!string.IsNullOrEmpty(m_bonusDescLabel.text));
            }
        }

        void OnButton1Click(GameObject sender)
        {
            // Only classes and subclasses offer the preview. The selected character's primary and
            // secondary classes are looked up. On the second base-class or second subclass stage
            // the secondary class is previewed, otherwise the primary, always with the Close
            // button layout.
            if (m_content is CharacterClassGameData || m_content is CharacterSubClassGameData)
            {
                CharacterClassGameData class1;
                CharacterClassGameData class2;

                IHasCharacterClassesUtility.GetPrimarySecondaryClasses(UISingletonHudWindow<UICharacterCreationManager>.Instance.SelectedObject, out class1, out class2);

                UICharacterCreationController.ControllerType type = UISingletonHudWindow<UICharacterCreationManager>.Instance.GetCurrentControllerType();
                if (type == UICharacterCreationController.ControllerType.Cre_BaseClass2 ||
                    type == UICharacterCreationController.ControllerType.Cre_SubClass2)
                    UISingletonHudWindow<UIAbilitySelectionManager>.Instance.ShowPreviewAbilityTreeWindow(UISingletonHudWindow<UICharacterCreationManager>.Instance.SelectedObject, UIAbilitySelectionManager.ButtonLayout.Close, class2);
                else
                    UISingletonHudWindow<UIAbilitySelectionManager>.Instance.ShowPreviewAbilityTreeWindow(UISingletonHudWindow<UICharacterCreationManager>.Instance.SelectedObject, UIAbilitySelectionManager.ButtonLayout.Close, class1);
            }
        }

        /// <summary>
        /// Hides every part but leaves the stored item untouched.
        /// </summary>
        public void Clear()
        {
            if (m_skillAssistContent)
                m_skillAssistContent.gameObject.SetActive(false);
            if (m_summaryLabel)
                m_summaryLabel.gameObject.SetActive(false);
            if (m_summaryCollider)
                m_summaryCollider.gameObject.SetActive(false);
            if (m_bulletsLabel)
                m_bulletsLabel.gameObject.SetActive(false);
            if (m_bulletsCollider)
                m_bulletsCollider.gameObject.SetActive(false);
            if (m_button1)
                m_button1.gameObject.SetActive(false);
            if (m_longDescDivider)
                m_longDescDivider.gameObject.SetActive(false);
            if (m_longDescLabel)
                m_longDescLabel.gameObject.SetActive(false);
            if (m_bonusDescLabel)
                m_bonusDescLabel.gameObject.SetActive(false);
        }

        void SetSkillAssistContent(SkillGameData skillData)
        {
            if (m_skillAssistContent)
            {
                // Index 1 when the skill is already the selected character's active or passive
                // choice, otherwise 0. The index is passed both to the stat calculation and to the
                // display.
                int selectionIndex = (UISingletonHudWindow<UICharacterCreationManager>.Instance.SelectedObject.ActiveSkillSelection.Equals(skillData) || UISingletonHudWindow<UICharacterCreationManager>.Instance.SelectedObject.PassiveSkillSelection.Equals(skillData)) ? 1 : 0;

                // The target character's stats fill the breakdown when that component exists;
                // without it the panel shows the breakdown as constructed.
                AssistBreakdown breakdown = new AssistBreakdown(UISingletonHudWindow<UICharacterCreationManager>.Instance.TargetCharacter, skillData);
                CharacterStats stats = UISingletonHudWindow<UICharacterCreationManager>.Instance.TargetCharacter.GetComponent<CharacterStats>();

                if (stats)
                    stats.CalculateSkillWithAssists(skillData, selectionIndex, breakdown);
                m_skillAssistContent.gameObject.SetActive(true);
                m_skillAssistContent.Set(breakdown, Color.black, selectionIndex);
            }
        }
    }
}
