/*
 * Holds an object's visual states and the audio event list that goes with them. Parse reads the
 * states array and the list's GUID. UpdateReferences then resolves the GUID through the provider,
 * falling back to OVSAudioEventListGameData.Empty. It also replaces a null States with an empty
 * array and lets each state resolve its own references.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class OVSComponent : GameDataComponent
	{
		public OVSComponent()
		{

		}

		public static OVSComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new OVSComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public VisualState[] States
		{
			get;
			set;
		}

		public OVSAudioEventListGameData AudioEventList
		{
			get;
			private set;
		}
		public Guid AudioEventListID
		{
			get;
			private set;
		}

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// A missing AudioEventListID is still Guid.Empty and goes through the same lookup; a
			// null or non-matching result becomes the Empty list.
			AudioEventList = gameDataManager.GetGameDataObject( this.AudioEventListID ) as OVSAudioEventListGameData;
			if( AudioEventList == null )
			{
				AudioEventList = OVSAudioEventListGameData.Empty;
			}

			if( States == null )
			{
				States = new VisualState[0];
			}

			for( int i = 0; i < States.Length; i++ )
			{
				States[i].UpdateReferences( gameDataManager );
			}
		}

		protected override void InitEmptyComponent()
		{
			// Gives the Empty instance the same fallbacks UpdateReferences would: the Empty audio
			// list and a zero-length States array.
			AudioEventList = OVSAudioEventListGameData.Empty;
			States = new VisualState[0];
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "States" ) )
					{
						this.States = GameDataObject.ParseArray<VisualState>( jsonReader );
					}
					else if( propertyName.Equals( "AudioEventListID" ) )
					{
						this.AudioEventListID = new Guid( jsonReader.ReadAsString() );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static OVSComponent s_empty;
	}
}
