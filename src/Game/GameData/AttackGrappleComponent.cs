/*
 * Holds a grapple attack's knockdown time and the ID of a separate damage attack, both parsed from
 * JSON. UpdateReferences then resolves that ID to the attack object, so Parse must run first.
 */
namespace Game.GameData
{
	using System;
	using Newtonsoft.Json;
	using Onyx;
	
	public class AttackGrappleComponent : GameDataComponent
	{
		public AttackGrappleComponent()
		{
		}
	
		private static AttackGrappleComponent s_empty;
		public static AttackGrappleComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AttackGrappleComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
	
		public float KnockdownTime { get; private set; }
		public AttackBaseGameData DamageAttack { get; private set; }
		public Guid DamageAttackID { get; private set; }
	
		/// <summary>
		/// After this call DamageAttack is never null: a missing object, or one that is not an
		/// AttackBaseGameData, falls back to AttackBaseGameData.Empty.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			DamageAttack = gameDataManager.GetGameDataObject(DamageAttackID) as AttackBaseGameData;
			if (DamageAttack == null)
			{
				DamageAttack = AttackBaseGameData.Empty;
			}
		}
	
		/// <summary>
		/// Gives the shared Empty instance a non-null DamageAttack without any lookup.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			DamageAttack = AttackBaseGameData.Empty;
		}
	
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string sProperty = jsonReader.Value as string;
					if (sProperty.Equals("KnockdownTime"))
					{
						KnockdownTime = (float)jsonReader.ReadAsDecimal();
					}
					else if (sProperty.Equals("DamageAttackID"))
					{
						// The Guid constructor throws FormatException if the string is not a valid
						// GUID.
						DamageAttackID = new System.Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
