/*
 * Holds the ambient music custom states read from game data JSON and finds one of them by category
 * and ID. Parse fills CustomStates, GetCustomState scans it, and Empty supplies a shared
 * placeholder instance.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData {
	public class AmbientMusicCustomDynamicStates : GameDataComponent {
		private static AmbientMusicCustomDynamicStates s_empty;
		
		public AmbientMusicCustomDynamicStates() {
		}
		
		/// <summary>
		/// Returns the first entry whose Category equals category and whose StateID matches id
		/// through StringUtility.EqualOrdinal. A null or empty array gives null.
		/// </summary>
		public AmbientMusicCustomDynamicState GetCustomState(AmbientMusicStateType category, string id) {
			if (CustomStates != null && CustomStates.Length > 0) {
				for (int stateIndex = 0; stateIndex < CustomStates.Length; ++stateIndex) {
					if (CustomStates[stateIndex].Category == category && StringUtility.EqualOrdinal(CustomStates[stateIndex].StateID, id, true)) {
						return CustomStates[stateIndex];
					}
				}
			}
			return null;
		}
		
		public static new AmbientMusicCustomDynamicStates Empty {
			get {
				if (s_empty == null) {
					s_empty = new AmbientMusicCustomDynamicStates();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public AmbientMusicCustomDynamicState[] CustomStates { get; set; }

		public override void Parse(JsonTextReader jsonReader) {
			// Stops at the first EndObject token it reads, and only a property named exactly
			// "CustomStates" is stored.
			while(jsonReader.Read()) {
				if(jsonReader.TokenType == JsonToken.PropertyName) {
					string value = jsonReader.Value as string;
					if(value.Equals("CustomStates")) {
						CustomStates = ParseArray<AmbientMusicCustomDynamicState>(jsonReader);
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject) {
					return;
				}
			}
		}
	}
}
