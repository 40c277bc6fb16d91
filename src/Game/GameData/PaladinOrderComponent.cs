/*
 * Describes a faction-like entry with a localized name and two lists of dispositions. Parse stores
 * only raw GUID lists and a string id. UpdateReferences must run afterwards to turn those GUIDs
 * into DispositionGameData objects through the provider. The name lookups always go to the
 * Factions string table.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PaladinOrderComponent : GameDataComponent
	{
		private static PaladinOrderComponent s_empty;

		public PaladinOrderComponent( )
		{
		}

		public static PaladinOrderComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PaladinOrderComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public int DisplayName { get; private set; }
		/// <summary>
		/// Reports the same table the two GetDisplayName overloads hard-code, so changing one
		/// without the others would make them disagree.
		/// </summary>
		public StringTableType DisplayNameStringTable
		{
			get
			{
				return StringTableType.Factions;
			}
		}
	
		public string GetDisplayName()
		{
			return StringTableManager.GetText( StringTableType.Factions, DisplayName );
		}

		public string GetDisplayName( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Factions, DisplayName, gender );
		}
		public List<DispositionGameData> PositiveDispositions { get; private set; }
		public List<System.Guid> PositiveDispositionsIDs { get; private set; }
		public List<DispositionGameData> NegativeDispositions { get; private set; }
		public List<System.Guid> NegativeDispositionsIDs { get; private set; }

		/// <summary>
		/// Each call rebuilds both resolved lists from scratch, so running it twice does not
		/// duplicate entries. The lists are filled index by index from the ID lists, so position i
		/// in PositiveDispositions always matches PositiveDispositionsIDs[i]. For example, IDs [A,
		/// Empty, X] give [A's data, Empty, Empty] when X is not a DispositionGameData.
		/// </summary>
		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			PositiveDispositions = new List<DispositionGameData>();
			// If Parse never saw the key, the ID list is null and the resolved list stays empty
			// rather than throwing.
			if( this.PositiveDispositionsIDs != null )
			{
				for( int i = 0; i < this.PositiveDispositionsIDs.Count; ++i )
				{
					// Guid.Empty is not looked up at all and takes the Empty placeholder directly,
					// which keeps the one-entry-per-ID alignment.
					if( this.PositiveDispositionsIDs[i] != System.Guid.Empty )
					{
						DispositionGameData reference = gameDataManager.GetGameDataObject( this.PositiveDispositionsIDs[i] ) as DispositionGameData;
						if( reference != null )
						{
							PositiveDispositions.Add( reference );
						}
						else
						{
							PositiveDispositions.Add( DispositionGameData.Empty );
						}
					}
					else
					{
						PositiveDispositions.Add( DispositionGameData.Empty );
					}
				}
			}

			// Same rules as the positive list: a fresh list, one entry per ID, and Empty for blank
			// or unresolved IDs.
			NegativeDispositions = new List<DispositionGameData>();
			if( this.NegativeDispositionsIDs != null )
			{
				for( int i = 0; i < this.NegativeDispositionsIDs.Count; ++i )
				{
					if( this.NegativeDispositionsIDs[i] != System.Guid.Empty )
					{
						DispositionGameData reference = gameDataManager.GetGameDataObject( this.NegativeDispositionsIDs[i] ) as DispositionGameData;
						if( reference != null )
						{
							NegativeDispositions.Add( reference );
						}
						else
						{
							NegativeDispositions.Add( DispositionGameData.Empty );
						}
					}
					else
					{
						NegativeDispositions.Add( DispositionGameData.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Only the resolved lists are set; the ID lists stay null, so a later UpdateReferences on
		/// this instance would leave both lists empty. DisplayName is -1 rather than 0 for the
		/// shared Empty instance.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			PositiveDispositions = new List<DispositionGameData>();
			NegativeDispositions = new List<DispositionGameData>();
			DisplayName = -1;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "DisplayName" ) )
					{
						// A JSON null here throws when .Value is read on the nullable result.
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals( "PositiveDispositionsIDs" ) )
					{
						// Only the IDs are stored at parse time; the matching DispositionGameData
						// list stays as it was until UpdateReferences runs.
						PositiveDispositionsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if( text.Equals( "NegativeDispositionsIDs" ) )
					{
						NegativeDispositionsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
