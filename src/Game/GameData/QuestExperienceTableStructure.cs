/*
 * Holds one quest's experience entry: a tag, a quest reference, the experience amount and the
 * region it comes from. Parse is the only override here. The quest reference is built by assigning
 * the result of GameDataObject.ParseReference to a new QuestReference, so this class has no
 * separate reference-resolution step.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class QuestExperienceTableStructure : GameDataStructure
	{
		public QuestExperienceTableStructure()
		{
		}
		
		#region Properties
		public String Tag
		{
			get; private set;
		}
		public QuestReference QuestReference
		{
			get; private set;
		}
		public int ExperienceAmount
		{
			get; private set;
		}
		public RegionEnum OriginRegion
		{
			get; private set;
		}
		#endregion

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("Tag"))
					{
						// Tag keeps its default null when the key is absent.
						Tag=jsonReader.ReadAsString();
					}
					else if(propertyName.Equals("QuestReference"))
					{
						QuestReference=new QuestReference();
						QuestReference.Assign(GameDataObject.ParseReference(jsonReader));
					}
					else if(propertyName.Equals("ExperienceAmount"))
					{
						ExperienceAmount=(int)jsonReader.ReadAsInt32();
					}
					else if(propertyName.Equals("OriginRegion"))
					{
						OriginRegion=(RegionEnum)Enum.Parse(typeof(RegionEnum), jsonReader.ReadAsString());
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
