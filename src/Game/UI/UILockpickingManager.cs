/*
 * Shows a confirmation window before a lock is picked. OpenWindow fills the labels from the chosen
 * character and the lock, then shows the window and returns itself so the caller can subscribe to
 * OnComplete. Each of the three buttons hides the window and fires OnComplete with its result. The
 * button handlers are attached on awake and removed on destroy.
 */
using UnityEngine;
using Onyx;
using TMPro;
using Game;

namespace Game.UI
{
    public class UILockpickingManager : UISingletonHudWindow<UILockpickingManager>
    {
        public TextMeshPro LockDifficulty;
        public TextMeshPro PlayerLabel;
        public TextMeshPro PlayerMechanicsValue;
        public TextMeshPro PartyAssistValue;
        public TextMeshPro TotalValue;
        public TextMeshPro LockpickCost;
        public UIMultiSpriteImageButton YesButton;
        public UIMultiSpriteImageButton NoButton;
        public UIImageButtonRevised CloseButton;
        /// <summary>
        /// Skill values at or above the lock's difficulty use ValidColor, and lower values use
        /// InvalidColor.
        /// </summary>
        public Color ValidColor = Color.black;
        public Color InvalidColor = Color.red;

        /// <summary>
        /// Fired with Affirmative, Negative or Cancel, together with this window.
        /// </summary>
        readonly OnyxEvent<UIMessageBox.Result, UILockpickingManager> m_onComplete = new OnyxEvent<UIMessageBox.Result, UILockpickingManager>();
        public OnyxEvent<UIMessageBox.Result, UILockpickingManager> OnComplete
        { get { return m_onComplete; } }


        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            YesButton.onClick += HandleYesButtonClicked;
            NoButton.onClick += HandleNoButtonClicked;
            UIEventListener.Get(CloseButton).onClick += HandleCloseButtonClicked;
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            UIEventListener.Get(CloseButton).onClick -= HandleCloseButtonClicked;
            NoButton.onClick -= HandleNoButtonClicked;
            YesButton.onClick -= HandleYesButtonClicked;
        }

        /// <summary>
        /// Computes the character's own Mechanics skill, the party's assist value and the total
        /// skill with assists. Each label is filled only if it is assigned. The assist counts
        /// returned through the out parameters are not used here.
        /// </summary>
        private void PopulateLabels(CharacterStats characterStats, OCL lockedObject)
        {
            SpriteKey spriteTag = SkillManager.MechanicsSkill.GetSpriteIcon();

            string mechTag = TextTagging.CreateTintedSpriteTag(spriteTag.SpriteName);
            var playerMech = characterStats.CalculateSkill(SkillManager.MechanicsSkill);
            var assistingMech = 0;
            var weakestAssistMech = 0;
            var partyAssistMech = SkillManager.GetAssistValue(SkillManager.MechanicsSkill, characterStats, out assistingMech, out weakestAssistMech);
            var totalAssistedMech = characterStats.CalculateSkillWithAssists(SkillManager.MechanicsSkill);

            if (LockDifficulty)
            {
                LockDifficulty.text = Onyx.StringUtility.Format(GuiStringTable.GetText(3664), (IntUtils.ToStringObfuscate(lockedObject.LockDifficulty)));
            }

            if (PlayerLabel)
            {
                PlayerLabel.text = StringUtility.Format(GuiStringTable.GetText(3676), IDisplayNameUtilities.GetName(characterStats), GuiStringTable.GetText(SkillManager.MechanicsSkill.DisplayName));
            }

            if (PlayerMechanicsValue)
            {
                // Equal values count as meeting the difficulty, so skill 5 against difficulty 5
                // uses ValidColor.
                PlayerMechanicsValue.color = playerMech >= lockedObject.LockDifficulty ? ValidColor : InvalidColor;
                PlayerMechanicsValue.text = mechTag + " " + playerMech.ToStringLocal();
            }
                        
            if (PartyAssistValue)
            {
                PartyAssistValue.text = mechTag + " " + partyAssistMech.ToStringLocal();
            }

            if (TotalValue)
            {
                TotalValue.color = totalAssistedMech >= lockedObject.LockDifficulty ? ValidColor : InvalidColor;
                TotalValue.text = mechTag + " " + totalAssistedMech.ToStringLocal();
            }

            if (LockpickCost)
            {
                var lockpickData = lockedObject.LockPickItem.Data;
                if (Onyx.DataObject.IsNullOrEmpty(lockpickData))
                {
                    // When the lock names no pick item, the global lockpick item is used for the
                    // party count.
                    lockpickData = Game.GameData.GlobalReferencesGameData.Instance.LockpickReference;
                }
                // Shows the picks needed for the assisted total next to how many of that item the
                // party holds.
                LockpickCost.text = StringUtility.Format(GuiStringTable.GetText(3669)
                , lockedObject.RequiredLockpicks(totalAssistedMech).ToStringObfuscate()
                , SingletonBehavior<PartyManager>.Instance.GetPartyItemCount(lockpickData).ToStringObfuscate());
            }
        }

        public UILockpickingManager OpenWindow(CharacterStats user, OCL lockedObject)
        {
            if (user != null)
            {
                var memberTest = user.GetComponent<PartyMember>();
                if (memberTest != null && memberTest.IsSecondaryPartyMember())
                {
                    var summoner = SummonedCharacter.FindSummoner(memberTest.gameObject);
                    if (summoner != null)
                    {
                        memberTest = summoner.GetComponent<PartyMember>();
                    }
                    else
                    {
                        memberTest = GameState.PlayerCharacter.GetComponent<PartyMember>();
                    }

                    if (memberTest.GetComponent<CharacterStats>())
                    {
                        PopulateLabels(memberTest.GetComponent<CharacterStats>(), lockedObject);
                    }
                }
                else
                {
                    PopulateLabels(user, lockedObject);
                }
                ShowWindow();
            }
            return this;
        }

        void HandleCloseButtonClicked(GameObject go)
        {
            HideWindow(false);
            // Closing counts as Cancel, which is a separate result from the No button's Negative.
            OnComplete.Trigger(UIMessageBox.Result.Cancel, this);
        }

        void HandleNoButtonClicked(GameObject go)
        {
            HideWindow(false);
            OnComplete.Trigger(UIMessageBox.Result.Negative, this);
        }

        void HandleYesButtonClicked(GameObject go)
        {
            HideWindow(false);
            OnComplete.Trigger(UIMessageBox.Result.Affirmative, this);
        }
    }
}
