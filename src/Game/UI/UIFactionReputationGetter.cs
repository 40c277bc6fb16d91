/*
 * Shows a reputation nugget sprite and a signed number, either for a selected faction's rank or
 * for a party member's relationship to the character shown on the character sheet. Faction changes
 * arrive through the base listener's override. Party-member changes come from a parent selector
 * that OnyxAwake looks up when m_includePartyMember is set. Both paths end in the two-argument
 * NotifySelectionChanged, which takes the faction branch whenever a faction is given and otherwise
 * the member branch. OnyxDestroy removes the member subscription made in OnyxAwake.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// UI class to handle the reputation bubble on party member sheet, in combat VS
	/// </summary>
	public class UIFactionReputationGetter : UIParentSelectorListener<FactionGameData>
	{
		/// <summary>
		/// Sprite and label written by every branch below, so both must be assigned in the
		/// inspector.
		/// </summary>
		[SerializeField] private UISprite m_nuggetSprite;
		[SerializeField] private TextMeshPro m_label;
		[SerializeField] private bool m_includePartyMember;

		/// <summary>
		/// Sprite names picked by the sign of the result; the mixed one is used only for faction
		/// ranks.
		/// </summary>
		private string m_badRepSpriteName = "repNugget_Negative";
		private string m_neutralRepSpriteName = "repNugget_Neutral";
		private string m_goodRepSpriteName = "repNugget_Positive";
		private string m_mixedRepSpriteName = "repNugget_Mixed";

		private FactionGameData m_factionSelection;
		private PartyMemberData m_memberSelection;
		private ISelectAnObject<PartyMemberData> m_parentListener;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Neither selection field has been set at this point, so this takes the empty branch
			// and blanks the sprite and label.
			NotifySelectionChanged(m_factionSelection, m_memberSelection);
			if (m_includePartyMember)
			{
				// Finds the nearest ancestor that selects a PartyMemberData and subscribes so
				// member changes refresh this bubble.
				m_parentListener = UIWindowManager.FindParentISelectAnObject<PartyMemberData>(transform);
				m_parentListener.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// Re-reads the parent's current member after the object is re-enabled. It does nothing
			// when there is no parent listener.
			NotifySelectionChanged();
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if (m_includePartyMember && m_parentListener != null)
			{
				m_parentListener.OnSelectedObjectChanged.Unsubscribe(NotifySelectionChanged);
			}
		}

		protected override void NotifySelectionChanged(FactionGameData selection)
		{
			base.NotifySelectionChanged(selection);
			// Passing a null member forces the faction branch, and a null faction clears the
			// display.
			NotifySelectionChanged(selection, null);
		}

		private void NotifySelectionChanged()
		{
			if (m_parentListener != null)
			{
				// A null faction sends this down the member branch with the parent's current
				// selection.
				NotifySelectionChanged(null, m_parentListener.SelectedObject);
			}
		}

		private void NotifySelectionChanged(FactionGameData factionSelection, PartyMemberData memberSelection)
		{
			if (factionSelection == null && memberSelection == null)
			{
				m_nuggetSprite.spriteName = string.Empty;
				m_label.text = string.Empty;
				return;
			}
			else if (factionSelection != null)
			{
				// A faction with no reputation record or an empty rank shows the neutral sprite
				// with 0.
				Reputation factionReputation = ReputationManager.Instance.GetReputation(factionSelection);
				if (factionReputation == null)
				{
					SetDefaultValues(0);
					return;
				}
				ReputationRankGameData rank = factionReputation.GetRank();
				if (DataObject.IsNullOrEmpty(rank))
				{
					SetDefaultValues(0);
					return;
				}
				switch (rank.RankType)
				{
					case RankType.Bad:
						m_nuggetSprite.spriteName = m_badRepSpriteName;
						// Bad ranks are shown negated, so a Rank of 2 displays as -2.
						m_label.text = IntUtils.ToStringObfuscate(-rank.Rank);
						break;
					case RankType.Default:
						SetDefaultValues(rank.Rank);
						break;
					case RankType.Good:
						m_nuggetSprite.spriteName = m_goodRepSpriteName;
						m_label.text = IntUtils.ToStringObfuscate(rank.Rank);
						break;
					case RankType.Mixed:
						m_nuggetSprite.spriteName = m_mixedRepSpriteName;
						m_label.text = IntUtils.ToStringObfuscate(rank.Rank);
						break;
				}
			}
			else
			{
				CompanionGameData companion = CompanionManager.GetCompanionData(memberSelection);
				if (DataObject.IsNullOrEmpty(companion))
				{
					SetDefaultValues(0);
					return;
				}
				RelationshipThreshold relationship = RelationshipThreshold.Neutral;
				// The relationship is measured from the character the sheet currently shows. If
				// that is the player, the player's relationship is used; otherwise it is the
				// relationship between that sheet character's companion data and this companion.
				if (UISingletonHudWindow<UICharacterSheetManager>.Instance.SelectedObject == GameState.PlayerCharacter.Stats)
				{
					relationship = PartyManager.Instance.GetPlayerRelationship(companion);
				}
				else
				{
					relationship = PartyManager.Instance.GetRelationship(CompanionManager.GetCompanionData(UISingletonHudWindow<UICharacterSheetManager>.Instance.SelectedObject.gameObject), companion);
				}
				// Numeric form of the threshold, used as the label value.
				int gray = CompanionRelationship.RelationThresholdToInt(relationship);
				switch (relationship)
				{
					case RelationshipThreshold.Negative:
					case RelationshipThreshold.VeryNegative:
						m_nuggetSprite.spriteName = m_badRepSpriteName;
						// Forced negative whatever the sign of gray, so both 2 and -2 display as
						// -2.
						m_label.text = IntUtils.ToStringObfuscate(-Mathf.Abs(gray));
						break;
					case RelationshipThreshold.Neutral:
						SetDefaultValues(gray);
						break;
					case RelationshipThreshold.Positive:
					case RelationshipThreshold.VeryPositive:
						m_nuggetSprite.spriteName = m_goodRepSpriteName;
						m_label.text = IntUtils.ToStringObfuscate(gray);
						break;
				}
			}
		}

		/// <summary>
		/// Neutral sprite with the given value, used for missing data and for neutral or default
		/// results.
		/// </summary>
		private void SetDefaultValues(int value)
		{
			m_nuggetSprite.spriteName = m_neutralRepSpriteName;
			m_label.text = IntUtils.ToStringObfuscate(value);
		}
	}
}
