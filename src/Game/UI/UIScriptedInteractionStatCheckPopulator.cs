/*
 * Turns the grouped results of stat checks into one icon each, with a tooltip per icon. Each
 * InteractionStatCheck records who was checked, a target, an operator and a stat breakdown.
 * Success is derived live from the breakdown's minimum value. Subclasses add the kind of stat
 * checked, which supplies its name and icon. An InteractionStatCheckCollection groups checks that
 * are shown as one icon. It takes its name, icon and success state from its first check and lists
 * every member in its tooltip.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
    public class UIScriptedInteractionStatChecks : UIPopulator
    {
        /// <summary>
        /// Populate sizes the clone pool first. Each clone is then activated by index and filled
        /// from the collection at the same position, so icon order follows list order.
        /// </summary>
        public void Load(List<InteractionStatCheckCollection> statChecks)
        {
            Populate(statChecks.Count);

            for (int i = 0; i < statChecks.Count; i++)
            {
                GameObject go = ActivateClone(i);
                UIScriptedInteractionStatIcon widget = go.GetComponent<UIScriptedInteractionStatIcon>();
                widget.Set(statChecks[i]);
            }
        }
    }

    /// <summary>
    /// Colours an icon by its check outcome and shows the ability tooltip while hovered. OnTooltip
    /// reads the sprite and data stored by Set, so Set must run before any hover.
    /// </summary>
    [RequireComponent(typeof(UISprite))]
    public class UIScriptedInteractionStatIcon : MonoBehaviour
    {
        private UISprite m_sprite;
        private InteractionStatCheckCollection m_checkData;

        public void Set(InteractionStatCheckCollection checks)
        {
            m_checkData = checks;
            // The sprite is fetched on the first Set and reused on later calls.
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            InGameHUD.SetWidgetIcon(null, m_sprite, checks);
            // A passed check is drawn in black, and a failed one in the global failed-check
            // colour.
            m_sprite.color = checks.IsSuccess ? Color.black : UIGlobalColor.Instance.FailedCheck;
        }

        private void OnTooltip(bool over)
        {
            if (over)
            {
                UIAbilityTooltip.GlobalShow(m_sprite, m_checkData);
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }
    }

    /// <summary>
    /// The constructor always adds one check, so index 0 exists for the members that read the
    /// group's name, icon and success state.
    /// </summary>
    public class InteractionStatCheckCollection : IAbilityTooltipContent
    {
        public List<InteractionStatCheck> StatChecks = new List<InteractionStatCheck>();
        public InteractionStatCheckCollection(InteractionStatCheck check)
        {
            StatChecks.Add(check);
        }

        public string GetName(Gender gender)
        {
            return StatChecks[0].GetName(gender);
        }
        public SpriteKey GetSpriteIcon()
        {
            return StatChecks[0].GetSpriteIcon();
        }
        /// <summary>
        /// Only the first check is read. Grouping through CollapsesWith only joins checks with the
        /// same success state, so all members agree.
        /// </summary>
        public bool IsSuccess
        {
            get { return StatChecks[0].IsSuccess; }
        }
        /// <summary>
        /// Each member's tooltip goes on its own line, in the order the checks were grouped.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < StatChecks.Count; i++)
            {
                builder.AppendLine(StatChecks[i].GetTooltipContent(owner, advancedMode));
            }
            return builder.ToString();
        }
    }

    public abstract class InteractionStatCheck : IAbilityTooltipContent
    {
        public IDisplayName Checker;
        public int Target;
        public StatBreakdown Breakdown;
        public Operator Operator;

        /// <summary>
        /// The breakdown's minimum value is truncated to int before comparing. For example, 4.7
        /// against a target of 5 with GreaterThanOrEqualTo compares 4 with 5 and fails.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return Conditionals.CompareInt((int)Breakdown.CalculateMinValue(), Target, Operator);
            }
        }
        /// <summary>
        /// Builds the tooltip as a Success or Failure heading, the required value, and the actual
        /// total with its source. The total has no decimals. A bracketed bonus breakdown is added
        /// only when there are additive or multiplicative bonuses and the breakdown string is not
        /// empty.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            string check;
            if (IsSuccess)
            {
                check = GuiStringTable.GetText(2553);  // Success
            }
            else
            {
                check = GuiStringTable.GetText(2554);  // Failure
            }
            string total = FloatUtils.ToStringLocal(Breakdown.CalculateMinValue(), "#0");
            if ((Breakdown.AdditiveBonuses.Count > 0 || Breakdown.MultiplicativeBonuses.Count > 0))
            {
                var breakdown = Breakdown.GetString(GuiStringTable.Comma(), false);
                if (!string.IsNullOrEmpty(breakdown))
                {
                    total = total + GuiStringTable.Format(1731, breakdown);  // " (%s)"
                }
            }
            var gender = CharacterStatsUtility.GetGender(owner);
            return check + ": "
                + GuiStringTable.Format(1605,  // "%s\n%s"
                GuiStringTable.Format(2555,  // "Character needed to have %s %2d or higher."
                    GetName(gender),
                    IntUtils.ToStringObfuscate(Target)),
                    GuiStringTable.Format(2556,  // "Character had %s %s (from %s)."
                    GetName(gender),
                    total,
                    Checker == null ? "NULL" : Checker.GetName()));
        }
        /// <summary>
        /// Checks are grouped into one icon when the target, operator and outcome match. The
        /// checker and the stat type are ignored, so two different skills that both passed at 3 or
        /// higher share an icon.
        /// </summary>
        public bool CollapsesWith(InteractionStatCheck other)
        {
            return other.Target == Target && other.Operator == Operator && other.IsSuccess == IsSuccess;
        }
        /// <summary>
        /// Equal means the same checker, target and operator. Subclasses also require the same
        /// concrete type and stat, and UIScriptedInteractionSuccessNotification.Show uses this
        /// equality to drop duplicates.
        /// </summary>
        public override bool Equals(object obj)
        {
            var check = obj as InteractionStatCheck;
            if(check != null)
            {
                return check.Checker == Checker &&
                    check.Target == Target &&
                    check.Operator == Operator;
            }
            return false;
        }
        /// <summary>
        /// Combines exactly the fields Equals compares, so equal checks always hash alike.
        /// Subclasses add 123 times their own stat field.
        /// </summary>
        public override int GetHashCode()
        {
            return Target.GetHashCode() + (Checker == null ? 0 : Checker.GetHashCode() * 11) + Operator.GetHashCode() * 23;
        }

        public abstract string GetName(Gender gender);

        public abstract SpriteKey GetSpriteIcon();

    }
    public class InteractionShipAttributeCheck : InteractionStatCheck
    {
        public ShipAttributeType Attribute;
        public override string GetName(Gender gender)
        {
            return CustomGameDataLookup.GetShipAttributeGameDataObject(Attribute)
                .GetDisplayName(gender);
        }
        public override SpriteKey GetSpriteIcon()
        {
            return CustomGameDataLookup.GetShipAttributeGameDataObject(Attribute)
                .GetSpriteIcon();
        }
        public override bool Equals(object obj)
        {
            var check = obj as InteractionShipAttributeCheck;
            if (check != null)
            {
                return check.Attribute == Attribute && base.Equals(obj);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode() + 123 * Attribute.GetHashCode();
        }
    }
    public class InteractionShipCrewRanksCheck : InteractionStatCheck
    {
        public ShipCrewJobType JobType;
        public override string GetName(Gender gender)
        {
            return CustomGameDataLookup.GetShipCrewJobDataObject(JobType)
                .GetName(gender);
        }
        public override SpriteKey GetSpriteIcon()
        {
            return CustomGameDataLookup.GetShipCrewJobDataObject(JobType)
                .GetSpriteIcon();
        }
        public override bool Equals(object obj)
        {
            var check = obj as InteractionShipCrewRanksCheck;
            if (check != null)
            {
                return check.JobType == JobType && base.Equals(obj);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode() + 123 * JobType.GetHashCode();
        }
    }
    public class InteractionAttributeCheck : InteractionStatCheck
    {
        public AttributeType Attribute;
        public override string GetName(Gender gender)
        {
            return CustomGameDataLookup.GetAttributeGameDataObject(Attribute)
                .GetDisplayName(gender);
        }
        public override SpriteKey GetSpriteIcon()
        {
            return CustomGameDataLookup.GetAttributeGameDataObject(Attribute)
                .GetSpriteIcon();
        }
        public override bool Equals(object obj)
        {
            var check = obj as InteractionAttributeCheck;
            if (check != null)
            {
                return check.Attribute == Attribute && base.Equals(obj);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode() + 123 * Attribute.GetHashCode();
        }
    }
    public class InteractionSkillCheck : InteractionStatCheck
    {
        public SkillGameData Skill;
        public override string GetName(Gender gender)
        {
            return Skill.GetDisplayName(gender);
        }
        public override SpriteKey GetSpriteIcon()
        {
            return Skill.GetSpriteIcon();
        }
        public override bool Equals(object obj)
        {
            var check = obj as InteractionSkillCheck;
            if (check != null)
            {
                return check.Skill == Skill && base.Equals(obj);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode() + 123 * Skill.GetHashCode();
        }
    }
}
