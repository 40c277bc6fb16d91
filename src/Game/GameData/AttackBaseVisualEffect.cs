/*
 * Reads from JSON how a visual effect is shown for an attack: the effect name, where, to what and
 * how it attaches, the mesh type, which attack event triggers it, an animation event ID, and
 * whether it loops and scales. Five of the fields are enums parsed by name, so a misspelled name
 * in the data throws during parsing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AttackBaseVisualEffect : GameDataStructure
	{
		public AttackBaseVisualEffect()
		{
		}

		public string VisualEffect { get; private set; }
		public EffectAttachType AttachPoint { get; private set; }
		public EffectAttachObject AttachObject { get; private set; }
		public EffectAttachMode AttachMode { get; private set; }
		public EffectMeshType MeshType { get; private set; }
		public AttackVisualEffectEvent Event { get; private set; }
		public int AnimEventID { get; private set; }
		public bool Loop { get; private set; }
		public bool Scale { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("VisualEffect"))
					{
						VisualEffect = jsonReader.ReadAsString();
					}
					else if (key.Equals("AttachPoint"))
					{
						AttachPoint = (EffectAttachType)Enum.Parse(typeof(EffectAttachType), jsonReader.ReadAsString());
					}
					else if (key.Equals("AttachObject"))
					{
						AttachObject = (EffectAttachObject)Enum.Parse(typeof(EffectAttachObject), jsonReader.ReadAsString());
					}
					else if (key.Equals("AttachMode"))
					{
						AttachMode = (EffectAttachMode)Enum.Parse(typeof(EffectAttachMode), jsonReader.ReadAsString());
					}
					else if (key.Equals("MeshType"))
					{
						MeshType = (EffectMeshType)Enum.Parse(typeof(EffectMeshType), jsonReader.ReadAsString());
					}
					else if (key.Equals("Event"))
					{
						Event = (AttackVisualEffectEvent)Enum.Parse(typeof(AttackVisualEffectEvent), jsonReader.ReadAsString());
					}
					else if (key.Equals("AnimEventID"))
					{
						// The cast throws on a JSON null, as ReadAsInt32 then has no value.
						AnimEventID = (int)jsonReader.ReadAsInt32();
					}
					else if (key.Equals("Loop"))
					{
						// bool.Parse takes true or false in any letter case; other text throws.
						Loop = bool.Parse(jsonReader.ReadAsString());
					}
					else if (key.Equals("Scale"))
					{
						Scale = bool.Parse(jsonReader.ReadAsString());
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
