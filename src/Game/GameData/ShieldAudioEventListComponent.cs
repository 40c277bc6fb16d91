/*
 * Stores three audio event names for a shield (switch, equip and holster), read as plain strings
 * from a JSON object. Parse assigns each string as it is found and returns at the object's
 * EndObject; properties that never appear stay null, including on the shared Empty instance.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
	public class ShieldAudioEventListComponent : GameDataComponent
	{
		/// <summary>
		/// Lazily created shared default; every caller of Empty gets this same object.
		/// </summary>
		private static ShieldAudioEventListComponent s_empty = null;
		public static ShieldAudioEventListComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShieldAudioEventListComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public string SwitchAudioEvent
		{
			get; private set;
		}
		
		public string EquipAudioEvent
		{
			get; private set;
		}
		
		public string HolsterAudioEvent
		{
			get; private set;
		}
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
                if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string propertyName = jsonReader.Value as string;
					
					if (propertyName.Equals("SwitchAudioEvent"))
					{
						// ReadAsString returns null for a JSON null, so the property may hold null
						// as well as a name.
						this.SwitchAudioEvent = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("EquipAudioEvent"))
					{
						this.EquipAudioEvent = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("HolsterAudioEvent"))
					{
						this.HolsterAudioEvent = jsonReader.ReadAsString();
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
