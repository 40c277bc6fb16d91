/*
 * Parsed list of custom music transitions with a lookup by StateID. Unlike the state components,
 * it has no shared Empty instance.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData {
	public class CustomMusicTransitions : GameDataStructure {
		
		public CustomMusicTransitions() {
		}
		
		/// <summary>
		/// Returns the first transition whose StateID matches id through
		/// StringUtility.EqualOrdinal. A null or empty Transitions array gives null.
		/// </summary>
		public CustomMusicTransition GetCustomTransition(string id) {
			if (Transitions != null && Transitions.Length > 0) {
				for (int stateIndex = 0; stateIndex < Transitions.Length; ++stateIndex) {
					if (StringUtility.EqualOrdinal(Transitions[stateIndex].StateID, id, true)) {
						return Transitions[stateIndex];
					}
				}
			}
			return null;
		}
		
		public CustomMusicTransition[] Transitions { get; set; }
		
		public override void Parse(JsonTextReader jsonReader) {
			while(jsonReader.Read()) {
				if(jsonReader.TokenType == JsonToken.PropertyName) {
					string value = jsonReader.Value as string;
					// Property names are compared case-sensitively with string.Equals.
					if(value.Equals("Transitions")) {
						Transitions = ParseArray<CustomMusicTransition>(jsonReader);
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject) {
					return;
				}
			}
		}
	}
}
