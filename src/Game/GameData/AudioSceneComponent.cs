/*
 * Describes the audio setup of a scene: weather audio, a default ground material, and arrays of
 * acoustic environments, ambient tracks, music tracks, dynamic music states and sound banks. Parse
 * reads all of these from JSON, keeping the weather audio only as a Guid and building each array
 * with ParseArray. UpdateReferences then resolves the Guid and lets each environment and combat
 * music track resolve its own references. The other arrays are not touched after parsing.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class AudioSceneComponent : GameDataComponent
    {

        private static AudioSceneComponent s_empty;

        public AudioSceneComponent()
            : base()
        {
        }

        public static AudioSceneComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AudioSceneComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public WeatherAudioGameData WeatherAudio { get; private set; }
        public Guid WeatherAudioID { get; private set; }
        public GroundMaterialType DefaultGroundMaterial { get; private set; }
        public AcousticEnvironmentConditional[] AcousticEnvironments { get; set; }
        public SoundEventConditional[] AmbientTracks { get; set; }
        public AmbientMusicTrackItem[] EnvironmentMusicTracks { get; set; }
        public DynamicAmbientMusicStateItem[] DynamicAmbientMusicStates { get; set; }
        public CombatMusicTrackItem[] CombatMusicTracks { get; set; }
        public DynamicCombatMusicStateItem[] DynamicCombatMusicStates { get; set; }
        public SoundBankItem[] SoundBanks { get; set; }


		/// <summary>
		/// Must run after Parse, because it reads WeatherAudioID. An id that does not resolve to a
		/// WeatherAudioGameData falls back to the shared empty weather audio, so WeatherAudio is
		/// not left null.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
            WeatherAudio = gameDataManager.GetGameDataObject(WeatherAudioID) as WeatherAudioGameData;
            if (WeatherAudio == null)
            {
                WeatherAudio = WeatherAudioGameData.Empty;
            }
            // Scene JSON without an EnvironmentMusicTracks key leaves the array null. Replacing it
            // with a zero-length array lets the loop below, and later readers, iterate without a
            // null check.
            if (EnvironmentMusicTracks == null)
            {
                EnvironmentMusicTracks = new AmbientMusicTrackItem[0];
            }
            for (int i = 0; i < EnvironmentMusicTracks.Length; ++i)
            {
                EnvironmentMusicTracks[i].UpdateReferences(gameDataManager);
            }            if (CombatMusicTracks == null)
            {
                CombatMusicTracks = new CombatMusicTrackItem[0];
            }
            // Combat tracks follow the same rule: a null array becomes empty first, then each
            // element resolves its references through the same provider.
            for (int i = 0; i < CombatMusicTracks.Length; ++i)
            {
                CombatMusicTracks[i].UpdateReferences(gameDataManager);
            }
		}

        /// <summary>
        /// Sets only the three members that UpdateReferences depends on. The acoustic, ambient,
        /// dynamic-state and sound-bank arrays keep their defaults on Empty.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            WeatherAudio = WeatherAudioGameData.Empty;
            EnvironmentMusicTracks = new AmbientMusicTrackItem[0];
            CombatMusicTracks = new CombatMusicTrackItem[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("WeatherAudioID"))
					{
                        WeatherAudioID = new Guid(jsonReader.ReadAsString());
					}
					else if (propName.Equals("DefaultGroundMaterial"))
					{
                        // Enum.Parse throws ArgumentException if the string is neither a
                        // GroundMaterialType name nor a number.
                        DefaultGroundMaterial = (GroundMaterialType)Enum.Parse(typeof(GroundMaterialType), jsonReader.ReadAsString());
					}
					else if (propName.Equals("AcousticEnvironments"))
					{
                        AcousticEnvironments = GameDataObject.ParseArray<AcousticEnvironmentConditional>(jsonReader);
					}
					else if (propName.Equals("AmbientTracks"))
					{
                        AmbientTracks = GameDataObject.ParseArray<SoundEventConditional>(jsonReader);
					}
					else if (propName.Equals("EnvironmentMusicTracks"))
					{
                        EnvironmentMusicTracks = GameDataObject.ParseArray<AmbientMusicTrackItem>(jsonReader);
					}
					else if (propName.Equals("DynamicAmbientMusicStates"))
					{
                        DynamicAmbientMusicStates = GameDataObject.ParseArray<DynamicAmbientMusicStateItem>(jsonReader);
					}
					else if (propName.Equals("CombatMusicTracks"))
					{
                        CombatMusicTracks = GameDataObject.ParseArray<CombatMusicTrackItem>(jsonReader);
					}
					else if (propName.Equals("DynamicCombatMusicStates"))
					{
                        DynamicCombatMusicStates = GameDataObject.ParseArray<DynamicCombatMusicStateItem>(jsonReader);
					}
					else if (propName.Equals("SoundBanks"))
					{
                        SoundBanks = GameDataObject.ParseArray<SoundBankItem>(jsonReader);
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
