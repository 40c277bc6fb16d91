/*
 * Wraps an unlockable ability for tooltips and inspection in the character-creation ability tree.
 * Name, icon and main tooltip text come from the ability's tooltip object, while the other members
 * pass straight to the ability. GetTooltipContent adds one status note in priority order: already
 * known, from grimoire, already upgraded, blocked by a mutually exclusive sibling, or failed
 * prerequisite conditions. It then adds the action type and the ability's own text. Upgraded and
 * FromGrimoire are public flags that the constructor leaves false.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Game.GameData;
using OEIFormats.FlowCharts;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilityTooltip : IAbilityTooltipContent, IInspectable, IDisplayName, IIcon
	{
		private UnlockableAbility m_ability;
		/// <summary>
		/// Stats and character may each be null; AlreadyHasAbility uses stats whenever they are
		/// present.
		/// </summary>
		private CharacterStats m_stats;
		private CharacterCreationCharacter m_character;
		private UICharacterCreationAbilityTreeNode m_node;

		public bool Upgraded = false;
		public bool FromGrimoire = false;

		public UICharacterCreationAbilityTooltip(UnlockableAbility ability, UICharacterCreationAbilityTreeNode node, CharacterStats stats = null, CharacterCreationCharacter character = null)
		{
			m_ability = ability;
			m_stats = stats;
			m_character = character;
			m_node = node;

			Upgraded = false;
			FromGrimoire = false;
		}

		public string GetName(Gender gender)
		{
			IAbilityTooltipContent tooltipObject = m_ability.GetTooltipObject();
			if (tooltipObject != null)
			{
				return tooltipObject.GetName(gender);
			}

			// Returns null when the ability has no tooltip object, and GetTooltipContent does the
			// same.
			return null;
		}

		public SpriteKey GetSpriteIcon()
		{
			IAbilityTooltipContent tooltipObject = m_ability.GetTooltipObject();
			if (tooltipObject != null)
			{
				return tooltipObject.GetSpriteIcon();
			}

			return SpriteKey.Empty;
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			IAbilityTooltipContent tooltipObject = m_ability.GetTooltipObject();
			if (tooltipObject != null)
			{
				StringBuilder content = new StringBuilder();
				// Only the first applicable note is added; for example, a known ability that also
				// fails prerequisites shows just the already-have line.
				if (AlreadyHasAbility())
				{
					content.AppendLine(GuiStringTable.AlreadyHaveAbility());
					content.AppendLine();
				}
				else if (FromGrimoire)
				{
					content.AppendLine(GuiStringTable.GrimoireAbility());
					content.AppendLine();
				}
				else if (Upgraded)
				{
					content.AppendLine(GuiStringTable.AlreadyUpgradedAbility());
					content.AppendLine();
				}
				else if (!PassesMutualExclusive())
				{
					content.AppendLine(GuiStringTable.MutuallyExclusiveAbility());
					content.AppendLine();
				}
				else if (!PassesPrerequisiteConditionals())
				{
					// Failed conditions are added as their own lines with no extra blank line,
					// unlike the single notes above.
					string conditionals = this.GetPrerequisiteConditionalString();
					if (!string.IsNullOrEmpty(conditionals))
					{
						content.Append(conditionals);
					}
				}

				GenericAbilityGameData genericAbility = m_ability.AddAbility as GenericAbilityGameData;
				if (genericAbility != null)
				{
					// The action type is added only for GenericAbilityGameData unlocks, between
					// the status note and the ability's text.
					AttackBaseGameData.AddActionTypeString(content, genericAbility.GetActionType(owner), StatBlockUtils.StringKeyColors.Default);
				}
				
				content.Append(tooltipObject.GetTooltipContent(owner, advancedMode));
				// Trim strips surrounding whitespace, including the blank line after a note when
				// nothing follows it.
				return content.ToString().Trim();
			}

			return null;
		}

		private string GetCostString()
		{
			GenericAbilityGameData genericAbility = m_ability.AddAbility as GenericAbilityGameData;
			// Returns an empty string unless the unlock is a non-empty generic ability.
			if (!DataObject.IsNullOrEmpty(genericAbility))
			{
				return genericAbility.GetCostString(null, null);
			}
			return string.Empty;
		}

		private bool AlreadyHasAbility()
		{
			if ( m_stats != null)
			{
				return BaseProgressionTableGameData.CharacterHasAbility(m_ability.AddAbility, m_stats);
			}

			// Without stats this checks the creation character's known unlockables, and with
			// neither stats nor character it reports false.
			return (m_character != null) && m_character.CoreData.KnownUnlockables.Contains(m_ability.AddAbility);
		}

		private bool PassesPrerequisiteConditionals()
		{
			// Reads the failure flags from the ability-selection HUD singleton and tests only the
			// Conditionals bit.
			return (UISingletonHudWindow<UIAbilitySelectionManager>.Instance.GetAbilityRequirementsFailed(m_ability) & UnlockableAbility.RequirementsFailed.Conditionals) == 0;
		}

		private string GetPrerequisiteConditionalString()
		{
			if (!PassesPrerequisiteConditionals())
			{
				return this.GetPrerequisiteConditionalsFromExpressions(m_ability.Prerequisites.Conditional.Components);
			}
			return string.Empty;
		}

		/// <summary>
		/// Evaluates each component against the creation character and describes only the ones that
		/// fail. Nested ConditionalExpression groups recurse, and each group's text is added as one
		/// more line.
		/// </summary>
		private string GetPrerequisiteConditionalsFromExpressions(List<ExpressionComponent> expressions)
		{
			List<ExpressionComponent> failedComponents = new List<ExpressionComponent>();
			foreach (ExpressionComponent expr in expressions)
			{
				if (!ScriptManager.EvaluateExpressionComponentForProgressionTable(expr, m_character.CoreData))
				{
					failedComponents.Add(expr);
				}
			}

			if (failedComponents.Count <= 0)
			{
				return string.Empty;
			}
			StringBuilder builder = new StringBuilder();
			foreach (ExpressionComponent component in failedComponents)
			{
				// Only three script calls are described, matched by their full signature; other
				// failed calls add nothing.
				if (component is ConditionalCall)
				{
					ScriptCallData scriptCall = (component as ConditionalCall).Data;
					// The first parameter is parsed as a Guid to look up the referenced subclass,
					// and Not turns a requirement into an exclusion message.
					if (scriptCall.FullName.Equals("Boolean ProgressionTableIsSubclass(Guid)"))
					{
						CharacterSubClassGameData subclass = ResourceManager.GetGameDataObject(new System.Guid(scriptCall.Parameters[0])) as CharacterSubClassGameData;
						if ((component as ConditionalCall).Not)
						{
							builder.AppendLine(GuiStringTable.InvalidSubclass(subclass.GetName()));
						}
						else
						{
							builder.AppendLine(GuiStringTable.RequiresSubclass(subclass.GetName()));
						}
					}
					else if (scriptCall.FullName.Equals("Boolean ProgressionTableHasAbility(Guid)"))
					{
						GenericAbilityGameData ability = ResourceManager.GetGameDataObject(new System.Guid(scriptCall.Parameters[0])) as GenericAbilityGameData;
						if ((component as ConditionalCall).Not)
						{
							builder.AppendLine(GuiStringTable.MutuallyExclusiveWithAbiilty(ability.GetDisplayName()));
						}
						else
						{
							builder.AppendLine(GuiStringTable.RequiresAbility(ability.GetDisplayName()));
						}
					}
					else if (scriptCall.FullName.Equals("Boolean LevelUPIsAbilitySelected(Guid)"))
					{
						// This call is described as mutually exclusive whether or not it is
						// negated.
						GenericAbilityGameData ability = ResourceManager.GetGameDataObject(new System.Guid(scriptCall.Parameters[0])) as GenericAbilityGameData;
						builder.AppendLine(GuiStringTable.MutuallyExclusiveWithAbiilty(ability.GetDisplayName()));
					}
				}
				else if (component is ConditionalExpression)
				{
					string componentString = GetPrerequisiteConditionalsFromExpressions((component as ConditionalExpression).Components);
					if (!string.IsNullOrEmpty(componentString))
					{
						builder.AppendLine(componentString);
					}
				}
			}

			return builder.ToString();
		}

		private bool PassesMutualExclusive()
		{
			// Only mutually exclusive upgrades consult the tree node; every other ability passes.
			if (m_ability.Prerequisites.IsMutuallyExclusiveUpgrade)
			{
				// MY upgrade abilities can only be selected if no other sibling nodes are selected. This can result in the player
				//  selecting their initial selection and then seeing the other sibling node appearing selected, though they are not.
				if (!m_node.CheckSiblingSelection())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The remaining members pass straight through to the wrapped ability.
		/// </summary>
		public string GetStatBlock(GameObject owner)
		{
			return m_ability.GetStatBlock(owner);
		}

		public string GetTypeBlock()
		{
			return m_ability.GetTypeBlock();
		}

		public string GetFlavorText()
		{
			return m_ability.GetFlavorText();
		}

		public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
		{
			return m_ability.GetStatBlockEffects(stringEffects, owner);
		}

		public InspectWindowType GetInspectWindowType()
		{
			return m_ability.GetInspectWindowType();
		}
	}
}
