using Onyx;
using System;
using System.Linq;

using Newtonsoft.Json;

namespace Game.GameData
{
	/// <summary>
	/// This component allows us to override portions of our primary attack, for example changing our defense type
	/// </summary>
	public class GenericAbilityWithPrimaryAttackOverridesComponent : GameDataComponent
	{
		////////////////////////////////////////
		// empty field and the default method //
		////////////////////////////////////////

		private static GenericAbilityWithPrimaryAttackOverridesComponent s_empty = null;

		/// <summary>
		/// [NOTINEDITOR][READONLY]
		/// Returns an empty version of this component. (Note that the get method creates the empty instance
		/// if it doesn't exist)
		/// </summary>
		public static GenericAbilityWithPrimaryAttackOverridesComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GenericAbilityWithPrimaryAttackOverridesComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// What kind of stat do we roll against?
		/// </summary>
		public DefenseType DefendedBy { get; private set; }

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
					if (propertyName.Equals("DefendedBy"))
					{
						DefendedBy = (DefenseType)Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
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
