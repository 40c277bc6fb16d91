/*
 * Holds a preset appearance for character creation: a subrace, paths to hair, facial hair and head
 * visual data, and seven colors. Each color is read into an OEIColor with
 * Onyx.GameDataObject.ParseColor. The path strings are kept as given, and the loop stops at the
 * object's closing brace.
 */
using System;
using Onyx;
using Newtonsoft.Json;
using OEIFormats;

namespace Game.GameData
{
	public class CharacterCreationAppearanceStructure : Onyx.GameDataStructure
	{
		public CharacterCreationAppearanceStructure()
		{
		}

		public Subrace Subrace
		{
			get;
			private set;
		}

		public string HairVisualDataPath
		{
			get;
			private set;
		}

		public string FacialHairVisualDataPath
		{
			get;
			private set;
		}

		public string HeadVisualDataPath
		{
			get;
			private set;
		}

		/// <summary>
		/// Two hair colors are kept, HairColor and Hair2Color, each filled from its own JSON
		/// property.
		/// </summary>
		public OEIColor HairColor
		{
			get;
			private set;
		}

		public OEIColor Hair2Color
		{
			get;
			private set;
		}

		public OEIColor SkinColor
		{
			get;
			private set;
		}

		public OEIColor TattooColor
		{
			get;
			private set;
		}

		public OEIColor MajorColor
		{
			get;
			private set;
		}

		public OEIColor MinorColor
		{
			get;
			private set;
		}

		public OEIColor EyeColor
		{
			get;
			private set;
		}

		/// <summary>
		/// Property names are matched exactly, because string.Equals does an ordinal,
		/// case-sensitive comparison.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("Subrace"))
					{
						// The subrace arrives as a member name; Enum.Parse throws
						// ArgumentException for a name that is not defined.
						this.Subrace = (Subrace)(System.Enum.Parse(typeof(Subrace), jsonReader.ReadAsString()));
					}
					else if (text.Equals("HairVisualDataPath"))
					{
						// Path strings are stored without checks, so a null JSON value gives a
						// null path.
						this.HairVisualDataPath = jsonReader.ReadAsString();
					}
					else if (text.Equals("FacialHairVisualDataPath"))
					{
						this.FacialHairVisualDataPath = jsonReader.ReadAsString();
					}
					else if (text.Equals("HeadVisualDataPath"))
					{
						this.HeadVisualDataPath = jsonReader.ReadAsString();
					}
					else if (text.Equals("HairColor"))
					{
						// A color that is not present in the JSON keeps the default OEIColor
						// value.
						this.HairColor = Onyx.GameDataObject.ParseColor(jsonReader);
					}
					else if (text.Equals("Hair2Color"))
					{
						this.Hair2Color = Onyx.GameDataObject.ParseColor(jsonReader);
					}
					else if (text.Equals("SkinColor"))
					{
						this.SkinColor = Onyx.GameDataObject.ParseColor(jsonReader);
					}
					else if (text.Equals("TattooColor"))
					{
						this.TattooColor = Onyx.GameDataObject.ParseColor(jsonReader);
					}
					else if (text.Equals("MajorColor"))
					{
						this.MajorColor = Onyx.GameDataObject.ParseColor(jsonReader);
					}
					else if (text.Equals("MinorColor"))
					{
						this.MinorColor = Onyx.GameDataObject.ParseColor(jsonReader);
					}
					else if (text.Equals("EyeColor"))
					{
						this.EyeColor = Onyx.GameDataObject.ParseColor(jsonReader);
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
