/*
 * Shows one leader resource icon on the ability bar: a class pool, an accrued class resource,
 * spell casts left at a spell level, or a plain sprite with a tooltip. Set chooses the mode, the
 * sprites, the label colour and which of two tooltip triggers is enabled. It then resets the
 * cached quantity so the label is redrawn. Each update and selection change recomputes the number
 * from the selected character's stats, or its summoner's when one exists. The label is rewritten
 * only when that number differs from the cached one.
 */
using Game.GameData;
using Onyx;
using System;
using System.Diagnostics.CodeAnalysis;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIAbilityBarLeaderIcon : UIParentSelectorListener<CharacterStats>
	{
		public UISprite Background;
		public UISprite BackgroundGlow;
		public TextMeshPro Label;
		private UIActionBarTooltipTrigger m_textTooltipTrigger;
		private UITooltipContentTrigger m_abilityTooltipTrigger;
		public CharacterClassGameData CharacterClass;
		/// <summary>
		/// Starts at -1, so any non-negative quantity differs from it and is written on the first
		/// refresh.
		/// </summary>
		private OnyxInt m_lastQuantity = (OnyxInt)(-1);

		[Tooltip("If set, uses the class's accrued resource instead of the class pool.")]
		public UIAbilityBarLeaderIcon.Mode ResourceMode;
		public int SpellLevel;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			this.m_textTooltipTrigger = this.Background.GetComponent<UIActionBarTooltipTrigger>();
			// The content trigger is added if missing, but the text trigger is only looked up, so
			// both Set overloads rely on the background already carrying one.
			this.m_abilityTooltipTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(this.Background.gameObject);
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			this.UpdateQuantityLabel();
		}

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);
			this.UpdateQuantityLabel();
		}

		public void Set(string sprite, string tooltip)
		{
			// Mode None makes UpdateQuantityLabel return early when a selection exists, so the
			// cleared label stays empty.
			this.ResourceMode = UIAbilityBarLeaderIcon.Mode.None;
			this.Background.spriteName = sprite;
			this.BackgroundGlow.spriteName = string.Empty;
			this.Label.text = string.Empty;
			this.m_textTooltipTrigger.SetText(tooltip);
		}

		public void Set(CharacterClassGameData characterClass, int spellLevel, UIAbilityBarLeaderIcon.Mode mode)
		{
			this.SpellLevel = spellLevel;
			this.ResourceMode = mode;
			this.CharacterClass = characterClass;
			string spriteName = string.Empty;
			if (this.ResourceMode == UIAbilityBarLeaderIcon.Mode.Accrued)
			{
				SpriteKey accruedResourceIcon = characterClass.GetAccruedResourceIcon();
				spriteName = accruedResourceIcon.SpriteName;
				// The glow sprite name is built from the class's DebugName with a "Resource"
				// suffix in accrued mode; a class named X gives "leaderTint_XResource" here and
				// "leaderTint_X" otherwise.
				this.BackgroundGlow.spriteName = "leaderTint_" + characterClass.DebugName + "Resource";
			}
			else
			{
				spriteName = characterClass.GetPowerPoolIcon().SpriteName;
				this.BackgroundGlow.spriteName = "leaderTint_" + characterClass.DebugName;
			}
			this.Background.spriteName = spriteName;
			switch (mode)
			{
				case UIAbilityBarLeaderIcon.Mode.Accrued:
					this.m_abilityTooltipTrigger.enabled = false;
					this.m_textTooltipTrigger.enabled = true;
					this.m_textTooltipTrigger.SetText(characterClass.CharacterClassComponent.AccruedResourceNameStringTable, characterClass.AccruedResourceName);
					this.Label.color = ColorUtilities.Color(characterClass.LightColor);
					break;
				case UIAbilityBarLeaderIcon.Mode.ClassPool:
					this.m_abilityTooltipTrigger.enabled = true;
					this.m_textTooltipTrigger.enabled = false;
					this.m_abilityTooltipTrigger.SetTooltipContent(new ClassPool(characterClass, ParentSelector.SelectedObject));
					this.Label.color = ColorUtilities.Color(characterClass.LightColor);
					break;
				case UIAbilityBarLeaderIcon.Mode.Spellcasts:
					this.m_abilityTooltipTrigger.enabled = true;
					this.m_textTooltipTrigger.enabled = false;
					this.m_abilityTooltipTrigger.SetTooltipContent(new SpellcastsTooltip(characterClass, this.ParentSelector.SelectedObject, spellLevel));
					this.Label.color = ColorUtilities.Color(characterClass.LightColor);
					break;
				default:
					this.m_abilityTooltipTrigger.enabled = false;
					this.m_textTooltipTrigger.enabled = false;
					this.Label.color = Color.white;
					break;
			}
			// Resetting the cache forces a rewrite even if the new quantity equals the old one,
			// since the mode or class may have changed what the number means.
			this.m_lastQuantity = (OnyxInt)(-1);
			this.UpdateQuantityLabel();
		}

		private void UpdateQuantityLabel()
		{
			OnyxInt onyxInt;
			if (this.ParentSelector.SelectedObject == null)
			{
				// With no selection this branch sets zero before the mode is checked, so even mode
				// None labels show 0 unless zero is already cached.
				onyxInt = (OnyxInt)0;
			}
			else
			{
				CharacterStats characterStats = this.ParentSelector.SelectedObject;
				GameObject summoner = SummonedCharacter.FindSummoner(this.ParentSelector.SelectedObject.gameObject);
				// A summoned character shows its summoner's resources rather than its own.
				if (summoner != null)
					characterStats = ComponentUtils.GetComponent<CharacterStats>(summoner);
				switch (this.ResourceMode)
				{
					case UIAbilityBarLeaderIcon.Mode.None:
						// Returns before the cache check, leaving the label as the
						// sprite-and-tooltip Set left it.
						return;
					case UIAbilityBarLeaderIcon.Mode.Accrued:
						onyxInt = characterStats.GetAccruedResource(this.CharacterClass);
						break;
					case UIAbilityBarLeaderIcon.Mode.ClassPool:
						onyxInt = characterStats.GetClassPowerPoolPointsAvailable(this.CharacterClass);
						break;
					case UIAbilityBarLeaderIcon.Mode.Spellcasts:
						onyxInt = characterStats.GetSpellCastsRemaining(this.CharacterClass, this.SpellLevel);
						break;
					default:
						throw new NotImplementedException();
				}
			}
			if (m_lastQuantity != onyxInt)
			{
				// Spell casts are formatted by the TextUtils quantity helper; other modes print
				// the number through OnyxInt's own string method.
				if (this.ResourceMode == UIAbilityBarLeaderIcon.Mode.Spellcasts)
					this.Label.text = TextUtils.GetQuantityStringObfuscate(onyxInt);
				else
					this.Label.text = onyxInt.ToStringObfuscate();
				this.m_lastQuantity = onyxInt;
			}
		}

		public enum Mode
		{
			None,
			ClassPool,
			Accrued,
			Spellcasts,
		}
	}
}
