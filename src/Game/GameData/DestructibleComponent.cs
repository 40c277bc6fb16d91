/*
 * Describes a destructible object: effect lists for being hit and for being destroyed, a sigil
 * referenced by GUID, a radius, and whether AI can target it. Parse reads the raw values.
 * UpdateReferences then resolves the sigil, replaces missing effect arrays with empty ones and
 * lets each effect entry resolve its own references. The Empty instance, built on first use, has
 * the Empty sigil and two empty effect arrays.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class DestructibleComponent : GameDataComponent
    {
        static DestructibleComponent s_empty;

        public static DestructibleComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DestructibleComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public DestructibleEffects[] HitEffects
        {
            get;
            set;
        }

        public DestructibleEffects[] DeathEffects
        {
            get;
            set;
        }

        public SigilGameData Sigil
        {
            get;
            private set;
        }
        public System.Guid SigilID
        {
            get;
            private set;
        }

        public float Radius
        {
            get;
            private set;
        }

        public bool IsAITargetable
        {
            get;
            private set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A missing sigil, or an object of another type, ends up as SigilGameData.Empty, so
            // Sigil is never null after this call.
            this.Sigil = gameDataManager.GetGameDataObject(SigilID) as SigilGameData;
            if (this.Sigil == null)
            {
                this.Sigil = SigilGameData.Empty;
            }

            // Null when the JSON had no "HitEffects"; an empty array lets the loop and callers
            // iterate without a null check.
            if (HitEffects == null)
            {
                HitEffects = new DestructibleEffects[0];
            }

            for (int index=0; index < HitEffects.Length; ++index)
            {
                HitEffects[index].UpdateReferences(gameDataManager);
            }

            // The death effects get the same treatment, independently of the hit effects.
            if (DeathEffects == null)
            {
                DeathEffects = new DestructibleEffects[0];
            }

            for (int index = 0; index < DeathEffects.Length; ++index)
            {
                DeathEffects[index].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
            this.Sigil = SigilGameData.Empty;
            HitEffects = new DestructibleEffects[0];
            DeathEffects = new DestructibleEffects[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Returns at the first EndObject; unknown keys are ignored.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("HitEffects"))
                    {
                        HitEffects = ParseArray<DestructibleEffects>(jsonReader);
                    }
                    else if (property.Equals("DeathEffects"))
                    {
                        DeathEffects = ParseArray<DestructibleEffects>(jsonReader);
                    }
                    else if (property.Equals("SigilID"))
                    {
                        SigilID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if (property.Equals("Radius"))
                    {
                        // JSON numbers come in as decimal and are narrowed to float, so 2.5
                        // becomes 2.5f; a JSON null makes .Value throw.
                        Radius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (property.Equals("IsAITargetable"))
                    {
                        // The value is read as a string and passed to bool.Parse, which accepts
                        // "true" or "false" in any case and throws FormatException for anything
                        // else.
                        IsAITargetable = bool.Parse(jsonReader.ReadAsString());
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
