using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	/// <summary>
	/// This component stores infomration about the image to be shown in a scripted interaction
	/// </summary>
	public class ScriptedInteractionImageComponent : GameDataComponent
	{
		private static ScriptedInteractionImageComponent s_empty;
		public ScriptedInteractionImageComponent() { }

		public static ScriptedInteractionImageComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ScriptedInteractionImageComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		#region Properties (2) 

		/// <summary>
		/// The image to show during the scripted interaction
		/// </summary>
		public string Image { get; private set; }

		/// <summary>
		/// The style to apply to the text with respect to the image
		/// </summary>
		public ScriptedInteractionTextStyle TextStyle { get; private set; }

		#endregion Properties 

		#region Methods (1) 

		// Public Methods (1) 

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string name = jsonReader.Value as string;
					if (name.Equals("Image"))
					{
						Image = jsonReader.ReadAsString();
					}
					else if (name.Equals("TextStyle"))
					{
						TextStyle = (ScriptedInteractionTextStyle)Enum.Parse(typeof(ScriptedInteractionTextStyle), jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion Methods 
	}
}
