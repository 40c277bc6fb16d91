/*
 * Holds an array of VisualStateAudio entries parsed from a States JSON array. UpdateReferences
 * runs after Parse: it replaces a missing array with an empty one and passes the provider to each
 * entry so the entry can resolve its own references.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class OVSAudioEventListComponent : GameDataComponent
	{
		public OVSAudioEventListComponent()
		{

		}

		public static OVSAudioEventListComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new OVSAudioEventListComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public VisualStateAudio[] States
		{
			get;
			set;
		}

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// A JSON object without States leaves the array null. Replacing it with a zero-length
			// array keeps the loop below, and any later reader, from meeting null.
			if( States == null )
			{
				States = new VisualStateAudio[0];
			}

			for( int i = 0; i < States.Length; i++ )
			{
				States[i].UpdateReferences( gameDataManager );
			}
		}

		protected override void InitEmptyComponent()
		{
			// Empty gets a zero-length array, matching what UpdateReferences would produce for
			// missing States.
			States = new VisualStateAudio[0];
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
						this.States = GameDataObject.ParseArray<VisualStateAudio>( jsonReader );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static OVSAudioEventListComponent s_empty;
	}
}
