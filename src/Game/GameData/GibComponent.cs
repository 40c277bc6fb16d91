using Onyx;
using System;
using System.Linq;

using Newtonsoft.Json;

namespace Game.GameData
{
	/// <summary>
	/// This component is used for gibs: where they attach and which keyword effects to apply.
	/// </summary>
	public class GibComponent : GameDataComponent
	{
		////////////////////////////////////////
		// empty field and the default method //
		////////////////////////////////////////

		private static GibComponent s_empty = null;

		/// <summary>
		/// [NOTINEDITOR][READONLY]
		/// Returns an empty version of this component. (Note that the get method creates the empty instance
		/// if it doesn't exist)
		/// </summary>
		public static GibComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GibComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Where the effect attaches.
		/// </summary>
		public EffectAttachType AttachPoint { get; private set; }

		/// <summary>
		/// Keyword effects that are applied.
		/// </summary>
		public KeywordEffect[] Effects { get; set; }

		/// <summary>
		/// Once all my data is parsed, call this component's update references method
		/// </summary>
		/// <param name="gameDataManager">the provider to look up what I need</param>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			if (Effects == null)
			{
				Effects = new KeywordEffect[0];
			}
			for (int i = 0; i < Effects.Length; i++)
			{
				Effects[i].UpdateReferences(gameDataManager);
			}
		}

		/// <summary>
		/// Called from Empty method to initialize our empty instance without recursion
		/// </summary>
		protected override void InitEmptyComponent()
		{
			Effects = new KeywordEffect[0];
		}

		/// <summary>
		/// Parse this component from the stream.
		/// </summary>
		/// <param name="jsonReader">The stream that we are constructed from.</param>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("AttachPoint"))
					{
						AttachPoint = (EffectAttachType)Enum.Parse(typeof(EffectAttachType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Effects"))
					{
						Effects = GameDataObject.ParseArray<KeywordEffect>(jsonReader);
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
