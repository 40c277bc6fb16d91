/*
 * Colors and sizes a line on the reputation sheet between the player and a faction according to
 * the player's rank type with that faction. It reacts only to selection changes from the parent
 * selector. It also owns the shared line colors used by UIPlayerToCompanionRelationshipLine. A
 * missing manager, reputation or rank gives the thin default line.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Controls the line from the player to a faction.
	/// </summary>
	[ClassTooltip("Controls a line on the reputation sheet from the player to a faction.")]
	public class UIPlayerToFactionRelationshipLine : UIParentSelectorListener<FactionGameData>
	{
		/// <summary>
		/// Shared line colors built from 24-bit hex values in BGR order. The companion line reads
		/// GoodColor, BadColor and DefaultColor from here.
		/// </summary>
		public static readonly Color MixedColor = ColorUtilities.FromHexBGR24(0x502A71);
		public static readonly Color GoodColor = ColorUtilities.FromHexBGR24(0x14A79B);
		public static readonly Color BadColor = ColorUtilities.FromHexBGR24(0xB52C02);
		public static readonly Color DefaultColor = ColorUtilities.FromHexBGR24(0x372813);

		/// <summary>
		/// Thick lines mark good, bad and mixed ranks, while thin lines mark default or missing
		/// ranks.
		/// </summary>
		[SerializeField] private string m_thickLineSprite = string.Empty;
		[SerializeField] private string m_thinLineSprite = string.Empty;

		private UISprite m_sprite;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_sprite = GetComponent<UISprite>();
		}

		protected override void NotifySelectionChanged(FactionGameData selection)
		{
			base.NotifySelectionChanged(selection);
			// Tests the manager through its implicit bool conversion, so a missing manager yields
			// no reputation and the default line.
			var reputation = ReputationManager.Instance ? ReputationManager.Instance.GetReputation(selection) : null;
			var rank = reputation == null ? null : reputation.GetRank();
			if (rank == null)
			{
				m_sprite.color = DefaultColor;
				m_sprite.spriteName = m_thinLineSprite;
			}
			else
			{
				// Any rank type not covered here leaves the previous color and sprite in place.
				switch (reputation.GetRank().RankType)
				{
					case RankType.Bad:
						m_sprite.color = BadColor;
						m_sprite.spriteName = m_thickLineSprite;
						break;
					case RankType.Good:
						m_sprite.color = GoodColor;
						m_sprite.spriteName = m_thickLineSprite;
						break;
					case RankType.Mixed:
						m_sprite.color = MixedColor;
						m_sprite.spriteName = m_thickLineSprite;
						break;
					case RankType.Default:
						m_sprite.color = DefaultColor;
						m_sprite.spriteName = m_thinLineSprite;
						break;
				}
			}
			// Resizes to the chosen sprite's native size, so thick and thin lines keep their own
			// dimensions.
			m_sprite.MakePixelPerfect();
		}
	}
}
