/*
 * A component with no data of its own. Parse only advances the reader to the EndObject and stores
 * nothing. Empty is a shared instance created on first access.
 */
using Onyx;

namespace Game.GameData
{
	public class ProgressionUnlockableComponent  : GameDataComponent
	{
		static ProgressionUnlockableComponent s_empty;
		
		
		public ProgressionUnlockableComponent()
		{
		}
		

		public static ProgressionUnlockableComponent Empty
		{
			get
			{
				if ( s_empty == null ) {
					s_empty = new ProgressionUnlockableComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		/// <summary>
		/// No property name is matched, so each value is read past and discarded.
		/// </summary>
		public override void Parse( Newtonsoft.Json.JsonTextReader jsonReader )
		{
			while (jsonReader.Read()) {
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName) {
		        }
		        else
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
		    }
		}


	}
}
