/*
 * Reads a pair of strings from JSON, an anchor tag and an attachment prefab name, stopping at the
 * first closing brace; any other property name sets nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AnchorPointAttachmentItem : GameDataStructure
	{
		public AnchorPointAttachmentItem()
		{
		}

		public string AnchorTag { get; private set; }
		public string AttachmentPrefab { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("AnchorTag"))
					{
						// ReadAsString gives null for a JSON null, so either string may end up
						// null.
						AnchorTag = jsonReader.ReadAsString();
					}
					else if (key.Equals("AttachmentPrefab"))
					{
						AttachmentPrefab = jsonReader.ReadAsString();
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
