/*
 * Maps one ArmorMaterial to the foley audio event name used with it, both read from JSON.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class FoleyAudioItem : GameDataStructure
	{
		#region Constructors

		public FoleyAudioItem()
		{ }

		#endregion

		#region Properties
		public ArmorMaterial ArmorMaterialType { get; private set; }
		public string FoleyAudioEvent { get; private set; }

		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("ArmorMaterialType"))
					{
						// Case-sensitive Enum.Parse. A material name that is not an ArmorMaterial
						// member throws ArgumentException, and a JSON null throws
						// ArgumentNullException.
						ArmorMaterialType = (ArmorMaterial)Enum.Parse(typeof(ArmorMaterial), jsonReader.ReadAsString());
					}
					else if(text.Equals("FoleyAudioEvent"))
					{
						FoleyAudioEvent = jsonReader.ReadAsString();
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion

	} //end of class

} //end of namespace
