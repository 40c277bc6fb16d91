/*
 * Pairs a base progression table with a list of ability unlocks. Parse reads the table's Guid and
 * an array of UnlockableAbility entries. UpdateReferences then resolves the Guid to a
 * BaseProgressionTableGameData and has each entry resolve its own references. The lazily built
 * Empty instance points at the empty base table and holds no unlocks.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class BaseProgressionTableAppendComponent : GameDataComponent
    {

        private static BaseProgressionTableAppendComponent s_empty;

        public BaseProgressionTableAppendComponent()
            : base()
        {
        }

        public static BaseProgressionTableAppendComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BaseProgressionTableAppendComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public BaseProgressionTableGameData BaseTable { get; private set; }
        public Guid BaseTableID { get; private set; }
        public UnlockableAbility[] AbilityUnlocks { get; set; }


		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
            // Runs after Parse, because it reads BaseTableID. An id that finds nothing, or finds
            // an object of another type, falls back to the shared empty table instead of leaving
            // BaseTable null.
            BaseTable = gameDataManager.GetGameDataObject(BaseTableID) as BaseProgressionTableGameData;
            if (BaseTable == null)
            {
                BaseTable = BaseProgressionTableGameData.Empty;
            }
            // JSON without AbilityUnlocks leaves the array null. It becomes zero-length here, so
            // the loop below needs no guard.
            if (AbilityUnlocks == null)
            {
                AbilityUnlocks = new UnlockableAbility[0];
            }
            for (int i = 0; i < AbilityUnlocks.Length; ++i)
            {
                AbilityUnlocks[i].UpdateReferences(gameDataManager);
            }
		}

        protected override void InitEmptyComponent()
        {
            BaseTable = BaseProgressionTableGameData.Empty;
            AbilityUnlocks = new UnlockableAbility[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("BaseTableID"))
					{
                        BaseTableID = new Guid(jsonReader.ReadAsString());
					}
					else if (propName.Equals("AbilityUnlocks"))
					{
                        AbilityUnlocks = GameDataObject.ParseArray<UnlockableAbility>(jsonReader);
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
