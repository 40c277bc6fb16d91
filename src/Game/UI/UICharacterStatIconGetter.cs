/*
 * The icons of damage and defense types: sprite names, inline sprite tags for rich text and the
 * defense colours. As a component it shows the icon of its damage type on its sprite.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterStatIconGetter : OnyxBehavior
	{
		private static readonly Color[] s_defenseColors =
		{
			new Color(0.85f, 0.75f, 0.45f, 1f), new Color(0.75f, 0.3f, 0.25f, 1f), new Color(0.35f, 0.7f, 0.35f, 1f), new Color(0.45f, 0.45f, 0.85f, 1f)
		};

		public DamageType Damage = DamageType.None;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			UISprite sprite = GetComponent<UISprite>();
			if (sprite && Damage != DamageType.None)
				sprite.spriteName = GetDamageTypeSprite(Damage);
		}

		public static string GetDamageTypeSprite(DamageType type)
		{
			return "ic_damage_" + type.ToString().ToLowerInvariant();
		}

		public static string GetDamageTypeSpriteTag(DamageType type)
		{
			return type == DamageType.None ? string.Empty : TextTagging.CreateSpriteTag(GetDamageTypeSprite(type), true);
		}

		public static string GetDefenseTypeSprite(DefenseType type)
		{
			return "ic_defense_" + type.ToString().ToLowerInvariant();
		}

		public static string GetDefenseTypeSpriteTag(DefenseType type)
		{
			return type >= DefenseType.Count ? string.Empty : TextTagging.CreateSpriteTag(GetDefenseTypeSprite(type), true);
		}

		public static Color GetDefenseTypeColor(DefenseType type)
		{
			return type < DefenseType.Count ? s_defenseColors[(int)type] : Color.white;
		}
	}
}
