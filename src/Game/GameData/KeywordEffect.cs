/*
 * Links a keyword to an effect string. Parse reads KeywordID and Effect, and UpdateReferences then
 * turns KeywordID into the Keyword object, so it has to run after Parse.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class KeywordEffect : GameDataStructure
	{
		public KeywordEffect()
		{
		}

		
		public KeywordGameData Keyword { get; private set; }

		public Guid KeywordID { get; private set; }
		
		public string Effect { get; private set; }

		
		/// <summary>
		/// Falls back to KeywordGameData.Empty when the lookup returns null or an object that is
		/// not a KeywordGameData, so this method never leaves Keyword null.
		/// </summary>
		public override void UpdateReferences( IGameDataProvider gameDataManager )
        {
            Keyword = gameDataManager.GetGameDataObject( KeywordID ) as KeywordGameData;
            if ( Keyword == null )
            { Keyword = KeywordGameData.Empty; }
        }

		
		protected override void InitEmptyComponent()
        {
            Keyword = KeywordGameData.Empty;
        }

		
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    // new Guid throws if the string is not in a valid GUID format.
                    if ( currentProperty.Equals( "KeywordID" ) )
                    { KeywordID = new Guid( jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "Effect" ) )
                    { Effect = jsonReader.ReadAsString(); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
