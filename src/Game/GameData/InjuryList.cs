/*
 * Maps a DamageType to a list of affliction records. Parse stores the enum and the affliction IDs.
 * UpdateReferences needs those IDs, so it must run after Parse; it resolves each ID through the
 * game data provider into Injuries.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class InjuryList : GameDataStructure
	{
		public InjuryList()
		{
		}

		
		public DamageType DamageType { get; private set; }

		
		public List<AfflictionGameData> Injuries { get; private set; }
        
		
		public List<Guid> InjuriesIDs { get; private set; }

		
		/// <summary>
		/// Rebuilds Injuries from scratch on every call, with one entry per ID in the same order,
		/// so Injuries and InjuriesIDs stay index-aligned. An empty Guid, a missing object or an
		/// object of another type each yields AfflictionGameData.Empty. For example, IDs [a, Empty,
		/// b] with b unknown give [A, Empty, Empty]. If no IDs were parsed, the list is left empty.
		/// </summary>
		public override void UpdateReferences( IGameDataProvider gameDataManager )
        {
            Injuries = new List<AfflictionGameData>();
            if ( InjuriesIDs != null )
            {
                for ( int i = 0; i < InjuriesIDs.Count; i++ )
                {
                    if ( InjuriesIDs[i] != Guid.Empty )
                    {
                        var typedObject = gameDataManager.GetGameDataObject( InjuriesIDs[i] ) as AfflictionGameData;
                        if ( typedObject != null )
                        { Injuries.Add( typedObject ); }
                        else
                        { Injuries.Add( AfflictionGameData.Empty ); }
                    }
                    else
                    { Injuries.Add( AfflictionGameData.Empty ); }
                }
            }
        }

		
		protected override void InitEmptyComponent()
        {
            Injuries = new List<AfflictionGameData>();
        }

		
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "DamageType" ) )
                    { DamageType = (DamageType) Enum.Parse( typeof( DamageType ), jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "InjuriesIDs" ) )
                    { InjuriesIDs = GameDataObject.ParseGuidArray( jsonReader ); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
