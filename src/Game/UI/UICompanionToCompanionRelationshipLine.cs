/*
 * Colours a line sprite and picks its thickness from how a target companion relates to a source
 * companion. The target comes from the nearest CharacterStats selector, which FindParent
 * subscribes during awake. The source is read on every reload from the selected object of the
 * closest relationship meter, starting at the parent transform. The line is recomputed on enable,
 * when the target selector changes and when this listener's own selection changes.
 */
using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	public class UICompanionToCompanionRelationshipLine : UIParentSelectorListener<CharacterStats>
	{
		[SerializeField] 
		private string m_thickLineSprite = string.Empty;
		[SerializeField] 
		private string m_thinLineSprite = string.Empty;

		private UISprite m_sprite;
		
		protected ISelectAnObject<CharacterStats> m_targetStatsSelector;
		private CompanionGameData m_selectedSourceCharacter;
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_sprite = GetComponent<UISprite>();
			FindParent();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			ReloadRelationship();
		}

		private void ReloadRelationship()
		{
			GrabSource();
			
			// Until both a target selector and a non-empty source exist, the sprite keeps its
			// previous look.
			if(m_targetStatsSelector == null || DataObject.IsNullOrEmpty(m_selectedSourceCharacter))
			{
				return;
			}

			CompanionGameData targetCharacter = CompanionManager.GetCompanionData(ComponentUtils.GetGameObject(m_targetStatsSelector.SelectedObject));
			// A target with no companion data counts as value 0 and is drawn like any other
			// relationship value of 0.
			int level = targetCharacter != null
				? PartyManager.Instance.GetRelationshipValue(targetCharacter, m_selectedSourceCharacter)
				: 0;
			int threshold = CompanionRelationship.RelationThresholdToInt(CompanionManager.GetRelationshipFromValue(level));
			// A zero threshold draws the thin sprite in the default colour. Negative and positive
			// thresholds both use the thick sprite and differ only in colour.
			if(threshold == 0)
			{
				m_sprite.color = UIPlayerToFactionRelationshipLine.DefaultColor;
				m_sprite.spriteName = m_thinLineSprite;
			}
			else if(threshold < 0)
			{
				m_sprite.color = UIPlayerToFactionRelationshipLine.BadColor;
				m_sprite.spriteName = m_thickLineSprite;
			}
			else
			{
				m_sprite.color = UIPlayerToFactionRelationshipLine.GoodColor;
				m_sprite.spriteName = m_thickLineSprite;
			}
			m_sprite.MakePixelPerfect();
		}

		void NotifyParentCharacterStatsChanged()
		{
			ReloadRelationship();
		}

		public override void FindParent()
		{
			UIParentSelectorListener<CharacterStats>.FindAndSubscribe(ref m_targetStatsSelector, transform, NotifyParentCharacterStatsChanged);
		}

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);
			ReloadRelationship();
		}

		private void GrabSource()
		{
			// The search starts at the parent, so a meter on this same object is never used as the
			// source.
			UIRelationshipMeterGetter source = transform.parent.GetComponentInParent<UIRelationshipMeterGetter>();
			if (source != null && source.SelectedObject != null)
			{
				// If no meter or selection is found, the previously grabbed source stays in use.
				m_selectedSourceCharacter = CompanionManager.GetCompanionData(source.SelectedObject);
			}
		}
	}
}
