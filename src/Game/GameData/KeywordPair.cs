/*
 * Holds two keywords, A and B, both as IDs read by Parse and as objects resolved from those IDs by
 * UpdateReferences, which must follow Parse. InitEmptyComponent sets both objects to
 * KeywordGameData.Empty.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class KeywordPair : GameDataStructure
	{
		public KeywordPair()
		{
		}

		
		public KeywordGameData KeywordA { get; private set; }

		public Guid KeywordAID { get; private set; }
        
		
		public KeywordGameData KeywordB { get; private set; }

		public Guid KeywordBID { get; private set; }

		
		/// <summary>
		/// Resolves each ID on its own, so a failed lookup for A does not affect B. Any null or
		/// wrongly typed result becomes KeywordGameData.Empty.
		/// </summary>
		public override void UpdateReferences( IGameDataProvider gameDataManager )
        {
            KeywordA = gameDataManager.GetGameDataObject( KeywordAID ) as KeywordGameData;
            if ( KeywordA == null )
            { KeywordA = KeywordGameData.Empty; }
            KeywordB = gameDataManager.GetGameDataObject( KeywordBID ) as KeywordGameData;
            if ( KeywordB == null )
            { KeywordB = KeywordGameData.Empty; }
        }
		
		protected override void InitEmptyComponent()
        {
            KeywordA = KeywordGameData.Empty;
            KeywordB = KeywordGameData.Empty;
        }

		
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    // Either ID may be missing from the JSON while the other is still read. new
                    // Guid throws on a malformed string.
                    if ( currentProperty.Equals( "KeywordAID" ) )
                    { KeywordAID = new Guid( jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "KeywordBID" ) )
                    { KeywordBID = new Guid( jsonReader.ReadAsString() ); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
