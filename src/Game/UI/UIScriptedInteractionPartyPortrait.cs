/*
 * A portrait in the scripted-interaction party row, plus a panel showing the stats that matter for
 * the current response. The portrait holds one character and listens to a parent selector.
 * Clicking the frame writes that character into the parent selector, and the resulting
 * selection-change notification comes back through NotifySelectionChanged to Reload. Reload
 * redraws the border, the saturation, the enabled state, the status icon and the skills panel. The
 * skills panel reads IsAvailable from its parent portrait, so both must agree on availability
 * before either one displays anything.
 */
using Game;
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
    public class UIScriptedInteractionPartyPortrait : UIParentSelectorListener<CharacterStats>, ISelectAnObjectMutable<CharacterStats>, IMonoBehaviour
    {
        public UISprite Frame;
        public UITexture Portrait;
        public UICharacterAbilitySelector AbilitySelector;
        public UIScriptedInteractionInjuryPopulator InjuryPopulator;
        public UICharacterInteractionStatusIcon StatusIcon;
        public UITweener EmphasisTweener;
        public UIScriptedInteractionRelevantSkills SkillsPreview;

        /// <summary>
        /// The character this portrait stands for. It is not the parent selector's current choice;
        /// Reload compares the two to pick the border.
        /// </summary>
        private CharacterStats m_loadedCharacter;
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        /// <summary>
        /// Set by SetSelectionEnabled, and combined with IsAvailable in UpdateEnabledState to
        /// decide whether this component is enabled.
        /// </summary>
        private bool m_selectionEnabled;
        private UIImageButtonRevised m_frameButton;

        public CharacterStats SelectedObject
        {
            get { return m_loadedCharacter; }
            // Setting this fires OnSelectedObjectChanged but does not call Reload, so the visuals
            // change only on the next Reload.
            set
            {
                m_loadedCharacter = value;
                OnSelectedObjectChanged.Trigger();
            }
        }

        public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

        /// <summary>
        /// True only when the character has a PartyMember component, that member is allowed in the
        /// active interaction and passes any forced-selection rule, an ability is chosen if the
        /// interaction requires one, and the class fits if a class is required.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                var partyMember = SelectedObject.GetComponent<PartyMember>();
                if (partyMember == null) { return false; }

                // Selection disabled for this character
                if (!ScriptedInteraction.IsPartyMemberAvailable(ScriptedInteraction.ActiveInteraction, partyMember) ||
                    !UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.IsValidForcedSelection(partyMember))
                {
                    return false;
                }

                // Ability not selected
                if (UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.IsRequiringAbility()
                    && !AbilitySelector.ActiveChildren.Any())
                {
                    return false;
                }

                // Class not valid
                if (UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.IsRequiringClass()
                    && !UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.HasRequiringClass(SelectedObject))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The frame button is cached here because OnyxEnable and OnyxDisable use it. The click
        /// listener stays attached even while the component is disabled, which is why OnChildClick
        /// checks enabled.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_frameButton = Frame.GetComponent<UIImageButtonRevised>();

            UIEventListener.Get(Frame).onClick += OnChildClick;

            Reload();
        }

        /// <summary>
        /// Runs when UpdateEnabledState turns the component on: the frame becomes clickable and the
        /// emphasis tween loops back and forth.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            m_frameButton.SetEnabled(true);

            EmphasisTweener.style = UITweener.Style.PingPong;
            EmphasisTweener.Play();
        }

        /// <summary>
        /// Undoes OnyxEnable by hiding the ability selector, locking the frame and playing the
        /// emphasis tween once in reverse.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            HideAbilitySelector();
            m_frameButton.SetEnabled(false);

            EmphasisTweener.style = UITweener.Style.Once;
            EmphasisTweener.Play(false);
        }

        /// <summary>
        /// A disabled portrait ignores clicks. Otherwise it pushes its own character into the
        /// parent selector when that selector is mutable. The selector then notifies its listeners,
        /// this one included, and they reload.
        /// </summary>
        private void OnChildClick(GameObject go)
        {
            if (!this.enabled) { return; }

            var selection = ParentSelector as ISelectAnObjectMutable<CharacterStats>;
            if (selection != null)
            {
                selection.SelectedObject = SelectedObject;
            }
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            Reload();
        }

        /// <summary>
        /// FindParent runs first because every later step reads ParentSelector. The border uses the
        /// selected sprite only when this character is the parent's current choice.
        /// </summary>
        public void Reload()
        {
            FindParent();

            Frame.spriteName = (m_loadedCharacter == ParentSelector.SelectedObject ? "SI_Book_Portrait_Border_Selected" : "SI_Book_Portrait_Border");
            Frame.MakePixelPerfect();

            // Sets the material's _Saturation to 1 for an available character and to 0 otherwise.
            this.Portrait.material.SetFloat("_Saturation", (IsAvailable ? 1 : 0));

            // Must follow the saturation step so that both reflect the same IsAvailable value for
            // this reload.
            UpdateEnabledState();
            StatusIcon.Reload();

            SkillsPreview.Refresh();
        }

        public void ShowAbilitySelector()
        {
            AbilitySelector.gameObject.SetActive(true);
        }

        public void HideAbilitySelector()
        {
            AbilitySelector.gameObject.SetActive(false);
        }

        public void SetSelectionEnabled(bool state)
        {
            m_selectionEnabled = state;
            UpdateEnabledState();
        }

        /// <summary>
        /// Turning enabled on or off triggers OnyxEnable or OnyxDisable, which is how the frame
        /// button and the tween follow availability.
        /// </summary>
        private void UpdateEnabledState()
        {
            this.enabled = m_selectionEnabled && IsAvailable;
        }

        public void AddInjury(StatusEffectInstance instance)
        {
            InjuryPopulator.AddInjury(instance);
        }

        /// <summary>
        /// Toggles the injury list: a visible list is hidden, and a hidden one is shown.
        /// </summary>
        public void UpdateInjuryTween()
        {
            if (InjuryPopulator.IsVisible) { InjuryPopulator.Hide(); }
            else { InjuryPopulator.Show(); }
        }
    }

    [ClassTooltip("Shows the stats of the selected character that are relevant to the current response.")]
    public class UIScriptedInteractionRelevantSkills : UIParentSelectorListener<CharacterStats>
    {
        [SerializeField]
        private TMPro.TMP_Text m_skillsLabel;
        [SerializeField]
        private GameObject m_contentParent;

        private UIScriptedInteractionPartyPortrait m_parent;
        /// <summary>
        /// Holds a mix of boxed AttributeType values, AttributeGameData and SkillGameData. Refresh
        /// ignores entries of any other type.
        /// </summary>
        private HashSet<object> m_stats;

        protected override void OnyxAwake()
        {
            // Refresh reads m_parent.IsAvailable, so the portrait is looked up here, before any
            // refresh can run.
            m_parent = this.GetComponentInParent<UIScriptedInteractionPartyPortrait>();
            base.OnyxAwake();
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
            Refresh();
        }

        public void SetSkills(HashSet<object> stats)
        {
            m_stats = stats;
            Refresh();
        }

        /// <summary>
        /// The label is cleared when there are no stats, no selected character, the parent portrait
        /// is unavailable, or the display option is off. Otherwise each stat adds one line made of
        /// its tinted icon, a space and the character's computed value, with lines joined by
        /// newlines.
        /// </summary>
        public void Refresh()
        {
            if (m_stats == null || ParentSelector.SelectedObject == null || !m_parent.IsAvailable || !GameState.Option.DisplayInteractionQualifier)
            {
                m_skillsLabel.text = string.Empty;
            }
            else
            {
                var str = string.Empty;
                foreach (var stat in m_stats)
                {
                    // A boxed AttributeType unboxes through the nullable cast, and any other
                    // object gives null. That lets enum entries and data-object entries share one
                    // path.
                    var type = stat as AttributeType?;
                    AttributeGameData attribute;
                    if (type != null)
                    {
                        attribute = CustomGameDataLookup.GetAttributeGameDataObject(type.Value);
                    }
                    else
                    {
                        attribute = stat as AttributeGameData;
                    }
                    var skill = stat as SkillGameData;

                    // An entry that resolves to an attribute never reaches the skill branch, and
                    // an entry that is neither adds no line.
                    if (!DataObject.IsNullOrEmpty(attribute))
                    {
                        str = TextUtils.Join("\n", str, TextTagging.CreateTintedSpriteTag(attribute.GetSpriteIcon())
                            + " " + ParentSelector.SelectedObject.CalculateAttribute(attribute));
                    }
                    else if (!DataObject.IsNullOrEmpty(skill))
                    {
                        str = TextUtils.Join("\n", str, TextTagging.CreateTintedSpriteTag(skill.GetSpriteIcon())
                            + " " + ParentSelector.SelectedObject.CalculateSkill(skill));
                    }
                }

                m_skillsLabel.text = str;
            }

            // The whole panel hides whenever the label ends up empty, including when every stat
            // was skipped.
            m_contentParent.SetActive(!string.IsNullOrEmpty(m_skillsLabel.text));
        }
    }
}
