/*
 * Log entry for a ship duel, holding text, an indent level, a type and an optional damage record,
 * with hooks that play audio, run scripts and apply damage as the entry is reached.
 * NotifyMessageJumpstart plays the damage or miss sound, and GetDamageSoundJumpstart reports the
 * damage record's lead time for that sound. NotifyMessageShown fires cannon scripts and sounds, or
 * applies the final damage to the target ship. Both hooks set the cannon-type audio parameter
 * before any sound plays.
 */
using Game.GameData;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game
{
	public class ShipDuelLogMessage
	{
		public enum MessageType
		{
			None,

			CannonFire,
			Damage,
			CannonMiss
		}

		public string Text;
		public int IndentLevel;
		public ShipDamageInfo DamageInfo;
		public MessageType Type;

		public ShipDuelLogMessage(string text, int indentLevel = 0)
		{
			Text = text;
			IndentLevel = indentLevel;
		}

		public float GetDamageSoundJumpstart()
		{
			// Reads zero when no damage record is attached.
			return DamageInfo == null ? 0.0f : DamageInfo.GetDamageSoundJumpstart();
		}

		public void NotifyMessageJumpstart()
		{
			// Only Damage and CannonMiss act at jumpstart; CannonFire and None do nothing here.
			switch (Type)
			{
				case MessageType.Damage:
					SetCannonTypeRTPC();
					DamageInfo.PlayDamageSound();
					break;
				case MessageType.CannonMiss:
					SetCannonTypeRTPC();
					ShipDuelManager.Instance.PlayAudioEvent(DamageInfo.Attacker, ShipDuelSettingsGameData.Instance.CannonMissEvent);
					break;
			}
		}

		public void NotifyMessageShown()
		{
			switch (Type)
			{
				case MessageType.CannonFire:
					SetCannonTypeRTPC();
					ScriptManager.ExecuteScripts(ShipDuelSettingsGameData.Instance.OnFireCannons);
					ShipDuelManager.Instance.PlayAudioEvent(DamageInfo.Attacker, ShipDuelSettingsGameData.Instance.FireCannonIndividualEvent);
					break;
				case MessageType.Damage:
					if (DamageInfo != null)
					{
						// The target's ship state is looked up from the duel manager, and it
						// receives the damage record.
						ShipDuelManager.Instance.GetShipState(DamageInfo.Target).DoDamageFinal(DamageInfo, true);
					}
					break;
			}
		}

		/// <summary>
		/// Sets "ship_duel_cannon_type" from the cannon component's RTPCValue, and resets it to 0
		/// when there is no cannon item or no cannon component, so a value left from an earlier
		/// shot is never carried over.
		/// </summary>
		private void SetCannonTypeRTPC()
		{
			if (DamageInfo.CannonItem != null)
			{
				ShipUpgradeCannonComponent cannonComponent = DamageInfo.CannonItem.ShipUpgradeData.GetComponent<ShipUpgradeCannonComponent>();
				GlobalAudioManager.Instance.SetParameter("ship_duel_cannon_type", cannonComponent == null ? 0.0f : cannonComponent.RTPCValue);
			}
			else
			{
				GlobalAudioManager.Instance.SetParameter("ship_duel_cannon_type", 0.0f);
			}
		}
	}
}
