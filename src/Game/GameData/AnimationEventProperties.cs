/*
 * Reads from JSON the description of one animation event function: which AnimationEventFunctions
 * member it is, its function and display names, a description, and which parameter kinds it takes.
 * Each Use flag pairs with a description string for that parameter, but parsing sets them
 * independently, so a flag can be true with no description or the reverse. Flags go through
 * bool.Parse, which takes true or false in any letter case and throws on other text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AnimationEventProperties : GameDataStructure
	{
		public AnimationEventProperties()
		{
		}

		public AnimationEventFunctions AnimationEvents { get; private set; }
		public string EventFunction { get; private set; }
		public string EventFunctionDisplayName { get; private set; }
		public string EventDescription { get; private set; }
		public bool UseIntParam { get; private set; }
		public string IntParamDescription { get; private set; }
		public bool UseFloatParam { get; private set; }
		public string FloatParamDescription { get; private set; }
		public bool UseStringParam { get; private set; }
		public string StringParamDescription { get; private set; }
		public bool UsesGlobalScriptParameter { get; private set; }
		public bool UsesObjectParameter { get; private set; }
		public string ObjectParamDescription { get; private set; }
		public bool UsesGameDataParameter { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("AnimationEvents"))
					{
						// Enum.Parse throws if the text names no member, so an unknown function
						// name ends the whole parse with an exception.
						AnimationEvents = (AnimationEventFunctions)Enum.Parse(typeof(AnimationEventFunctions), jsonReader.ReadAsString());
					}
					else if (key.Equals("EventFunction"))
					{
						EventFunction = jsonReader.ReadAsString();
					}
					else if (key.Equals("EventFunctionDisplayName"))
					{
						EventFunctionDisplayName = jsonReader.ReadAsString();
					}
					else if (key.Equals("EventDescription"))
					{
						EventDescription = jsonReader.ReadAsString();
					}
					else if (key.Equals("UseIntParam"))
					{
						// A property absent from the JSON leaves its flag false, the default for
						// bool.
						UseIntParam = bool.Parse(jsonReader.ReadAsString());
					}
					else if (key.Equals("IntParamDescription"))
					{
						IntParamDescription = jsonReader.ReadAsString();
					}
					else if (key.Equals("UseFloatParam"))
					{
						UseFloatParam = bool.Parse(jsonReader.ReadAsString());
					}
					else if (key.Equals("FloatParamDescription"))
					{
						FloatParamDescription = jsonReader.ReadAsString();
					}
					else if (key.Equals("UseStringParam"))
					{
						UseStringParam = bool.Parse(jsonReader.ReadAsString());
					}
					else if (key.Equals("StringParamDescription"))
					{
						StringParamDescription = jsonReader.ReadAsString();
					}
					else if (key.Equals("UsesGlobalScriptParameter"))
					{
						// This flag has no description string of its own, unlike the int, float,
						// string and object parameters.
						UsesGlobalScriptParameter = bool.Parse(jsonReader.ReadAsString());
					}
					else if (key.Equals("UsesObjectParameter"))
					{
						UsesObjectParameter = bool.Parse(jsonReader.ReadAsString());
					}
					else if (key.Equals("ObjectParamDescription"))
					{
						ObjectParamDescription = jsonReader.ReadAsString();
					}
					else if (key.Equals("UsesGameDataParameter"))
					{
						// Like the global script flag, this one has no matching description
						// property.
						UsesGameDataParameter = bool.Parse(jsonReader.ReadAsString());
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
