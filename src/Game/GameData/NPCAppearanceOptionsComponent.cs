/*
 * Gathers NPC appearance choices from one JSON object: a body visual data string, per-subrace
 * appearance entries, male and female hair lists, and major and tattoo colour lists. Parse passes
 * each structured value to helpers on GameDataObject and GameDataStructure. Parse stops at the
 * first EndObject it sees, so those helpers must consume their whole value. Unlike the string, the
 * array, hair and colour properties have public setters and can be replaced after parsing.
 */
using Newtonsoft.Json;
using OEIFormats;
using Onyx;
using System;
using System.Collections.Generic;


namespace Game.GameData
{
	//this is the physical data about an NPC
	public class NPCAppearanceOptionsComponent : GameDataComponent
	{
		public NPCAppearanceOptionsComponent()
		{

		}

		public static NPCAppearanceOptionsComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new NPCAppearanceOptionsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public String NudeBodyVisualData
		{
			get;
			private set;
		}

		public SubraceAppearanceData[] SubraceAppearanceDatas
		{
			get;
			set;
		}

		public HairLists MaleHairLists
		{
			get;
			set;
		}

		public HairLists FemaleHairLists
		{
			get;
			set;
		}

		public List<OEIColor> MajorColorList
		{
			get;
			set;
		}

		public List<OEIColor> TattooColorList
		{
			get;
			set;
		}


		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "NudeBodyVisualData" ) )
					{
						this.NudeBodyVisualData = jsonReader.ReadAsString();
					}
					else if( propertyName.Equals( "SubraceAppearanceDatas" ) )
					{
						this.SubraceAppearanceDatas = GameDataObject.ParseArray<SubraceAppearanceData>( jsonReader );
					}
					else if( propertyName.Equals( "MaleHairLists" ) )
					{
						// A new HairLists is made each time the key appears, so a repeated key
						// replaces the earlier lists instead of adding to them.
						// GameDataStructure.Parse fills the object it is given.
						this.MaleHairLists = new HairLists();
						GameDataStructure.Parse( jsonReader, MaleHairLists );
					}
					else if( propertyName.Equals( "FemaleHairLists" ) )
					{
						this.FemaleHairLists = new HairLists();
						GameDataStructure.Parse( jsonReader, FemaleHairLists );
					}
					else if( propertyName.Equals( "MajorColorList" ) )
					{
						// Both colour properties come from the same helper, which returns a
						// List<OEIColor> rather than an array.
						this.MajorColorList = GameDataObject.ParseColorArray( jsonReader );
					}
					else if( propertyName.Equals( "TattooColorList" ) )
					{
						this.TattooColorList = GameDataObject.ParseColorArray( jsonReader );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static NPCAppearanceOptionsComponent s_empty;

	}


}
