/*
 * Holds combat music custom states parsed from game data JSON and looks one up by ID. Empty gives
 * a shared placeholder that is built on first use.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData {
	public class CombatMusicCustomDynamicStates : GameDataComponent {
		private static CombatMusicCustomDynamicStates s_empty;
		
		public CombatMusicCustomDynamicStates() {
		}
		
		/// <summary>
		/// Unlike the ambient version, matching uses StateID only, with no category. The first
		/// match through StringUtility.EqualOrdinal wins, and otherwise the result is null.
		/// </summary>
		public CombatMusicCustomDynamicState GetCustomState(string id) {
			if (CustomStates != null && CustomStates.Length > 0) {
				for (int stateIndex = 0; stateIndex < CustomStates.Length; ++stateIndex) {
					if (StringUtility.EqualOrdinal(CustomStates[stateIndex].StateID, id, true)) {
						return CustomStates[stateIndex];
					}
				}
			}
			return null;
		}
		
		public static new CombatMusicCustomDynamicStates Empty {
			get {
				if (s_empty == null) {
					s_empty = new CombatMusicCustomDynamicStates();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public CombatMusicCustomDynamicState[] CustomStates { get; set; }

		public override void Parse(JsonTextReader jsonReader) {
			// Reads until the first EndObject token, and other property names are passed over
			// without being stored.
			while(jsonReader.Read()) {
				if(jsonReader.TokenType == JsonToken.PropertyName) {
					string value = jsonReader.Value as string;
					if(value.Equals("CustomStates")) {
						CustomStates = ParseArray<CombatMusicCustomDynamicState>(jsonReader);
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject) {
					return;
				}
			}
		}
	}
}
