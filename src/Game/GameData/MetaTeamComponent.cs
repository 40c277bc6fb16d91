/*
 * Holds a list of team references. Parse stores only the GUIDs from TeamListIDs. UpdateReferences
 * later turns them into TeamGameData objects through the provider. The shared Empty instance gets
 * an empty TeamList and a null ID list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class MetaTeamComponent : GameDataComponent
	{
		private static MetaTeamComponent s_empty;

		

		public static MetaTeamComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new MetaTeamComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public List<TeamGameData> TeamList { get; private set; }

		public List<Guid> TeamListIDs { get;  private set; }

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			{
				// Rebuilt on every call, with one entry per ID in order. A Guid.Empty entry, or an
				// ID that does not resolve to a TeamGameData, adds TeamGameData.Empty. For
				// example, [A, Guid.Empty] gives [A's team, TeamGameData.Empty]. A null ID list
				// leaves TeamList empty.
				TeamList = new List<TeamGameData>();
				if (TeamListIDs != null)
				{
					for (Int32 i = 0; i < TeamListIDs.Count; i++)
					{
						if (TeamListIDs[i] != Guid.Empty)
						{
							var dataObject = gameDataManager.GetGameDataObject(TeamListIDs[i]) as TeamGameData;
							if (dataObject != null)
							{
								TeamList.Add(dataObject);
							}
							else
							{
								TeamList.Add(TeamGameData.Empty);
							}
						}
						else
						{
							TeamList.Add(TeamGameData.Empty);
						}
					}
				}
			}

		}

		protected override void InitEmptyComponent()
		{
			TeamList = new List<TeamGameData>();
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propertyName = jsonReader.Value as string;
					if (propertyName.Equals("TeamListIDs"))
					{
						TeamListIDs = GameDataObject.ParseGuidArray(jsonReader);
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
