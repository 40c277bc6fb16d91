/*
 * Keeps a list of weapon prefab GUIDs parsed from JSON. It resolves them into EquippableGameData
 * objects when UpdateReferences is called with a provider. The lazily built, shared Empty instance
 * starts with an empty WeaponPrefabs list and a null ID list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class MinorBlightsAbilityComponent : GameDataComponent
	{
		private static MinorBlightsAbilityComponent s_empty;

		

		public static MinorBlightsAbilityComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new MinorBlightsAbilityComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public List<EquippableGameData> WeaponPrefabs { get; private set; }

		public List<Guid> WeaponPrefabsIDs { get;  private set; }

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			{
				// Positions match WeaponPrefabsIDs. A Guid.Empty entry, or one the provider cannot
				// give as EquippableGameData, becomes EquippableGameData.Empty. A null ID list
				// yields an empty list.
				WeaponPrefabs = new List<EquippableGameData>();
				if (WeaponPrefabsIDs != null)
				{
					for (Int32 i = 0; i < WeaponPrefabsIDs.Count; i++)
					{
						if (WeaponPrefabsIDs[i] != Guid.Empty)
						{
							var dataObject = gameDataManager.GetGameDataObject(WeaponPrefabsIDs[i]) as EquippableGameData;
							if (dataObject != null)
							{
								WeaponPrefabs.Add(dataObject);
							}
							else
							{
								WeaponPrefabs.Add(EquippableGameData.Empty);
							}
						}
						else
						{
							WeaponPrefabs.Add(EquippableGameData.Empty);
						}
					}
				}
			}

		}

		protected override void InitEmptyComponent()
		{
			WeaponPrefabs = new List<EquippableGameData>();
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propertyName = jsonReader.Value as string;
					if (propertyName.Equals("WeaponPrefabsIDs"))
					{
						// Only the GUIDs are stored here. The objects come from UpdateReferences.
						WeaponPrefabsIDs = GameDataObject.ParseGuidArray(jsonReader);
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
