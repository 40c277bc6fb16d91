/*
 * Maps an effect attach point to a named bone plus a positional offset, read from one JSON object;
 * the Offset value is handed to Onyx.GameDataObject.ParseVector3.
 */
using UnityEngine;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class BoneMapping : Onyx.GameDataStructure
	{
		public BoneMapping()
		{
		}

		public string BoneName
		{
			get;
			private set;
		}

		public Game.GameData.EffectAttachType AttachPoint
		{
			get;
			private set;
		}

		public Vector3 Offset
		{
			get;
			private set;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("BoneName"))
					{
						this.BoneName = jsonReader.ReadAsString();
					}
					else if (text.Equals("AttachPoint"))
					{
						// The attach point arrives as an EffectAttachType member name; an unknown
						// name makes Enum.Parse throw ArgumentException and ends the parse.
						this.AttachPoint = (Game.GameData.EffectAttachType)(System.Enum.Parse(typeof(Game.GameData.EffectAttachType), jsonReader.ReadAsString()));
					}
					else if (text.Equals("Offset"))
					{
						this.Offset = Onyx.GameDataObject.ParseVector3(jsonReader);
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
