/*
 * Holds a weapon's audio data, read from JSON game data: a shared sound bank name, weapon and
 * shield audio event arrays, a flag for stacking hit sounds, and minimum and maximum equip delays.
 * Parse fills these. UpdateReferences then turns either event array into a zero-length one if it
 * is missing and asks each element to resolve its own references through the same provider.
 * InitEmptyComponent gives the shared Empty instance the same zero-length arrays.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using Random = System.Random;

namespace Game.GameData
{
    // Called by WeaponGameData to reference weapon-specific sound events
    public class WeaponAudioComponent : GameDataComponent
    {

		private static WeaponAudioComponent s_empty = null;

		// Use this for initialization
		public WeaponAudioComponent() { }
		public static WeaponAudioComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WeaponAudioComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

        public string                           SharedWeaponSoundBank           { get; private set; }
        public WeaponAudioEventListStructure[]  WeaponAudioEventLists           { get; set; }
        public ShieldAudioItem[]                ShieldAudioEventLists           { get; set; }
        public bool                             StackHitAudioEvents             { get; private set; }
        public float                            EquipDelayMinimum               { get; private set; }
        public float                            EquipDelayMaximum               { get; private set; }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // Replacing null with a zero-length array lets the loop below, and any later reader,
            // iterate without a null check.
            if (WeaponAudioEventLists == null)
            {
                WeaponAudioEventLists = new WeaponAudioEventListStructure[0];
            }

            // Each element resolves its own references with the same provider, in array order.
            for (int idx = 0; idx < WeaponAudioEventLists.Length; ++idx)
            {
                WeaponAudioEventLists[idx].UpdateReferences(gameDataManager);
            }

            if (ShieldAudioEventLists == null)
            {
                ShieldAudioEventLists = new ShieldAudioItem[0];
            }

            for (int idx = 0; idx < ShieldAudioEventLists.Length; ++idx)
            {
                ShieldAudioEventLists[idx].UpdateReferences(gameDataManager);
            }
        }
        /// <summary>
        /// Used when building Empty. Only the two arrays are set; the bank name, flag and delays
        /// are not assigned here.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            WeaponAudioEventLists = new WeaponAudioEventListStructure[0];
            ShieldAudioEventLists = new ShieldAudioItem[0];
        }

        #region Parsing
        override public void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;

                    // bool.Parse accepts only true or false text in any letter case. The two
                    // delays are decimals narrowed to float, and a JSON null in either throws when
                    // .Value is read.
                    if (currentPropertyName.Equals("SharedWeaponSoundBank"))
                        SharedWeaponSoundBank = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("WeaponAudioEventLists"))
                        WeaponAudioEventLists = ParseArray<WeaponAudioEventListStructure>(jsonReader);
                    else if (currentPropertyName.Equals("ShieldAudioEventLists"))
                        ShieldAudioEventLists = ParseArray<ShieldAudioItem>(jsonReader);
                    else if (currentPropertyName.Equals("StackHitAudioEvents"))
                        StackHitAudioEvents = bool.Parse(jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("EquipDelayMinimum"))
                        EquipDelayMinimum = (float)jsonReader.ReadAsDecimal().Value;
                    else if (currentPropertyName.Equals("EquipDelayMaximum"))
                        EquipDelayMaximum = (float)jsonReader.ReadAsDecimal().Value;
                    
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
        #endregion
    }
}
