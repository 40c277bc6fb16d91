/*
 * Links a race to an animation audio event list stored by GUID. Parse reads the race name and the
 * list ID. UpdateReferences then resolves the ID through the provider. When the lookup fails or
 * returns another type, it uses AnimationAudioEventListGameData.Empty, the same value
 * InitEmptyComponent starts with.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class RaceAnimationAudioData : GameDataStructure
	{
		public RaceAnimationAudioData()
		{
		}
		
		#region Properties
		public Race Race
		{
			get; private set;
		}
		public AnimationAudioEventListGameData AudioEventList
		{
			get; private set;
		}
		public Guid AudioEventListID
		{
			get; private set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			AudioEventList = gameDataManager.GetGameDataObject(AudioEventListID) as AnimationAudioEventListGameData;
			if(AudioEventList==null)
			{
				AudioEventList = AnimationAudioEventListGameData.Empty;
			}
		}
		protected override void InitEmptyComponent()
		{
			AudioEventList = AnimationAudioEventListGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("Race"))
					{
						// The race name must match a Race member exactly, including case, or
						// Enum.Parse throws.
						Race=(Race)Enum.Parse(typeof(Race), jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("AudioEventListID"))
					{
						AudioEventListID=new Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
